/*
 * Checks that the text in PinCode looks like an email address, then opens the device's mail client
 * with a mailto link whose body carries the current Parse user's name as the PIN code, and
 * destroys the popup; otherwise it shows a generic error popup and leaves this one open.
 */
using UnityEngine;
using System;
using System.Linq;
using I2.Loc;
using Facebook;
using Soomla;

public class SendEmailPopUpController : MonoBehaviour
{
	public GameObject AnimationPopUp;
	public GameObject PopUp;
	public UILabel PinCode;
	public UIButton button;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		
	}


	public void onButtonClick ()
	{
		iTween.Defaults.easeType = iTween.EaseType.easeInSine;
		float time = 0.182f;
		// The check is loose: any non-empty text containing both '@' and '.' passes, e.g. "a.b@c".
		if (PinCode.text != string.Empty && PinCode.text.Contains ("@") && PinCode.text.Contains (".")) {
			button.enabled = false;
			string mailto = PinCode.text;
			string subject = MyEscapeURL ("PIN Code | " + GameDirector.instance.gameConstants.GAME_NAME);
			string body = MyEscapeURL ("Your PIN Code is " + Parse.ParseUser.CurrentUser.Username);
			Application.OpenURL ("mailto:" + mailto + "?subject=" + subject + "&body=" + body);
			DestroyScreen ();
		} else {
			GenericPopupController.instance.ShowSingleButtonPopup( 
				new PopupCallback(GenericPopupController.instance.gameObject, "PopupComplete", "PopupComplete", "PopupComplete" ),
				"Incorrect email format", "EMAIL NOT SENT", "Ok", false, 2, true );
		}
	}


	private string MyEscapeURL (string url)
	{
		return WWW.EscapeURL (url).Replace ("+", "%20");
	}


	public void DestroyScreen ()
	{
		Destroy (PopUp);
	}

}
