/*
 * Plays the popup and victory sounds when shown. OK squashes the main object vertically, then
 * after a delay switches the game to single playing mode, loads the Map level and destroys the
 * popup.
 */
using UnityEngine;
using I2.Loc;

public class TrainingWinController : MonoBehaviour
{

	public GameObject MainObject;

	// Use this for initialization
	void Start ()
	{
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgamePopupWindow);
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.victory);
	}

	// Update is called once per frame
	void Update ()
	{
		
	}



	public void onOKClick ()
	{

		iTween.Defaults.easeType = iTween.EaseType.easeInSine;
		float time = 0.182f;

		iTween.ScaleTo (MainObject, iTween.Hash (
			            "scale", new Vector3 (MainObject.transform.localScale.x, 0.0f, MainObject.transform.localScale.z),
			            "time", time,
			            "easeType", iTween.EaseType.easeInBack,
			            "looptype", iTween.LoopType.none,
			            "islocal", true
		));
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameClosePopup);
		// DestroyScreen runs on a timer instead of a tween callback; the 0.4 s delay outlasts the
		// 0.182 s tween, so the squash finishes first.
		Invoke ("DestroyScreen", 0.4f);
	}

	public void DestroyScreen ()
	{
		GameDirector.instance.playingMode = PlayingMode.Single;
		GameDirector.instance.LoadLevel ("Map");
		Destroy (MainObject);
	}

}
