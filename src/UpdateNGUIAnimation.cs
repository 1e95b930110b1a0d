using UnityEngine;
using I2.Loc;

public class UpdateNGUIAnimation : MonoBehaviour
{
	public bool isDirty;

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	public void startUpdate ()
	{
		isDirty = true;
	}

	public void stopUpdate ()
	{
		isDirty = false;
		// Stopping also disables the Animator on this object, and startUpdate does not turn it
		// back on.
		gameObject.GetComponent< Animator >().enabled = false;
	}
}
