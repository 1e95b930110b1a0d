/*
 * Drives a settings panel. On start it shows the user model's music, sound-effect and push flags
 * in three toggle buttons and shows the Parse user name as the PIN code. Each toggle click plays a
 * click sound, flips its flag in the user model, adjusts SoundFxManager where relevant and swaps
 * the button sprite. The other buttons spawn the recover-account or send-email popups, and closing
 * squashes the panel vertically with iTween, then destroys it from the tween's completion
 * callback.
 */
using UnityEngine;
using I2.Loc;

public class SettingsController : MonoBehaviour
{

	public UIButton sfx;
	public UIButton music;
	public UIButton push;
	public UILabel pincode;

	public GameObject ParentObject;

	// Use this for initialization
	void Start ()
	{
		// An active option is drawn with the button's disabledSprite and an inactive one with
		// hoverSprite; the click handlers keep the same mapping, so changing it here alone would
		// show the wrong state.
		if (GameDirector.instance.userModel.GetIsMusicActive ()) {
			music.normalSprite = music.disabledSprite;
		} else {
			music.normalSprite = music.hoverSprite;
		}
		if (GameDirector.instance.userModel.GetIsSfxActive ()) {
			sfx.normalSprite = sfx.disabledSprite;
		} else {
			sfx.normalSprite = sfx.hoverSprite;
		}
		if (GameDirector.instance.userModel.GetIsPushActive ()) {
			push.normalSprite = push.disabledSprite;
		} else {
			push.normalSprite = push.hoverSprite;
		}
		pincode.text = Parse.ParseUser.CurrentUser.Username;
	}

	// Update is called once per frame
	void Update ()
	{
		
	}



	public void onSfxClick ()
	{
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameButtonClick);
		if (GameDirector.instance.userModel.GetIsSfxActive ()) {
			SoundFxManager.instance.sfxLevel = 0.0f;
			// Besides zeroing the level, the sound that is playing now is stopped.
			SoundFxManager.instance.StopSound (SoundFxManager.instance.currentSound);
			GameDirector.instance.userModel.SetIsSfxActive (false);
			sfx.normalSprite = sfx.hoverSprite;
		} else {
			SoundFxManager.instance.sfxLevel = 1.0f;
			GameDirector.instance.userModel.SetIsSfxActive (true);
			sfx.normalSprite = sfx.disabledSprite;
		}
	}



	public void onMusicClick ()
	{
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameButtonClick);
		if (GameDirector.instance.userModel.GetIsMusicActive ()) {
			SoundFxManager.instance.musicLevel = 0.0f;
			SoundFxManager.instance.StopMusic (SoundFxManager.instance.currentMusic);
			GameDirector.instance.userModel.SetIsMusicActive (false);
			music.normalSprite = music.hoverSprite;
		} else {
			SoundFxManager.instance.musicLevel = 1.0f;
			// Music restarts at once only in the Map scene, with its second theme; in any other
			// scene turning music on only sets the level and the flag.
			if (Application.loadedLevelName == "Map") {
				SoundFxManager.instance.PlayMusic (SoundFxManager.instance.mapThemeMusic2);
			}
			GameDirector.instance.userModel.SetIsMusicActive (true);
			music.normalSprite = music.disabledSprite;
		}
	}



	public void onPushClick ()
	{
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameButtonClick);
		if (GameDirector.instance.userModel.GetIsPushActive ()) {
			GameDirector.instance.userModel.SetIsPushActive (false);
			push.normalSprite = push.hoverSprite;
		} else {
			GameDirector.instance.userModel.SetIsPushActive (true);
			push.normalSprite = push.disabledSprite;
		}
	}



	public void RecoverAccount ()
	{
		// The spawned popup is left to handle itself; the returned reference is not kept.
		GameObject recoverPopup = (GameObject)Instantiate (MapScenePrefabs.instance.RecoverPopup);
	}



	public void SendEmail ()
	{
		GameObject sendEmailPopup = (GameObject)Instantiate (MapScenePrefabs.instance.SendEmailPopup);
	}


	public void onClose ()
	{

		iTween.Defaults.easeType = iTween.EaseType.easeInSine;
		float time = 0.182f;
		// Scales Y to 0 over 0.182 s and calls DestroyScreen on this object when done, so the
		// panel is destroyed only after the animation ends.
		iTween.ScaleTo (ParentObject, iTween.Hash (
			"scale", new Vector3 (ParentObject.transform.localScale.x, 0.0f, ParentObject.transform.localScale.z),
			"time", time,
			"easeType", iTween.EaseType.easeInBack,
			"looptype", iTween.LoopType.none,
			"islocal", true,
			"oncompletetarget", gameObject,
			"oncomplete", "DestroyScreen"
			));
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameClosePopup);
	}

	void DestroyScreen ()
	{
		Destroy (ParentObject);
	}

}
