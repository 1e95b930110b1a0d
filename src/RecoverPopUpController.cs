using UnityEngine;

/// <summary>
/// The RecoverPopup that SettingsController.RecoverAccount opens: the player types the PIN of an
/// earlier account (its Parse username, the PIN the settings show and the e-mail sends) and
/// FacebookController.RecoverAccount makes that account the player's user. Its answer, "Done" or
/// "Error", is shown to the player.
/// </summary>
public class RecoverPopUpController : MonoBehaviour
{
	public GameObject PopUp;
	public UILabel PinCode;
	public UIButton button;

	public void onButtonClick ()
	{
		// Disabled so a second click cannot start another recovery before this one answers.
		button.enabled = false;
		GameDirector.instance.facebookController.RecoverAccount (PinCode.text, gameObject, "RecoverAccountCallback");
	}

	public void RecoverAccountCallback (string result)
	{
		GenericPopupController.instance.ShowSingleButtonPopup (
			new PopupCallback (GenericPopupController.instance.gameObject, "PopupComplete", "PopupComplete", "PopupComplete"),
			result, "RECOVER ACCOUNT", "Ok", false, 2, true);
		if (result == "Done") {
			DestroyScreen ();
		} else {
			// The popup stays so the player can correct the PIN and try again.
			button.enabled = true;
		}
	}

	public void DestroyScreen ()
	{
		Destroy (PopUp);
	}
}
