/*
 * Forwards UI button presses as broadcast messages for pause, skip, continue and try-again to this
 * object's children.
 */
using UnityEngine;

public class GameButtonEvents : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnPause(){
		foreach(Transform child in transform)
			child.BroadcastMessage("OnPause");
	}

	public void OnSkip(){
		BroadcastMessage("SkipCutScene");
	}

	public void OnContinue(){
		BroadcastMessage("ContinueButton");
	}

	public void OnTryAgain(){
		BroadcastMessage("TryAgainButton");
	}
}
