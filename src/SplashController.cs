/*
 * Drives the startup screen. StepCompleted walks the meta manager through its stages in order and
 * raises a target value at each one, while Update eases the progress bar toward that target every
 * frame. When the last stage is done the bar speeds up, and once it passes 0.97 the bar is hidden
 * and the play button is shown. A Facebook login shows an animated loading screen, and the login
 * callback removes it and shows a result popup. LoadLevel then leaves for the map or, for a player
 * with no unlocked levels, for the training cutscenes.
 */
using UnityEngine;
using System.Collections;
using System;



public class SplashController: MonoBehaviour {

	UISlider uiSlider;
	/// <summary>
	/// Target the bar moves toward; only StepCompleted raises it.
	/// </summary>
	float nextSliderValue = 0;
	/// <summary>
	/// Set when all loading stages finish; it switches the bar to the faster step and enables the
	/// one-time reveal in Update.
	/// </summary>
	private bool LoadLevelNow = false;
	public GameObject button;
	public GameObject progressBar;
	public GameObject connect;
	public bool LoadingScreenInFront = false;
	bool isLevelLoaded = false;
	
	// Use this for initialization
	void Start () {
		// A missing "Progress Bar" object makes Find return null and the GetComponent call throw.
		uiSlider = GameObject.Find("Progress Bar").GetComponent<UISlider>();
		StartCoroutine(StepCompleted());

	}
	
	// Update is called once per frame
	void Update () {
		// Steps are per frame, so speed depends on frame rate: at 60 frames per second, 0.004 per
		// frame moves about 0.24 per second. The bar stops at the first value not below the
		// target, so a target of 0.94 never passes 0.97 and the reveal waits for the final target
		// of 1.0.
		if(uiSlider.value < nextSliderValue) {
									
			if(LoadLevelNow == true){			
				uiSlider.value += 0.01f;				
			}else{
				uiSlider.value += 0.004f;
			}
		}

		if(LoadLevelNow == true && uiSlider.value > 0.97f) {
			// Cleared so the reveal runs only once.
			LoadLevelNow = false;
			if(FB.IsLoggedIn) {
				connect.SetActive(false);
			} 
			button.SetActive(true);
			progressBar.SetActive(false);
		}
	}

	public void LoginFacebook() {
		// When login ends, the controller calls OnFacebookLogin on this object by name, and that
		// call removes the loading screen started below.
		GameDirector.instance.facebookController.SynchronizeFB(gameObject, "OnFacebookLogin");
		button.SetActive(false);
		StartCoroutine(LoadLevelCoroutine());
	}

	IEnumerator LoadLevelCoroutine() {
		LoadingScreenInFront = true;
		GameObject loadingScreen = (GameObject)Instantiate(GameDirector.instance.LoadingScreen, new Vector3(0, 0, 0), Quaternion.identity);
		GameObject LoadingLogo = loadingScreen.transform.GetChild(0).gameObject;
		// The logo, which is the prefab's first child, starts off-screen below and slides to the
		// origin after half a second.
		LoadingLogo.transform.position = new Vector3(0, -50.03f, 0);
		yield return new WaitForSeconds(0.5f);
		iTween.MoveTo(LoadingLogo, iTween.Hash("position", new Vector3(0, 0, 0), "time", 0.7f, "easetype", iTween.EaseType.easeInCubic));
		yield return new WaitForSeconds (1);
	}
	
	public void onSettingsClick() {
		Instantiate(MapScenePrefabs.instance.SettingsPopup);
	}

	public void OnFacebookLogin(System.Object _responseObject ) {
		StartCoroutine(RemoveLoadingScreenCoroutine(_responseObject));
	}

	IEnumerator RemoveLoadingScreenCoroutine(System.Object _responseObject) {
		// Found by Unity's default clone name, so it only matches an instance of a prefab named
		// LoadingScreen; if none exists the popups are skipped and only the button returns.
		GameObject loadingScreen = GameObject.Find("LoadingScreen(Clone)");
		GameObject LoadingLogo = loadingScreen != null ? loadingScreen.transform.GetChild(0).gameObject : null;
		if(loadingScreen != null) {
			yield return new WaitForSeconds(0.2f);
			iTween.MoveTo(LoadingLogo, iTween.Hash("position", new Vector3(0, -50.03f, 0), "time", 0.7f, "easetype", iTween.EaseType.easeInCubic));
			// The 0.6 second wait is shorter than the 0.7 second slide, so the fade starts before
			// the logo finishes leaving.
			yield return new WaitForSeconds(0.6f);
			iTween.FadeTo(loadingScreen, iTween.Hash("amount", 0f, "time", 0.1f));
			yield return new WaitForSeconds(0.1f);
			LoadingScreenInFront = false;
			Destroy(loadingScreen);
			// The response is cast to ResponseObject, and its error flag picks the success or the
			// failure popup.
			ResponseObject responseObject = (ResponseObject)_responseObject;
			if(!responseObject.error) {
				GenericPopupController.instance.ShowSingleButtonPopup(
					new PopupCallback(gameObject, "OnLoginClosePopup", "OnLoginClosePopup", "OnLoginClosePopup"), 
					"You are logged into facebook now", "CONNECTED", "OK", false, 2, false);
				connect.SetActive(false);
			} else {
				GenericPopupController.instance.ShowSingleButtonPopup(
					new PopupCallback(gameObject, "ClosePopup", "ClosePopup", "ClosePopup"), 
					responseObject.errorMessage, "CANNOT CONNECT", "OK", false, 2, false);
			}
		}
		button.SetActive(true);
	}

	public void OnLoginClosePopup() {
		GenericPopupController.instance.PopupComplete();
	}
	
	public void ClosePopup() {
		GenericPopupController.instance.PopupComplete();
	}
	
	public void LoadLevel() {
		// Guards against repeat taps starting a second scene load.
		if(!isLevelLoaded) {
			button = null;
			progressBar = null;
			connect = null;
			// A player with no unlocked levels goes to the training cutscenes with level 0 and
			// hero 1 instead of the map.
			if(GameDirector.instance.userModel.GetLevelsUnlocked() > 0) {
				GameDirector.instance.LoadLevel("Map");
			} else {
				GameDirector.instance.currentLevel = 0;
				GameDirector.instance.currentHero = 1;
				GameDirector.instance.playingMode = PlayingMode.Training;
				Application.LoadLevel("Cutscenes");
			}
			isLevelLoaded = true;
		}
	}

	public IEnumerator StepCompleted() {
		nextSliderValue = 0.2f;
		//If the Meta Object hasn't been created, asking for it or it's ready returns false.
		//Otherwise, we know ot has been created and it's been inited and ready to go
		MetaManager metaManager = GameDirector.instance.networkManager.metaManager;
		// Each loop polls until stepCompleted reaches the stage's enum value, so the stages rely
		// on the enum's numeric order; if a stage never completes, polling continues and the bar
		// stays at that target.
		while(metaManager.stepCompleted < (int) StepCompletionMeta.Initializer) {
			yield return new WaitForSeconds(0.02f);
		}

		nextSliderValue = 0.4f;
		//Try to authenticate the user on facebook
		GameDirector.instance.facebookController.LoadUserState(false, null, null);
		while(metaManager.stepCompleted < (int) StepCompletionMeta.Authentication) {
			yield return new WaitForSeconds(0.02f);
		}

		Debug.Log("Configuration");
		//Ask for configuration
		nextSliderValue = 0.55f;
		StartCoroutine(metaManager.BackupConfigurations());
		
		while(metaManager.stepCompleted < (int) StepCompletionMeta.ConfigurationReady) {
			yield return new WaitForSeconds(0.001f);
		}
		
		//Load remote configuraiton
		metaManager.ParseConfiguration();
		metaManager.CheckUpdate();

		while(metaManager.stepCompleted < (int) StepCompletionMeta.ConfigurationLoaded) {
			yield return new WaitForSeconds(0.02f);
		}
		
		nextSliderValue = 0.75f;
		//Load Metas
		StartCoroutine(metaManager.LoadMeta());
		
		while(metaManager.stepCompleted < (int) StepCompletionMeta.MetaReady) {
			yield return new WaitForSeconds(0.02f);
		}
		
		//parse metas
		metaManager.ParseMeta();

		nextSliderValue = 0.94f;
		GameDirector.instance.networkManager.contentManager.StartLoadingAssets(false);
		while(metaManager.stepCompleted < (int) StepCompletionMeta.ContentComplete) {
			yield return new WaitForSeconds(0.02f);
		}
		
		Debug.Log("All steps completed");

		//Save last time you logged
		GameDirector.instance.userModel.SetLastLoadingTime(System.DateTime.Now);
		// Applies the stored preferences to the persistent sound manager before the bar can
		// finish.
		SetUserSettings();
		nextSliderValue = 1.0f;
		LoadLevelNow = true;
		yield return null;
	}

	void SetUserSettings() {
		// Turning music off sets its level to 0 and destroys the playing track; turning effects
		// off sets sfxLevel to 0, which also silences amplified effects because 0 times any factor
		// is 0.
		if(!GameDirector.instance.userModel.GetIsMusicActive()) {
			SoundFxManager.instance.musicLevel = 0;
			SoundFxManager.instance.StopMusic(SoundFxManager.instance.currentMusic);
		} else {
			SoundFxManager.instance.musicLevel = 1;
		}
		
		if(!GameDirector.instance.userModel.GetIsSfxActive()) {
			SoundFxManager.instance.sfxLevel = 0;
			SoundFxManager.instance.StopSound(SoundFxManager.instance.currentSound);
		} else {
			SoundFxManager.instance.sfxLevel = 1;
		}
	}
	
}
