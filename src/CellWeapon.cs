/*
 * A weapon cell in the inventory list: populateCell shows one weapon's upgrade and puts the cell
 * in one of four states (equipped, owned, unlocked and buyable, or locked) by activating child
 * objects. OnClick and Purchase then read which child is active to decide what to do. Previewing
 * writes the weapon into the user's equipped-sword slot for the selected warrior and keeps the
 * real one in originallyEquipped; Equip commits a choice, and the restore helpers write
 * originallyEquipped back. Purchase confirmations are popups whose callbacks name methods of this
 * component by string. The cell matching GameDirector's UpgradeModelToShowInInventory blinks its
 * container until that weapon is bought.
 */
using UnityEngine;		// Required for unity specific member
using System.Collections;
using System.Collections.Generic;


public class CellWeapon:MonoBehaviour
{
	/// <summary>
	/// State roots. OnClick and Purchase test Locked, Equipped, Unlocked, BuyWithCoinsCrystals and
	/// Owned in that order, so the first active one in that order decides the action. Unlocked is
	/// for coin weapons and BuyWithCoinsCrystals for premium (crystal) ones.
	/// </summary>
	public GameObject BuyWithCoinsCrystals;
	public GameObject Equipped;
	public GameObject Locked;
	public UILabel InputUnlockLevel;
	public UILabel ItemName;
	public GameObject Unlocked;
	public GameObject Owned;
	public GameObject SpriteCoin;
	public UILabel LabelCoin;
	public UILabel LabelHealth;
	public GameObject Item;
	
	
	public UpgradeModel upgradeModel;
	/// <summary>
	/// True while this cell's weapon has been written into the equipped slot only as a preview;
	/// PreviewEquip keeps at most one cell in the list with this set.
	/// </summary>
	public bool previewingWeapon;
	/// <summary>
	/// The upgrade id that was really equipped before previewing began; CloseInventory, the
	/// left/right click helpers and OpenArmorTab write it back.
	/// </summary>
	public int originallyEquipped;
	public InventoryController inventoryController;
	/// <summary>
	/// The container sprite KeepToggling blinks; setting it to null ends that loop at its next
	/// pass.
	/// </summary>
	GameObject ToggleObject;
	
	
	/// <summary>
	/// Walks up the parent chain to the first object with a camera and hands its UIDraggableCamera
	/// to this cell's UIDragCamera, so dragging a cell drags that camera.
	/// </summary>
	void Start()
	{
		GameObject boundsReference = transform.parent.gameObject;
		
		while(boundsReference.camera == null)
		{
			boundsReference = boundsReference.transform.parent.gameObject;
		}
		
		gameObject.GetComponent<UIDragCamera>().draggableCamera = boundsReference.GetComponent<UIDraggableCamera>();
		
		inventoryController = GameObject.Find("InventoryController").GetComponent<InventoryController>();
	}
	
	void Update()
	{
			
	}
	
	/// <summary>
	/// Runs again for each cell when the list is rebuilt. The lookup below covers a call made
	/// before Start has run, since Start only runs before the cell's first frame.
	/// </summary>
	public void populateCell(UpgradeModel model, int index)
	{
		if(!inventoryController)
		{
			inventoryController = GameObject.Find("InventoryController").GetComponent<InventoryController>();
		}
		
		upgradeModel = model;
		
		// Sprites are named by the numeric upgrade id, e.g. upgradeId 12 shows sprite "12".
		string spriteName = upgradeModel.upgradeId.ToString();
		
		var sprite = Item.GetComponent<UISprite>();
		sprite.spriteName = spriteName;
		
		ItemName.text = upgradeModel.upgradeName;
		
		// Picks the list index to scroll to. The highlighted model always claims it. The equipped
		// weapon claims it only while it is still 0. Example: if the highlighted cell at index 5
		// is populated first, the equipped cell at index 3 sees 5 and leaves it; in the other
		// order, 3 is later overwritten by 5.
		if(model.upgradeId == GameDirector.instance.UpgradeModelToShowInInventory.upgradeId)
		{
			inventoryController.WeaponOffset.GetComponent<ListViewControllerInventory>().indexToTraverse = index;
			Debug.Log("Index to Traverse is " + index);
		}
		else if(inventoryController.WeaponOffset.GetComponent<ListViewControllerInventory>().indexToTraverse == 0)
		{
			if(model.upgradeId == (int)GameDirector.instance.userModel.GetEquippedSwordUpgradeID().GetValue(model.heroId))
			inventoryController.WeaponOffset.GetComponent<ListViewControllerInventory>().indexToTraverse = index;
		}
		
		// Level gate first, then equipped wins over purchased, which wins over merely unlocked.
		if(GameDirector.instance.userModel.GetLevelsUnlocked() >= model.unlockLevel)
		{
			//Equipped
			if((int)GameDirector.instance.userModel.GetEquippedSwordUpgradeID().GetValue(model.heroId) == model.upgradeId)
			{
				SetAsEquipped(model);
			}
			//Owned
			else if(IsUpgradePurchased(model))
			{
				SetAsOwned(model);
			}
			//Unlocked
			else
			{
				SetAsUnlocked(model);
			}
		}
		//Locked
		else
		{
			SetAsLocked(model);
		}
	}
	
	/// <summary>
	/// Shows no price, only the upgrade value as "+value".
	/// </summary>
	private void SetAsEquipped(UpgradeModel model)
	{
		Equipped.SetActive(true);
		Locked.SetActive(false);
		Owned.SetActive(false);
		Unlocked.SetActive(false);
		
		LabelCoin.text = string.Empty;
		SpriteCoin.SetActive(false);
		LabelHealth.text = "+"+model.upgradeValue.ToString();
		
	}
	
	/// <summary>
	/// Shows the cost and the required unlock level, but keeps the coin icon hidden.
	/// </summary>
	private void SetAsLocked(UpgradeModel model)
	{
		Equipped.SetActive(false);
		Locked.SetActive(true);
		Owned.SetActive(false);
		Unlocked.SetActive(false);
		
		SpriteCoin.SetActive(false);
		LabelHealth.text = "+"+model.upgradeValue.ToString();
		LabelCoin.text = model.upgradeCost.ToString();
		InputUnlockLevel.text = model.unlockLevel.ToString();
	}
	
	/// <summary>
	/// Premium weapons use the crystal root and other weapons the coin root. If this is the
	/// highlighted weapon, it also shows a bonus label and starts blinking the container.
	/// </summary>
	private void SetAsUnlocked(UpgradeModel model)
	{
		if(model.IsPremium)
		{
			BuyWithCoinsCrystals.SetActive(true);
			
			if(model.upgradeId == GameDirector.instance.UpgradeModelToShowInInventory.upgradeId)
			{
				ToggleObject = BuyWithCoinsCrystals.transform.FindChild("Sprite-ContainerEmpty").gameObject;
				BuyWithCoinsCrystals.transform.FindChild("Sprite-Bonus").gameObject.SetActive(true);
				float equippedValue = GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId(GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[model.heroId]);
				GameObject bonusGameObject = BuyWithCoinsCrystals.transform.FindChild("Label-Bonus").gameObject;
				bonusGameObject.SetActive(true);
				UILabel bonusLabel = bonusGameObject.GetComponent<UILabel>();
				// Percentage gain over the currently equipped sword, e.g. value 30 against
				// equipped 20 gives (30-20)*100/20 = 50, shown as "+50%  Damage".
				bonusLabel.text = "+" + Mathf.RoundToInt((model.upgradeValue - equippedValue) * 100 / equippedValue) + "%  Damage";
				StartCoroutine("KeepToggling");
			}
			
			Unlocked.SetActive(false);
		}
		else
		{
			Unlocked.SetActive(true);
			
			if(model.upgradeId == GameDirector.instance.UpgradeModelToShowInInventory.upgradeId)
			{
				ToggleObject = Unlocked.transform.FindChild("Sprite-ContainerUnlocked").gameObject;
				Unlocked.transform.FindChild("Sprite-Bonus").gameObject.SetActive(true);
				float equippedValue = GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId(GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[model.heroId]);
				GameObject bonusGameObject = Unlocked.transform.FindChild("Label-Bonus").gameObject;
				bonusGameObject.SetActive(true);
				UILabel bonusLabel = bonusGameObject.GetComponent<UILabel>();
				bonusLabel.text = "+" + Mathf.RoundToInt((model.upgradeValue - equippedValue) * 100 / equippedValue) + "%  Damage";
				StartCoroutine("KeepToggling");
			}
			
			BuyWithCoinsCrystals.SetActive(false);
		}
		
        Equipped.SetActive(false);
        Locked.SetActive(false);
        Owned.SetActive(false);
		
		// The coin icon is shown for both roots, while the number is the cost in whichever
		// currency the state uses.
		SpriteCoin.SetActive(true);
		LabelCoin.text = model.upgradeCost.ToString();
		LabelHealth.text = "+"+model.upgradeValue.ToString();
	}
	
	private void SetAsOwned(UpgradeModel model)
	{
		Owned.SetActive(true);
		Locked.SetActive(false);
        Equipped.SetActive(false);
        Unlocked.SetActive(false);
		
		LabelCoin.text = string.Empty;
		SpriteCoin.SetActive(false);
		LabelHealth.text = "+"+model.upgradeValue.ToString();
	}
	
	/// <summary>
	/// Needs ToggleObject to be set. It restores the plain container sprite and clears the
	/// reference so KeepToggling stops.
	/// </summary>
	private void StopToggling()
	{
		UISprite spriteUI = ToggleObject.GetComponent<UISprite>();
		spriteUI.spriteName = "container_empty";
		ToggleObject = null;
	}
	
	/// <summary>
	/// Swaps the sprite between "container_empty" and "container_extra" every 0.5 seconds for as
	/// long as ToggleObject is set.
	/// </summary>
	private IEnumerator KeepToggling()
	{
		Debug.Log("Going to toggle");
		while(ToggleObject != null)
		{
			UISprite spriteUI = ToggleObject.GetComponent<UISprite>();
			if(spriteUI.spriteName == "container_empty")
			{
				spriteUI.spriteName = "container_extra";
			}
			else
			{
				spriteUI.spriteName = "container_empty";
			}
			yield return new WaitForSeconds(0.5f);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// The purchased array holds one row per hero. This scans every column of the model's heroId
	/// row for its upgradeId.
	/// </summary>
	private bool IsUpgradePurchased(UpgradeModel model)
	{
		int[,] purchasedSwordUpgrades = GameDirector.instance.userModel.GetPurchasedSwordUpgradeID();
		for(int i = 0; i < purchasedSwordUpgrades.GetLength(1); i++)
		{
			if(purchasedSwordUpgrades[model.heroId, i] == model.upgradeId)
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// A locked cell only plays the sound. Equipped and owned cells re-equip, and unlocked cells of
	/// either currency start a preview; each active case also flashes its container.
	/// </summary>
	public void OnClick()
	{
		if(Locked.activeSelf)
		{
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		}
		else if(Equipped.activeSelf)
		{
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
			StartCoroutine(ShowPressedState(Equipped.transform.FindChild("Sprite-ContainerEquipped").gameObject));
			Equip();
		}
		else if(Unlocked.activeSelf)
		{
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
			StartCoroutine(ShowPressedState(Unlocked.transform.FindChild("Sprite-ContainerUnlocked").gameObject));
			PreviewEquip();
		}
		else if(BuyWithCoinsCrystals.activeSelf)
		{
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
			StartCoroutine(ShowPressedState(BuyWithCoinsCrystals.transform.FindChild("Sprite-ContainerEmpty").gameObject));
			PreviewEquip();
		}
		else if(Owned.activeSelf)
		{
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
			StartCoroutine(ShowPressedState(Owned.transform.FindChild("Sprite-ContainerOwned").gameObject));
			Equip();
		}
	}
	
	/// <summary>
	/// Equipped does nothing and owned equips directly. Unlocked checks coins and
	/// BuyWithCoinsCrystals checks crystals, then opens either a confirm popup or a go-to-shop
	/// popup. Example: 100 coins against cost 120 gives -20, so the shop offer appears.
	/// </summary>
	public void Purchase()
	{
		if(Locked.activeSelf)			
		{
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		}
		else if(Equipped.activeSelf)
		{
		}

		
		else if(Unlocked.activeSelf)
		{
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
			if(GameDirector.instance.userModel.GetCoins() - upgradeModel.upgradeCost >= 0)
			{
				GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(gameObject,"PurchaseWithCoins","ClosePopup","ClosePopup"),"Do you want to purchase this weapon for " + upgradeModel.upgradeCost + " coins ?", "BUY WEAPON", "YES", "NO", 2, true);
			}
			else
			{
				GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(gameObject,"GotoShop","ClosePopup","ClosePopup"),"You do not have enough coins. Do you want to buy some coins?", "NOT ENOUGH COINS", "YES", "NO", 2, true);
			}
		}
		
		else if(BuyWithCoinsCrystals.activeSelf)
		{
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
			if(GameDirector.instance.userModel.GetCrystals() - upgradeModel.upgradeCost >= 0)
			{
				GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(gameObject,"PurchaseWithCrystals","ClosePopup","ClosePopup"),"Do you want to purchase this weapon for " + upgradeModel.upgradeCost + " crystals ?","BUY WEAPON","YES","NO",2,true);
			}
			else
			{
				GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(gameObject,"GotoShop","ClosePopup","ClosePopup"),"You do not have enough crystals. Do you want to buy some crystals?", "NOT ENOUGH CRYSTALS", "YES", "NO", 2, true);
			}
		}
		else if(Owned.activeSelf)
		{
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
			Equip();
		}
	}
	
	/// <summary>
	/// Popup callback for the NO button and for closing the popup.
	/// </summary>
	private void ClosePopup()
	{
		GenericPopupController.instance.PopupComplete();
	}
	
	/// <summary>
	/// Closes the current popup, then spawns the shop popup prefab.
	/// </summary>
	private void GotoShop()
	{
		GenericPopupController.instance.PopupComplete();
		GameObject shopPopup = (GameObject)Instantiate(MapScenePrefabs.instance.ShopPopup);
	}
	
	/// <summary>
	/// Confirm callback. It checks the balance again when confirmed; if short, it swaps the confirm
	/// popup for the shop offer. Otherwise it records the purchase, subtracts the cost (the clamp
	/// keeps the result between 0 and the current balance), equips, marks the inventory tutorial
	/// done if loadInventory was set, and stops the blinking on the highlighted weapon.
	/// </summary>
	private void PurchaseWithCoins()
	{
		if(GameDirector.instance.userModel.GetCoins() - upgradeModel.upgradeCost < 0)
		{
			GenericPopupController.instance.PopupComplete();
			GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(gameObject,"GotoShop","ClosePopup","ClosePopup"),"You do not have enough coins. Do you want to buy some coins?", "NOT ENOUGH COINS", "YES", "NO", 2, true);
		}
		else
		{
			GameDirector.instance.userModel.AddPurchasedSwordUpgradeID(upgradeModel.upgradeId, upgradeModel.heroId);
			GameDirector.instance.userModel.SetCoins(Mathf.Clamp(GameDirector.instance.userModel.GetCoins() - upgradeModel.upgradeCost, 0, GameDirector.instance.userModel.GetCoins()));
			Equip();
			if(GameDirector.instance.loadInventory)
			{
				GameDirector.instance.userModel.SetTutorialCompleted(TutorialsEnum.Inventory);
				GameDirector.instance.loadInventory = false;
			}
			if(upgradeModel.upgradeId == GameDirector.instance.UpgradeModelToShowInInventory.upgradeId)
			{
				StopToggling();
			}
			
			GenericPopupController.instance.PopupComplete();
		}
	}
	
	/// <summary>
	/// Same flow as PurchaseWithCoins, with crystals as the currency.
	/// </summary>
	private void PurchaseWithCrystals()
	{
		if(GameDirector.instance.userModel.GetCrystals() - upgradeModel.upgradeCost < 0)
		{
			GenericPopupController.instance.PopupComplete();
			GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(gameObject,"GotoShop","ClosePopup","ClosePopup"),"You do not have enough crystals. Do you want to buy some crystals?", "NOT ENOUGH CRYSTALS", "YES", "NO", 2, true);
		}
		else
		{
			GameDirector.instance.userModel.AddPurchasedSwordUpgradeID(upgradeModel.upgradeId, upgradeModel.heroId);
			GameDirector.instance.userModel.SetCrystals(Mathf.Clamp(GameDirector.instance.userModel.GetCrystals() - upgradeModel.upgradeCost, 0, GameDirector.instance.userModel.GetCrystals()));
			Equip();
			if(GameDirector.instance.loadInventory)
			{
				GameDirector.instance.userModel.SetTutorialCompleted(TutorialsEnum.Inventory);
				GameDirector.instance.loadInventory = false;
			}
			if(upgradeModel.upgradeId == GameDirector.instance.UpgradeModelToShowInInventory.upgradeId)
			{
				StopToggling();
			}
			
			GenericPopupController.instance.PopupComplete();
		}
	}
	
	/// <summary>
	/// Buys without a confirm popup, and only while this cell is previewing; the currency follows
	/// IsPremium.
	/// </summary>
	private void PurchaseItem()
	{
		if(previewingWeapon)
		{
			if(upgradeModel.IsPremium)
			{
				PurchaseWithCrystals();
			}
			else
			{
				PurchaseWithCoins();
			}
		}
	}
		
	/// <summary>
	/// Puts the saved real weapon back before leaving, so a preview never stays equipped.
	/// </summary>
	private void CloseInventory()
	{
		GameDirector.instance.userModel.SetEquippedSwordUpgradeID(originallyEquipped, inventoryController.selectedWarriorId);
		previewingWeapon = false;
		inventoryController.onClose();
		GenericPopupController.instance.PopupComplete();
	}
	
	/// <summary>
	/// Restores the real weapon and rebuilds the hero, then forwards the right click 0.1 seconds
	/// later through Invoke.
	/// </summary>
	private void rightClickInventory()
	{
		GameDirector.instance.userModel.SetEquippedSwordUpgradeID(originallyEquipped, inventoryController.selectedWarriorId);
		inventoryController.DestroyAndLoadHeroAgain();
		previewingWeapon = false;
		Invoke("PressRightClick",0.1f);
		GenericPopupController.instance.PopupComplete();
	}
	
	private void PressRightClick()
	{
		inventoryController.HeroAnimationGameObject.GetComponent<InventoryHeroAnimationController>().onRightClick();
	}
	
	private void PressLeftClick()
	{
		inventoryController.HeroAnimationGameObject.GetComponent<InventoryHeroAnimationController>().onLeftClick();
	}
		
	/// <summary>
	/// Mirror of rightClickInventory for the left click.
	/// </summary>
	private void leftClickInventory()
	{
		GameDirector.instance.userModel.SetEquippedSwordUpgradeID(originallyEquipped, inventoryController.selectedWarriorId);
		inventoryController.DestroyAndLoadHeroAgain();
		previewingWeapon = false;
		Invoke("PressLeftClick",0.1f);
		GenericPopupController.instance.PopupComplete();
	}
	
	/// <summary>
	/// Preview chain example: the real sword is 4. Previewing 7 on cell A saves 4. Previewing 9 on
	/// cell B then finds A previewing, copies its 4 and clears A, so 4 is still what gets restored.
	/// </summary>
	private void PreviewEquip()
	{
		// A local lookup that shadows the field of the same name.
		InventoryController inventoryController = GameObject.Find("InventoryController").GetComponent<InventoryController>();
		// The cells live under the sibling "Weapon" object at child 0 / child 0 / child 0. Each
		// child of that object is expected to carry a CellWeapon.
		GameObject weaponOffset = inventoryController.gameObject.transform.parent.FindChild("Weapon").transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
		int count = weaponOffset.transform.childCount;
		bool previewOn = previewingWeapon;
		for(int i=0; i<count; i++)
		{
			CellWeapon cellWeapon = weaponOffset.transform.GetChild(i).GetComponent<CellWeapon>();
			// Clears the preview flag on other cells so that only one cell previews at a time. Their
			// saved weapon is the real one, so this cell takes it over.
			if(!cellWeapon.Equals(this) && cellWeapon.previewingWeapon)
			{
				cellWeapon.previewingWeapon = false;
				originallyEquipped = cellWeapon.originallyEquipped;
				previewOn = true;
			}
		}
		previewingWeapon = true;
		// Saves the real equipped weapon before the preview overwrites it, so it can be restored
		// later. During a preview the equipped weapon is the previewed one, so the saved one stays.
		if(!previewOn)
		{
			originallyEquipped = GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[inventoryController.selectedWarriorId];
		}
		// The preview changes the equipped slot and rebuilds the hero model, but does not reload
		// the sword list, unlike Equip.
		GameDirector.instance.userModel.SetEquippedSwordUpgradeID(upgradeModel.upgradeId,inventoryController.selectedWarriorId);
		inventoryController.DestroyAndLoadHeroAgain();
	}
	
	/// <summary>
	/// Restores the real weapon and rebuilds the hero before switching to the armor tab.
	/// </summary>
	private void OpenArmorTab()
	{
		GameDirector.instance.userModel.SetEquippedSwordUpgradeID(originallyEquipped, inventoryController.selectedWarriorId);
		previewingWeapon = false;
		inventoryController.DestroyAndLoadHeroAgain();
		inventoryController.onArmorClick();
		GenericPopupController.instance.PopupComplete();
	}
	
	/// <summary>
	/// Commits the choice by clearing the preview flag. It reloads the sword list as well as the
	/// hero.
	/// </summary>
	private void Equip()
	{
		previewingWeapon = false;
		GameDirector.instance.userModel.SetEquippedSwordUpgradeID(upgradeModel.upgradeId, inventoryController.selectedWarriorId);
		
		inventoryController.ReloadSwordList();
		inventoryController.DestroyAndLoadHeroAgain();
	}
	
	/// <summary>
	/// Flashes the pressed container by tinting it grey (150/255 on each channel) for 0.1 seconds,
	/// then sets it back to white.
	/// </summary>
	private IEnumerator ShowPressedState(GameObject PressedObject)
	{
		UISprite spriteUI = PressedObject.GetComponent<UISprite>();
		spriteUI.color = new Color(150/255f, 150/255f, 150/255f);
		yield return new WaitForSeconds(0.1f);
		spriteUI.color = new Color(1f, 1f, 1f);
		yield return null;
	}
}
