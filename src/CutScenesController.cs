/*
 * Runs a four-panel intro sequence. Start finds the cutscenes and callouts by name, hides all but
 * the first and starts an inactivity counter. ShowNextCutScene fades the next panel in and
 * restarts that counter, and the previous panel is destroyed 0.2 seconds later. After the last
 * panel, or after Skip, LoadGame leaves the intro once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CutScenesController : MonoBehaviour {

	/// <summary>
	/// Index i of cutScenes and callouts belongs to the same panel, and both are read through
	/// currentSceneId.
	/// </summary>
	private List<GameObject> cutScenes;
	private List<GameObject> callouts;
	private bool isSkipped;
	/// <summary>
	/// Guards LoadGame so a level is requested only once, even when Skip, Next and the last-panel
	/// path all reach it.
	/// </summary>
	private bool loadGameCalled;
	private int currentSceneId;
	private UISprite skipButtonSprite;
	private UISprite nextButtonSprite;

	// Use this for initialization
	void Start () 
	{
		currentSceneId = 0;
		isSkipped = false;

		cutScenes = new List<GameObject>();
		cutScenes.Add(GameObject.Find("CutScene1"));
		cutScenes.Add(GameObject.Find("CutScene2"));
		cutScenes.Add(GameObject.Find("CutScene3"));
		cutScenes.Add(GameObject.Find("CutScene4"));
		// Only the first panel starts active; ShowNextCutScene activates the later ones.
		cutScenes[1].SetActive(false);
		cutScenes[2].SetActive(false);
		cutScenes[3].SetActive(false);

		callouts = new List<GameObject>();
		callouts.Add(GameObject.Find("CutScene1Callout"));
		callouts.Add(GameObject.Find("CutScene2Callout"));
		callouts.Add(GameObject.Find("CutScene3Callout"));
		callouts.Add(GameObject.Find("CutScene4Callout"));

		GameObject skipButton = GameObject.Find("Skip Button");
		GameObject nextButton = GameObject.Find("Next Button");
		skipButtonSprite = skipButton.transform.FindChild("Background").gameObject.GetComponent<UISprite>(); 
		nextButtonSprite = nextButton.transform.FindChild("Background").gameObject.GetComponent<UISprite>();

		if(skipButton && nextButton && skipButtonSprite && nextButtonSprite)
		{
			skipButtonSprite.alpha = 0;
			nextButtonSprite.alpha = 0;
		}

		StartCoroutine("UpdateTimeOutCounter");
		SoundFxManager.instance.PlayMusic(SoundFxManager.instance.mapThemeMusic2);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void NextButtonClicked()
	{
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		ShowNextCutScene();
	}

	public void SkipButtonClicked()
	{
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		SkipCutscenes();
		// Once this is set, any later ShowNextCutScene goes straight to LoadGame instead of
		// advancing.
		isSkipped = true;
	}

	private void LoadGame()
	{
		if (!loadGameCalled) {
			if (GameDirector.instance.userModel.GetLevelsUnlocked() == 0) { 
				//Load training level
				GameDirector.instance.playingMode = PlayingMode.Training;
				GameDirector.instance.LoadLevel ("Game");
			} else {
				GameDirector.instance.LoadLevel ("Map");
			}
			loadGameCalled = true;
		}
	}

	private void SkipCutscenes()
	{
		LoadGame();
	}

	public void HideCurrentCutscene(){
		cutScenes[currentSceneId].GetComponent<Animator>().SetBool("FadeIn", false);
		cutScenes[currentSceneId].GetComponent<Animator>().SetBool("FadeOut", true);

	}

	public void ShowNextCutScene()
	{
		// With four panels, ids 0 to 2 advance and id 3 falls through to LoadGame.
		if (currentSceneId < cutScenes.Count - 1 && !isSkipped)
		{
			cutScenes[currentSceneId].GetComponent<Animator>().SetBool("FadeOut", false);
			// The delayed call destroys index currentSceneId-1, so it relies on the increment
			// below; one still pending from a Next within 0.2 s runs now, before that increment.
			if (IsInvoking("DeactivateCurrentCutscene")) {
				CancelInvoke("DeactivateCurrentCutscene");
				DeactivateCurrentCutscene();
			}
			Invoke("DeactivateCurrentCutscene", 0.2f);
			cutScenes[++currentSceneId].SetActive(true);
		    cutScenes[currentSceneId].GetComponent<Animator>().SetBool("FadeIn", true);
			callouts[currentSceneId].GetComponent<Animator>().SetInteger("TimeOut", 0);
			StopCoroutine("UpdateTimeOutCounter");
			// Restarting by name begins a fresh count for the newly shown callout.
			StartCoroutine("UpdateTimeOutCounter");
		}
		else{
			//Load game scene after displaying all the cutscenes
			LoadGame();
		}
	}

	IEnumerator UpdateTimeOutCounter()
	{
		//Automatically move to next cutscene if user is inactive
		while(callouts[currentSceneId].GetComponent<Animator>().GetInteger("TimeOut") <= 25){
			yield return new WaitForSeconds(1);
			callouts[currentSceneId].GetComponent<Animator>().SetInteger("TimeOut", callouts[currentSceneId].GetComponent<Animator>().GetInteger("TimeOut")+1);
		}
		yield return null;
	}

	private void DeactivateCurrentCutscene(){
		// The lists keep the destroyed entries, but they are not read again because currentSceneId
		// only grows.
		Destroy(cutScenes [currentSceneId-1].gameObject);
		Destroy (callouts [currentSceneId-1].gameObject);
	}

	public void ShowCallout(){
		callouts[currentSceneId].GetComponent<Animator>().SetBool("CalloutFadeIn", true);

		// The fade starts only while the Skip sprite is still fully transparent, so later callouts
		// do not restart it once it has begun.
		if(skipButtonSprite.alpha == 0){
			StartCoroutine("AnimateUIButtonsCoroutine");
		}
	}

	public void HideCallout(){
		callouts[currentSceneId].GetComponent<Animator>().SetBool("CalloutFadeIn", false);
		callouts[currentSceneId].GetComponent<Animator>().SetBool("CalloutFadeOut", true);
	}

	IEnumerator AnimateUIButtonsCoroutine(){		
		yield return new WaitForSeconds(0.4f);

		// Starting at 0, steps of 0.04 every 0.03 s reach 1 in about 25 steps, which is roughly
		// 0.75 s after the 0.4 s wait. The Next sprite follows the Skip sprite's alpha.
		while((skipButtonSprite.alpha < 1))
		{ 
			skipButtonSprite.alpha += 0.04f;
			nextButtonSprite.alpha += 0.04f;
			yield return new WaitForSeconds(0.03f); 
		}
		yield return null;
		
	}
}
