/*
 * Shows one coin pack in a scrolling shop list and sells it for crystals. populateCell stores the
 * pack model and fills the labels. A click opens either a purchase confirmation or, when crystals
 * fall short, an offer to open the crystals tab. The popup reaches the handlers here only through
 * their string names.
 */
using UnityEngine;

public class CellCoins : MonoBehaviour
{
	public UILabel CostInCrystals;
	public UILabel CoinsAmount;
	InAppModel inAppModel;

	// Use this for initialization
	void Start ()
	{
		// Walks up to the first ancestor with a Camera and links this cell's drag to that camera's
		// UIDraggableCamera; such an ancestor must exist, or the walk runs past the root.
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
		CoinsAmount.text = model.inAppAmount.ToString();
		CostInCrystals.text = model.inAppCost.ToString() ;
	}

	public void OnClick()
	{		
		// populateCell must run before a click because inAppModel is read here; a balance exactly
		// equal to the cost counts as affordable.
		if(GameDirector.instance.userModel.GetCrystals() - inAppModel.inAppCost >=0 )
			GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject, "PurchaseWithCrystals", "ClosePopup", "ClosePopup"), "Do you want to purchase "+inAppModel.inAppAmount+" coins for "+inAppModel.inAppCost+" crystals?", "BUY COINS", "YES", "NO", 2,true );
		else
			GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject, "SwitchToCrystalsTab", "ClosePopup", "ClosePopup"), "You do not have enough crystals. Do you want to buy some crystals?", "NOT ENOUGH CRYSTALS", "YES", "NO",2,true );
	}
	void ClosePopup()
	{
		GenericPopupController.instance.PopupComplete();
	}

	void PurchaseWithCrystals()
	{
		Debug.Log("Deducting "+ Mathf.Clamp(GameDirector.instance.userModel.GetCrystals() - inAppModel.inAppCost, 0, GameDirector.instance.userModel.GetCrystals()) + " crystals");
		// The new balance is clamped between zero and the old balance; for example, 50 crystals at
		// a cost of 30 leaves 20.
		GameDirector.instance.userModel.SetCrystals(Mathf.Clamp(GameDirector.instance.userModel.GetCrystals() - inAppModel.inAppCost, 0, GameDirector.instance.userModel.GetCrystals()));
		Debug.Log("Purchasing "+ Mathf.Clamp(GameDirector.instance.userModel.GetCoins() + inAppModel.inAppAmount, 0, GameDirector.instance.userModel.GetCoins() + inAppModel.inAppAmount) + " coins");
		// The upper bound is the sum itself, so this clamp only floors at zero; for example, 100
		// coins plus 500 gives 600.
		GameDirector.instance.userModel.SetCoins(Mathf.Clamp(GameDirector.instance.userModel.GetCoins() + inAppModel.inAppAmount, 0, GameDirector.instance.userModel.GetCoins() + inAppModel.inAppAmount));			
		
		GenericPopupController.instance.PopupComplete();
		GenericPopupController.instance.ShowSingleButtonPopup(new PopupCallback(this.gameObject, "ClosePopup", "ClosePopup", "ClosePopup"),""+inAppModel.inAppAmount +" Coins have been added to your account.", "HURRAY!", "OK", false, 2,true );			
	}

	void SwitchToCrystalsTab()
	{
		GameObject.Find("ShopController").GetComponent<ShopController>().onCrystalsClick();
		ClosePopup();

	}
}
