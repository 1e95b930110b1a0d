/*
 * Runs the victory popup's score tally: after a half-second delay a chain of coroutines slides in
 * each row's icon, pops in its caption, then counts the label up from zero to its count, in the
 * order victory coins, overkill bonus, peg bonus and total, ending with closing sounds and the
 * ending animation. One tally music source is shared: the first stage starts it, each count stops
 * it and the next stage plays it again. The counts and IsExtendedPopup are read as each stage
 * runs. Share posts to the player's Facebook feed, offering to connect first when not logged in;
 * OK tweens the popup shut and loads the Map level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Soomla;
using Facebook;

public class WinController : MonoBehaviour
{

	public UILabel VictoryCoins;

	public UILabel VictoryCoinsText;

	public UISprite VictoryCoinsSprite;


	public UILabel OverKillBonus;

	public UILabel OverKillBonusText;

	public UISprite OverKillBonusSprite;


	public UILabel PegBonus;

	public UILabel PegBonusText;

	public UISprite PegBonusSprite;


	public UILabel Total;

	/// <summary>
	/// Target for the first tally; zero or a negative value skips the counting loop and leaves the
	/// label at 0.
	/// </summary>
	public int VictoryCoinsCount;

	public int OverKillBonusCount;

	public int PegBonusCount;

	public int TotalCount;

	public UIButton shareButton;
	public UIButton okButton;

	public GameObject PopupAnimation;
	public GameObject Popup;

	public GameObject EndingAnimation;

	/// <summary>
	/// Picks the second set of icon target positions, each with a higher Y, for the extended popup
	/// layout.
	/// </summary>
	public bool IsExtendedPopup;

	/// <summary>
	/// Returned by PlayMusic in the first stage and reused by the later stages; it may be null,
	/// which every use checks.
	/// </summary>
	private AudioSource tallyMusic;

	// Use this for initialization
	void Start ()
	{
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgamePopupWindow);
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.victory);
		// The tally starts 0.5 s after the popup appears.
		Invoke ("AnimateVictoryCoins", 0.5f);
	}

	void AnimateVictoryCoins ()
	{
		StartCoroutine (AnimateVictoryCoinsCoroutine ());
	}

	IEnumerator AnimateVictoryCoinsCoroutine ()
	{
		if (!IsExtendedPopup) {
			iTween.MoveTo (VictoryCoinsSprite.gameObject, new Vector3 (-0.3691848f, 0.1206638f), 0.35f);
		} else {
			iTween.MoveTo (VictoryCoinsSprite.gameObject, new Vector3 (-0.3691848f, 0.1572337f), 0.35f);
		}
		// Each wait matches its tween's 0.35 s, so icon, caption and count appear one after
		// another.
		yield return new WaitForSeconds (0.35f);
		iTween.ScaleTo (VictoryCoinsText.gameObject, iTween.Hash ("scale", new Vector3 (1.0f, 1.0f, 1.0f), "time", 0.35f, "easetype", iTween.EaseType.easeOutBack));
		yield return new WaitForSeconds (0.35f);
		tallyMusic = SoundFxManager.instance.PlayMusic(SoundFxManager.instance.scoreTally);
		int count = 0;
		VictoryCoins.text = count.ToString ();
		while(count < VictoryCoinsCount) {
			// The step is a twenty-fifth of the target but at least 5, clamped so the last step
			// lands exactly on the target; e.g. 1000 counts in steps of 40 over 25 ticks, while 12
			// goes 5, 10, 12. At 0.04 s per tick a large count takes about one second.
			count = Mathf.Clamp (count + Mathf.Max(VictoryCoinsCount / 25, 5), 0, VictoryCoinsCount);
			VictoryCoins.text = count.ToString ();
			yield return new WaitForSeconds (0.04f);
		}
		// Stopped rather than released, so the next stage can Play the same source again.
		if (tallyMusic != null && tallyMusic.isPlaying) {
			tallyMusic.Stop ();
		}
		// Each stage starts the next as its last act, so the four run strictly in sequence.
		StartCoroutine (AnimateOverKillBonusCoroutine ());
		yield return null;
	}


	IEnumerator AnimateOverKillBonusCoroutine ()
	{
		if (!IsExtendedPopup) {
			iTween.MoveTo (OverKillBonusSprite.gameObject, new Vector3 (-0.3617376f, -0.009181117f), 0.35f);
		} else {
			iTween.MoveTo (OverKillBonusSprite.gameObject, new Vector3 (-0.3617376f, 0.027388781f), 0.35f);
		}
		yield return new WaitForSeconds (0.35f);
		iTween.ScaleTo (OverKillBonusText.gameObject, iTween.Hash ("scale", new Vector3 (1.0f, 1.0f, 1.0f), "time", 0.35f, "easetype", iTween.EaseType.easeOutBack));
		yield return new WaitForSeconds (0.35f);
		// Restarts the tally music only if the first stage obtained a source.
		if (tallyMusic != null && !tallyMusic.isPlaying) {
			tallyMusic.Play ();
		}
		int count = 0;
		OverKillBonus.text = count.ToString ();
		while(count < OverKillBonusCount) {
			count = Mathf.Clamp (count + Mathf.Max(OverKillBonusCount / 25, 5), 0, OverKillBonusCount);
			OverKillBonus.text = count.ToString ();
			yield return new WaitForSeconds (0.04f);
		}
		if (tallyMusic != null && tallyMusic.isPlaying) {
			tallyMusic.Stop ();
		}
		StartCoroutine (AnimatePegBonusBonusCoroutine ());
		yield return null;
	}


	IEnumerator AnimatePegBonusBonusCoroutine ()
	{
		if (!IsExtendedPopup) {
			iTween.MoveTo (PegBonusSprite.gameObject, new Vector3 (-0.3637461f, -0.1352873f), 0.35f);
		} else {
			iTween.MoveTo (PegBonusSprite.gameObject, new Vector3 (-0.3637461f, -0.09871741f), 0.35f);
		}
		yield return new WaitForSeconds (0.35f);
		iTween.ScaleTo (PegBonusText.gameObject, iTween.Hash ("scale", new Vector3 (1.0f, 1.0f, 1.0f), "time", 0.35f, "easetype", iTween.EaseType.easeOutBack));
		yield return new WaitForSeconds (0.35f);
		if (tallyMusic != null && !tallyMusic.isPlaying) {
			tallyMusic.Play ();
		}
		int count = 0;
		PegBonus.text = count.ToString ();
		while(count < PegBonusCount) {
			count = Mathf.Clamp (count + Mathf.Max(PegBonusCount / 25, 5), 0, PegBonusCount);
			PegBonus.text = count.ToString ();
			yield return new WaitForSeconds (0.04f);
		}
		if (tallyMusic != null && tallyMusic.isPlaying) {
			tallyMusic.Stop ();
		}
		StartCoroutine (AnimateTotalCoroutine ());
		yield return null;
	}

	IEnumerator AnimateTotalCoroutine ()
	{

		int count = 0;
		if (tallyMusic != null && !tallyMusic.isPlaying) {
			tallyMusic.Play ();
		}
		Total.text = count.ToString ();
		while(count < TotalCount) {
			count = Mathf.Clamp (count + Mathf.Max(TotalCount / 25, 5), 0, TotalCount);
			Total.text = count.ToString ();
			yield return new WaitForSeconds (0.04f);
		}
		if (tallyMusic != null && tallyMusic.isPlaying) {
			tallyMusic.Stop ();
		}
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.scoreTotal);
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.winFlourish);
		// Activating the ending animation closes the chain; nothing here waits for it to finish.
		EndingAnimation.SetActive (true);
		yield return null;
	}


	public void onButtonClick ()
	{
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameButtonClick);
		iTween.Defaults.easeType = iTween.EaseType.easeInSine;
		float time = 0.182f;
		// Squashes the popup to zero height in 0.182 s; the completion callback DestroyScreen then
		// loads Map and destroys the popup.
		iTween.ScaleTo (PopupAnimation, iTween.Hash (
			"scale", new Vector3 (PopupAnimation.transform.localScale.x, 0.0f, PopupAnimation.transform.localScale.z),
			"time", time,
			"easeType", iTween.EaseType.easeInBack,
			"looptype", iTween.LoopType.none,
			"islocal", true,
			"oncompletetarget", gameObject,
			"oncomplete", "DestroyScreen"
		));
	}

	public void onShareClick ()
	{

		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameButtonClick);

		Dictionary<string, string> WallParams = new Dictionary<string, string> ();
		// The message uses the current level and the game name; the link is the store URL from the
		// game constants.
		WallParams.Add ("message", "Woho! I cleared level " + GameDirector.instance.currentLevel + " in " + GameDirector.instance.gameConstants.GAME_NAME + ", Hades must be furious.");
		WallParams.Add ("link", GameDirector.instance.gameConstants.GAME_PLAYSTORE_URL);
		WallParams.Add ("name", GameDirector.instance.gameConstants.GAME_NAME);
		// Both buttons stay disabled while the post is in flight; WallPostResponce enables them
		// again.
		shareButton.enabled = false;
		shareButton.transform.GetChild (0).GetComponent<UILabel> ().text = "SHARING...";
		okButton.enabled = false;

		// When logged in, posts to the feed through the Graph API with WallPostResponce as
		// callback; otherwise restores the buttons and offers Connect, wired to ConnectFacebook,
		// or Cancel, wired to ClosePopup.
		if (FB.IsLoggedIn) {
			FB.API ("/me/feed?access_token=" + FB.AccessToken,
			                     Facebook.HttpMethod.POST,
			                     new FacebookDelegate (WallPostResponce),
			                     WallParams);
		} else {
			shareButton.enabled = true;
			shareButton.transform.GetChild (0).GetComponent<UILabel> ().text = "SHARE";
			okButton.enabled = true;
			GenericPopupController.instance.ShowTwoButtonPopup(
				new PopupCallback(gameObject, "ConnectFacebook","ClosePopup","ClosePopup"),
				"You are not logged into facebook", "NOT CONNECTED", "Connect", "Cancel", 1, false);
		}
	}

	public void ConnectFacebook ()
	{
		// SynchronizeFB is given this object and the FacebookConnected method name; the prompt
		// popup is closed right away while the buttons stay disabled until the reply.
		GameDirector.instance.facebookController.SynchronizeFB (gameObject, "FacebookConnected");
		shareButton.enabled = false;
		shareButton.transform.GetChild (0).GetComponent<UILabel> ().text = "CONNECTING...";
		okButton.enabled = false;
		GenericPopupController.instance.PopupComplete ();
	}

	/// <summary>
	/// Casts the argument to ResponseObject; either outcome restores both buttons and shows a
	/// popup, with success closing through OnLoginClosePopup and failure showing the error message.
	/// </summary>
	public void FacebookConnected (object _responseObject)
	{
		ResponseObject obj = (ResponseObject)_responseObject;
		if (!obj.error) {
			okButton.enabled = true;
			shareButton.enabled = true;
			shareButton.transform.GetChild (0).GetComponent<UILabel> ().text = "SHARE";
			GenericPopupController.instance.ShowSingleButtonPopup(
				new PopupCallback(gameObject, "OnLoginClosePopup", "OnLoginClosePopup", "OnLoginClosePopup"),
				"You are logged into facebook now", "CONNECTED", "OK", false, 2, false);
		} else {
			okButton.enabled = true;
			shareButton.enabled = true;
			shareButton.transform.GetChild (0).GetComponent<UILabel> ().text = "SHARE";
			GenericPopupController.instance.ShowSingleButtonPopup(
				new PopupCallback(gameObject, "ClosePopup", "ClosePopup", "ClosePopup"),
				obj.errorMessage, "CANNOT CONNECT", "OK", false, 2, false);
		}
	}

	public void OnLoginClosePopup ()
	{
		GenericPopupController.instance.PopupComplete ();
		GenericPopupController.instance.PopupComplete ();
	}

	/// <summary>
	/// Parameterless overload of FacebookConnected; it only shows a connected notice that closes
	/// through ClosePopup.
	/// </summary>
	public void FacebookConnected ()
	{
		GenericPopupController.instance.ShowSingleButtonPopup(
			new PopupCallback(gameObject, "ClosePopup", "ClosePopup", "ClosePopup"),
			"You are now logged into facebook", "CONNECTED", "Ok", false, 2, false);
	}

	/// <summary>
	/// On error both buttons are enabled again but the label keeps SHARING... and the error is only
	/// logged; on success only OK is enabled, so the share button stays disabled under the SHARED
	/// label.
	/// </summary>
	public void WallPostResponce (FBResult result)
	{
		if (!string.IsNullOrEmpty (result.Error)) {
			okButton.enabled = true;
			shareButton.enabled = true;
			Debug.Log ("error L : " + result.Error);
		} else {
			okButton.enabled = true;
			shareButton.transform.GetChild (0).GetComponent<UILabel> ().text = "SHARED";
			GenericPopupController.instance.ShowSingleButtonPopup(
				new PopupCallback(gameObject, "ClosePopup", "ClosePopup", "ClosePopup"),
				"Message shared to facebook wall", "MESSAGE SHARED", "Ok", false, 2, false);
			Debug.Log ("Posted ot wall result : " + result.Text);
		}

	}

	private void ClosePopup ()
	{
		GenericPopupController.instance.PopupComplete ();
	}
	
	/// <summary>
	/// Completion callback of the tween in onButtonClick; loads Map before destroying the popup.
	/// </summary>
	private void DestroyScreen ()
	{
		GameDirector.instance.LoadLevel ("Map");
		Destroy (Popup);
	}


	public void setListOfItems (List< UpgradeModel > listOfUpgrades)
	{

	}

}
