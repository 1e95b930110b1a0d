using UnityEngine;

public class GenericPopupViewController: MonoBehaviour
{
	public UILabel _popupTitle;
	public UILabel _popupMessage;
	public UILabel _okBtnText;
	public UILabel _cancelBtnText;
	
	public GameObject _closeBtn;
	public GameObject _cancelBtn;
	public GameObject _okBtn;
	public GameObject _errorIcon;
	public GameObject _messageIcon;
	public GameObject _tutorialIcon;
	/// <summary>
	/// Holds the receiving object and the method names that the button handlers call; either setup
	/// method replaces it.
	/// </summary>
	public PopupCallback _errorPopupDelegate;
	
	/// <summary>
	/// When isOptional is false the close button is hidden; when true it is left in whatever state
	/// it already had. The cancel button and OK position are not touched here.
	/// </summary>
	public void SetPopupView(PopupCallback popupDelg,string title, string message,string btnTitle, bool isOptional,int popupType)
	{
		_popupTitle.text = title;
		_popupMessage.text = message;
		_okBtnText.text = btnTitle;
		if(!isOptional)
		{
			_closeBtn.SetActive(false);
		}
		ShowPoppupIcon(popupType);
		_errorPopupDelegate = popupDelg;
	}
	public void SetPopupViewWithTwoButtons(PopupCallback popupDelg,string title, string message,
		string btn1Title,string btn2Title,int popupType)
	{
		_popupTitle.text = title;
		_popupMessage.text = message;
		_cancelBtn.SetActive(true);
		_okBtnText.text = btn1Title;
		_cancelBtnText.text = btn2Title;
		// Moves the OK button to local x 115 and keeps its y and z; neither setup method moves it
		// back.
		_okBtn.transform.localPosition  = new Vector3(115,_okBtn.transform.localPosition.y,_okBtn.transform.localPosition.z);
		_closeBtn.SetActive(false);
		ShowPoppupIcon(popupType);
		_errorPopupDelegate = popupDelg;
	}
	/// <summary>
	/// Types 1, 2 and 3 show the error, message and tutorial icons; any other value, such as 0,
	/// falls back to the error icon. Icons are only switched on, never off.
	/// </summary>
	private void ShowPoppupIcon(int type)
	{
		if(type == 1)
		{
			_errorIcon.SetActive(true);
		}
		else if(type == 2)
		{
			_messageIcon.SetActive(true);
		}
		else if(type == 3)
		{
			_tutorialIcon.SetActive(true);
		}
		else
		{
			_errorIcon.SetActive(true);
		}
	}
	public void OnOkButtonClick()
	{
		Debug.Log("asd");
		// SendMessage calls the method with the stored name on every component of the receiver
		// object.
		_errorPopupDelegate.recieverObject.SendMessage(_errorPopupDelegate.okMethodName);	
	}
	public void OnCloseButtonClick()
	{
		_errorPopupDelegate.recieverObject.SendMessage(_errorPopupDelegate.closeMethodName);	
	}
	public void OnCancelButtonClick()
	{
		_errorPopupDelegate.recieverObject.SendMessage(_errorPopupDelegate.cancelMethodName);	
	}
}
