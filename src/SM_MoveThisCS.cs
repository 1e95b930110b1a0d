/*
 * Moves the object every frame at a constant speed per axis, in units per second.
 */
using UnityEngine;

public class SM_MoveThisCS : MonoBehaviour
{
    public float translationSpeedX;
    public float translationSpeedZ;
	public float translationSpeedY = 1;
    
    public bool local = true;
	
    
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
    {
        // When local is true the object moves along its own axes; otherwise it uses world axes. A
        // Y speed of 1 moves one unit per second along Y.
        if (local == true)
        {
            transform.Translate (new Vector3 (translationSpeedX,translationSpeedY,translationSpeedZ) * Time.deltaTime);
        }
        
        if (local == false)
        {
            transform.Translate ((new Vector3 (translationSpeedX,translationSpeedY,translationSpeedZ)) * Time.deltaTime, Space.World);
        }
	}
}
