/*
 * Closes a popup with a short animation. onButtonClick uses iTween to squash AnimationPopUp's
 * local Y scale to zero over 0.182 seconds, and the completion callback then calls DestroyScreen,
 * which destroys PopUp.
 */
using UnityEngine;

public class GenericPopUpController : MonoBehaviour 
{
    //Popup input Variables
    public UILabel Message;
    public UILabel ButtonLabel;
    public UILabel HeaderLabel;

    public UISprite Tick;
    public UISprite Warning;

    public GameObject AnimationPopUp;
    public GameObject PopUp;

    // Use this for initialization
	void Start () 
	{

	}

    // Update is called once per frame
    void Update()
    {

    }

    public void onButtonClick()
    {
        // Changes iTween's shared default ease, which affects later tweens that give no easeType
        // of their own.
        iTween.Defaults.easeType = iTween.EaseType.easeInSine;
        float animTime = 0.182f;
        iTween.ScaleTo(AnimationPopUp, iTween.Hash("scale",
            new Vector3(AnimationPopUp.transform.localScale.x, 0.0f, AnimationPopUp.transform.localScale.z), "time", animTime,
            "easeType", iTween.EaseType.easeInBack, "looptype", iTween.LoopType.none, "islocal", true,
            "oncompletetarget", this.gameObject, "oncomplete", "DestroyScreen"));
    }
    void DestroyScreen()
    {
        Destroy(PopUp);
        
    }
}
