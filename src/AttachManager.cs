using UnityEngine;

public class AttachManager : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// Registers in Awake so the manager is attached before any Start runs.
		GameDirector.instance.AttachManager(this.gameObject);
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
