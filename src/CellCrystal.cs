/*
 * Shows one crystal pack and buys it with real money. When in-app purchase is off, a click shows a
 * billing notice. Otherwise it shows a confirmation whose yes button leads to PurchaseWithDollars,
 * which closes the popup and passes the pack's product identifier to KCStoreKitHandler.
 */
using UnityEngine;

public class CellCrystal : MonoBehaviour
{
	public UILabel CrystalAmount;
	InAppModel inAppModel;

	// Use this for initialization
	void Start ()
	{
		GameObject parent = transform.parent.gameObject;
		while(parent.camera == null)
			parent = parent.transform.parent.gameObject;
		gameObject.GetComponent<UIDragCamera>().draggableCamera = parent.GetComponent<UIDraggableCamera>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void populateCell(InAppModel model)
	{
		inAppModel = model;
		CrystalAmount.text = model.inAppAmount.ToString();
	}

	public void OnClick()
	{
		if(!GameDirector.instance.isInAppEnabled)
			GenericPopupController.instance.ShowSingleButtonPopup(new PopupCallback(this.gameObject, "OKButtonPressed", "OKButtonPressed", "OKButtonPressed"), "Billing not supported. Login to your Google account first and restart the game", "DARN!", "OK",false, 1,true);
		else
			GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject, "PurchaseWithDollars", "ClosePopup", "ClosePopup"), "Do you want to purchase "+inAppModel.inAppAmount+" crystals for $"+ (inAppModel.inAppCost - 0.01f)  +"?", "BUY CRYSTALS", "YES", "NO",2,true );
	}

	void ClosePopup()
	{
		GenericPopupController.instance.PopupComplete();
	}

	void PurchaseWithDollars()
	{		
			// No crystals are credited in this class; only the purchase request is made.
			GenericPopupController.instance.PopupComplete();
			KCStoreKitHandler.instance.PurchaseProduct(inAppModel.GetIdentifier());
			Debug.Log("Inapp name" + inAppModel.GetIdentifier());

	}

	public void OKButtonPressed()
	{
		GenericPopupController.instance.PopupComplete();
	}
}
