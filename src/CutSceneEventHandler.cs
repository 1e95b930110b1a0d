/*
 * Forwards three callbacks to the CutScenesController found on "Intro Main" in Start: show the
 * next cutscene, show its callout after a 0.5 second delay, and fade the current cutscene out.
 */
using UnityEngine;

public class CutSceneEventHandler : MonoBehaviour {

	private CutScenesController sceneController;

	// Use this for initialization
	void Start()
	{
		sceneController = GameObject.Find ("Intro Main").GetComponent<CutScenesController>();	
	}
	
	// Update is called once per frame
	void Update(){
	}

	public void NextCutSceneFadeIn()
	{
		sceneController.ShowNextCutScene();
	}

	public void CurrentSceneFadeInCompleted(){
		sceneController.Invoke("ShowCallout", 0.5f);
	}

	public void CalloutFadeOutCompleted()
	{
		sceneController.HideCurrentCutscene();
	}
}
