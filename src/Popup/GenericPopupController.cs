using UnityEngine;
using System.Collections.Generic;

// This file sits in Popup/ because the C# compiler compares source paths case-insensitively: next
// to the unrelated GenericPopUpController.cs it would be dropped as a duplicate (warning CS2002).

/// <summary>
/// Shows the game's message popups. Each Show call instantiates popupPrefab (the "GenericPopUp"
/// prefab, which carries a GenericPopupViewController) and fills it; the popup's buttons send the
/// PopupCallback's method names to its receiver, and the receiver closes the popup with
/// PopupComplete. A popup shown while another is open goes on top of it, and PopupComplete
/// closes the newest one still open.
/// </summary>
public class GenericPopupController : MonoBehaviour
{
	public static GenericPopupController instance = null;

	public GameObject popupPrefab;

	/// <summary>
	/// Open popups, oldest first.
	/// </summary>
	private List<GameObject> openPopups = new List<GameObject>();

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Shows a popup with one button. isOptional keeps its close button; popupType picks the icon
	/// (1 error, 2 message, 3 tutorial). Callers pass the message before the title. The last
	/// argument is accepted but has no effect: nothing in the game says what it selects.
	/// </summary>
	public void ShowSingleButtonPopup(PopupCallback popupCallback, string message, string title, string buttonText,
		bool isOptional, int popupType, bool flag = false)
	{
		GenericPopupViewController view = CreatePopup();
		view.SetPopupView(popupCallback, title, message, buttonText, isOptional, popupType);
	}

	/// <summary>
	/// Shows a popup with an ok and a cancel button and no close button. Callers pass the message
	/// before the title. The last argument is accepted but has no effect, as in
	/// ShowSingleButtonPopup.
	/// </summary>
	public void ShowTwoButtonPopup(PopupCallback popupCallback, string message, string title, string okText,
		string cancelText, int popupType, bool flag = false)
	{
		GenericPopupViewController view = CreatePopup();
		view.SetPopupViewWithTwoButtons(popupCallback, title, message, okText, cancelText, popupType);
	}

	/// <summary>
	/// Closes the newest open popup; does nothing when none is open. It is public and takes no
	/// arguments because a PopupCallback may also name it for SendMessage.
	/// </summary>
	public void PopupComplete()
	{
		while(openPopups.Count > 0)
		{
			GameObject popup = openPopups[openPopups.Count - 1];
			openPopups.RemoveAt(openPopups.Count - 1);
			// A popup already destroyed, e.g. by a scene load, compares equal to null.
			if(popup != null)
			{
				// Hidden at once so that GameObject.Find no longer returns it; the object itself
				// goes at the end of the frame.
				popup.SetActive(false);
				Destroy(popup);
				return;
			}
		}
	}

	private GenericPopupViewController CreatePopup()
	{
		GameObject popup = (GameObject)Instantiate(popupPrefab);
		openPopups.Add(popup);
		return popup.GetComponent<GenericPopupViewController>();
	}
}
