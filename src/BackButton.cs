using UnityEngine;

public class BackButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// OnMouseDown only fires if the object has a collider. It loads the first scene in the build
	/// list.
	/// </summary>
	void OnMouseDown()
    {
        Application.LoadLevel(0);
    }
	
}
