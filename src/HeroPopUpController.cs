/*
 * Shows a hero popup and closes it with an animation. Close shrinks the popup's height to zero,
 * and iTween then calls HidePopup, which deactivates the parent object.
 */
using UnityEngine;

public class HeroPopUpController : MonoBehaviour {
	
	public GameObject PopUp;
	public UISprite CharacterTexture;
	public UILabel CharacterName;
	public UILabel Health;
	public UILabel Attack;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Close() {
		// This sets iTween's global default ease. It affects later tweens that don't pass their
		// own ease, even though this tween passes easeInBack explicitly.
		iTween.Defaults.easeType = iTween.EaseType.easeInSine;
		float time = .182f;
		

		iTween.ScaleTo (PopUp, iTween.Hash ("scale", new Vector3(PopUp.transform.localScale.x, 0, PopUp.transform.localScale.z), "time", time, "easeType", iTween.EaseType.easeInBack,"looptype", iTween.LoopType.none,"islocal",true,
		                                    "oncompletetarget",gameObject,"oncomplete","HidePopup"));
	}

	/// <summary>
	/// This is the iTween oncomplete target. The active check means a second call does nothing.
	/// </summary>
	public void HidePopup() {
		if (transform.parent.gameObject.activeSelf) {
			transform.parent.gameObject.SetActive(false);
		}
    }

}
