/*
 * Shrinks a popup closed with an iTween animation and, once it finishes, deactivates the popup's
 * parent object.
 */
using UnityEngine;

public class PopUpController : MonoBehaviour 
{
	public UILabel CharacterName,Health,Attack,Race;
	public UITexture CharacterTexture,WeakAgainstCharacterTexture;
	public GameObject PopUp, SpriteEnemy, SpriteWeakagainst;

	void Start () {
	
	}
	
	void Update () {
	
	}

	public void Close()
	{
		// This sets iTween's global default ease, which tweens that don't pass their own ease type
		// will use.
		iTween.Defaults.easeType = iTween.EaseType.easeInSine;
		float time = .182f;
		
		// Flattens the Y scale to zero over 0.182 seconds, then iTween calls HidePopup on this
		// object by name.
		iTween.ScaleTo(PopUp,
		               iTween.Hash("scale",new Vector3(PopUp.transform.localScale.x,0,PopUp.transform.localScale.z),
		            "time",time,
		            "easeType",iTween.EaseType.easeInBack,
		            "looptype",iTween.LoopType.none,
		            "islocal",true,
		            "oncompletetarget",gameObject,
		            "oncomplete","HidePopup"));
	}

	public void HidePopup()
	{
		if(transform.parent.gameObject.activeSelf)
		{
			// The parent, not this object, is deactivated, hiding everything under it.
			transform.parent.gameObject.SetActive(false);
		}
	}
}
