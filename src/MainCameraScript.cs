/*
 * Turns each touch into a raycast from this camera and sends OnMouseDown, OnMouseDrag or OnMouseUp
 * to the object hit, so handlers written for the mouse also respond to touches.
 */
using UnityEngine;

public class MainCameraScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		RaycastHit hit;
		foreach(Touch t in Input.touches) {
			// Stationary touches send nothing; only the Began, Moved, Ended and Canceled phases
			// are handled.
			Ray ray = camera.ScreenPointToRay (t.position);
			if(t.phase == TouchPhase.Began && Physics.Raycast(ray, out hit)) {
				hit.transform.gameObject.SendMessage("OnMouseDown");
			}
			if(t.phase == TouchPhase.Moved
			   && Physics.Raycast(ray, out hit)) {
				hit.transform.gameObject.SendMessage("OnMouseDrag");
			}
			if( t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
				if(Physics.Raycast(ray, out hit)) {

					hit.transform.gameObject.SendMessage("OnMouseUp");
				}
				
			}
		}
	}
}
