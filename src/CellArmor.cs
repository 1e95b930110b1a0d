/*
 * Drives one row of the inventory's armor list. populateCell takes an UpgradeModel, sets the row's
 * sprite and name, records which list index the view should scroll to, and picks one of four
 * states: equipped, owned, unlocked or locked. Each state is shown by switching child objects on
 * and off. Premium unlocked items use BuyWithCoinsCrystals in place of Unlocked. OnClick and
 * Purchase act on whichever state object is active. A preview writes the previewed ID into
 * userModel as the equipped armor and keeps the real ID in originallyEquipped, which the popup
 * callbacks put back. The purchase methods are reached by name through PopupCallback. When an item
 * is the one GameDirector wants to feature, its container blinks and shows a health bonus
 * percentage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class CellArmor : MonoBehaviour
{

    public GameObject BuyWithCoinsCrystals;
    public GameObject Equipped;
    public GameObject Locked;
    public UILabel InputUnlockLevel;
    public GameObject Unlocked;
    public GameObject Owned;
    public GameObject SpriteCoin ;
    public UILabel LabelCoin;
    public UILabel LabelHealth;
    public GameObject Item;
    public UpgradeModel upgradeModel;
    public bool previewingArmor = false;
    public int originallyEquipped = 0;
    public UILabel ItemName;
    public InventoryController inventoryController;

    private GameObject ToggleObject;
    private void Start()
    {
        // populateCell repeats this lookup, because it can run before Start.
        inventoryController = GameObject.Find("InventoryController").GetComponent<InventoryController>();
        GameObject parent = transform.parent.gameObject;
        // Climbs the parents until one has a camera, so the cell must sit below such an object.
        // That ancestor's UIDraggableCamera becomes the drag target, so dragging the cell scrolls
        // the list.
        while (parent.camera == null)
        {
            parent = parent.transform.parent.gameObject;
        }
        this.gameObject.GetComponent<UIDragCamera>().draggableCamera = parent.GetComponent<UIDraggableCamera>();
    }

    private void Update()
    {
    }

    public  void populateCell(UpgradeModel model,int index)
    {
		if (!inventoryController) {
			inventoryController = GameObject.Find ("InventoryController").GetComponent<InventoryController> ();
		}
        upgradeModel = model;
        string spriteName = upgradeModel.upgradeId.ToString();
        UISprite sprite = Item.GetComponent<UISprite>();        
        sprite.spriteName = spriteName;
		ItemName.text = upgradeModel.upgradeName;
        // The featured item's index is always taken. The equipped armor's index is used only while
        // indexToTraverse is still 0, so it cannot replace a featured index set earlier. Index 0
        // cannot be told apart from unset, though.
        if(model.upgradeId == GameDirector.instance.UpgradeModelToShowInInventory.upgradeId)
        {
            inventoryController.ArmorOffset.GetComponent<ListViewControllerInventory>().indexToTraverse = index;
            Debug.Log("Index to Traverse is " + index);
        }
        else if (inventoryController.ArmorOffset.GetComponent<ListViewControllerInventory>().indexToTraverse == 0 && model.upgradeId
            ==  int.Parse(GameDirector.instance.userModel.GetEquippedArmorUpgradeID().GetValue(model.heroId).ToString()))
        {
            inventoryController.ArmorOffset.GetComponent<ListViewControllerInventory>().indexToTraverse = index;            
        }
        // An equipped item is checked before ownership, so it shows as equipped even though it was
        // also purchased.
        if (GameDirector.instance.userModel.GetLevelsUnlocked() >= model.unlockLevel)
        {
            if (int.Parse(GameDirector.instance.userModel.GetEquippedArmorUpgradeID().GetValue(model.heroId).ToString()) ==  model.upgradeId)
                SetAsEquipped(model);
            else if (IsUpgradePurchased(model))
                SetAsOwned(model);
            else
                SetAsUnlocked(model);
        }
        else
        {
            SetAsLocked(model);
        }        
    }

    private void SetAsEquipped(UpgradeModel model)
    {
        Equipped.SetActive(true);
        Locked.SetActive(false);
        Owned.SetActive(false);
        Unlocked.SetActive(false);
        LabelCoin.text = String.Empty;
        SpriteCoin.SetActive(false);
        LabelHealth.text = "+" + model.upgradeValue.ToString();        
    }

    private void SetAsLocked(UpgradeModel model)
    {
        Equipped.SetActive(false);
        Locked.SetActive(true);
        Owned.SetActive(false);
        Unlocked.SetActive(false);
        SpriteCoin.SetActive(false);
        LabelHealth.text = "+" + model.upgradeValue.ToString();
        LabelCoin.text = model.upgradeCost.ToString();
        InputUnlockLevel.text = model.unlockLevel.ToString();
    }

    private void SetAsUnlocked(UpgradeModel model)
    {
        // Premium items use the BuyWithCoinsCrystals object and hide Unlocked. Other items do the
        // reverse, so only one buy state is active at a time.
        if (model.IsPremium)
        {
            BuyWithCoinsCrystals.SetActive(true);            
            if (model.upgradeId == GameDirector.instance.UpgradeModelToShowInInventory.upgradeId)
            {
                ToggleObject = BuyWithCoinsCrystals.transform.FindChild("Sprite-Container").gameObject;
                BuyWithCoinsCrystals.transform.FindChild("Sprite-Bonus").gameObject.SetActive(true);

                // The bonus compares this item with the hero's currently equipped armor. For
                // example, upgradeValue 150 against an equipped value of 120 gives 30*100/120 =
                // 25, shown as "+25%  Health".
                float equippedValue = GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId(GameDirector.instance.userModel.GetEquippedArmorUpgradeID()[model.heroId]);
                GameObject bonusGameObject = BuyWithCoinsCrystals.transform.FindChild("Label-Bonus").gameObject;
                bonusGameObject.SetActive(true);
                UILabel bonusLabel = bonusGameObject.GetComponent<UILabel>();
                bonusLabel.text = "+" + Mathf.RoundToInt((model.upgradeValue - equippedValue) * 100 / equippedValue) + "%  Health";
                // KeepToggling runs until ToggleObject is set to null, which StopToggling does
                // after a purchase.
                StartCoroutine("KeepToggling");
            }
            Unlocked.SetActive(false);
        }
        else
        {

            Unlocked.SetActive(true);
            if (model.upgradeId == GameDirector.instance.UpgradeModelToShowInInventory.upgradeId)
            {                
                ToggleObject = Unlocked.transform.FindChild("Sprite-ContainerUnlocked").gameObject;
                Unlocked.transform.FindChild("Sprite-Bonus").gameObject.SetActive(true);

                float equippedValue = GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId(GameDirector.instance.userModel.GetEquippedArmorUpgradeID()[model.heroId]);
                GameObject bonusGameObject = Unlocked.transform.FindChild("Label-Bonus").gameObject;
                bonusGameObject.SetActive(true);
                UILabel bonusLabel = bonusGameObject.GetComponent<UILabel>();
                bonusLabel.text = "+" + Mathf.RoundToInt((model.upgradeValue - equippedValue) * 100 / equippedValue) + "%  Health";
                StartCoroutine("KeepToggling");
            }

            BuyWithCoinsCrystals.SetActive(false);
        }
        Equipped.SetActive(false);
        Locked.SetActive(false);
        Owned.SetActive(false);
        SpriteCoin.SetActive(true);
        LabelCoin.text = model.upgradeCost.ToString();
        LabelHealth.text = "+" + model.upgradeValue.ToString();
    }

    /// <summary>
    /// Needs ToggleObject to be set, so it is called only for the featured item. It leaves the
    /// container sprite empty, and clearing ToggleObject ends KeepToggling's loop after its current
    /// 0.5 s wait.
    /// </summary>
    private void StopToggling()
    {
        UISprite spriteUI = ToggleObject.GetComponent<UISprite>();
        spriteUI.spriteName = "container_empty";
        ToggleObject = null;        
    }

    IEnumerator KeepToggling()
    {
        Debug.Log("Going to toggle");
        // Swaps between the empty and extra container sprites every 0.5 s.
        while (ToggleObject != null)
        {
            UISprite spriteUI = ToggleObject.GetComponent<UISprite>();
            if (spriteUI.spriteName == "container_empty")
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

    private void SetAsOwned(UpgradeModel model)
    {
        Owned.SetActive(true);
        Locked.SetActive(false);
        Equipped.SetActive(false);
        Unlocked.SetActive(false);
        LabelCoin.text = String.Empty;
        SpriteCoin.SetActive(false);
        LabelHealth.text = "+" + model.upgradeValue.ToString();
    }

    private bool IsUpgradePurchased(UpgradeModel model)
    {
        // Rows are hero IDs and columns are purchase slots. Only the row for model.heroId is
        // scanned.
        int[,] purchased = GameDirector.instance.userModel.GetPurchasedArmorUpgradeID();
        for (int i = 0; i < purchased.GetLength(1); i++)
        {
            if (purchased[model.heroId, i] == model.upgradeId)
                return true;
        }
        return false;
    }

    /// <summary>
    /// A locked cell only plays the click sound. Equipped and owned cells equip again, and the two
    /// buy states start a preview. The checks run in a fixed order, but SetAs* leaves only one of
    /// these objects active.
    /// </summary>
    public void OnClick()
    {
        Debug.Log("Just Equip");
        if (Locked.activeSelf)
        {
            SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
        }
        else if (Equipped.activeSelf)
        {
            SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
            StartCoroutine(ShowPressedState(Equipped.transform.FindChild("Sprite-ContainerEquipped").gameObject));
            this.Equip();
        }
        else if (Unlocked.activeSelf)
        {
            SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
            StartCoroutine(ShowPressedState(Unlocked.transform.FindChild("Sprite-ContainerUnlocked").gameObject));
            this.PreviewEquip();
        }
        else if (BuyWithCoinsCrystals.activeSelf)
        {
            SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);            
            StartCoroutine(ShowPressedState(BuyWithCoinsCrystals.transform.FindChild("Sprite-Container").gameObject));
            this.PreviewEquip();
        }
        else if (Owned.activeSelf)
        {
            SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
            StartCoroutine(ShowPressedState(Owned.transform.FindChild("Sprite-ContainerOwned").gameObject));
            this.Equip();
        }
    }

    /// <summary>
    /// Buying opens a confirm popup. The popup calls back by method name on this gameObject, and
    /// both NO and close lead to ClosePopup. An equipped cell does nothing here.
    /// </summary>
    public void Purchase()
    {
        Debug.Log("Purchasing");
         if (Locked.activeSelf)
        {
            SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
        }
        else if (Equipped.activeSelf)
        {
        }
        else if (Unlocked.activeSelf)
        {
            SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
            // A purchase is allowed when the balance equals the cost. For example, 500 coins for a
            // 500-coin item leaves 0, which passes the check.
            if (GameDirector.instance.userModel.GetCoins() - upgradeModel.upgradeCost >= 0)
            {
                GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject, "PurchaseWithCoins", "ClosePopup", "ClosePopup"), "Do you want to purchase this armor for " + upgradeModel.upgradeCost + " coins ?", "BUY ARMOR", "YES", "NO", 2, true);
            }
            else
            {
                GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject, "GotoShop", "ClosePopup", "ClosePopup"), "You do not have enough coins. Do you want to buy some coins?", "NOT ENOUGH COINS", "YES", "NO", 2, true);
            }            
        }
        else if (BuyWithCoinsCrystals.activeSelf)
        {
            SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);                        
            if (GameDirector.instance.userModel.GetCrystals() - upgradeModel.upgradeCost >= 0)
            {
                GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject, "PurchaseWithCrystals", "ClosePopup", "ClosePopup"), "Do you want to purchase this armor for " + upgradeModel.upgradeCost + " crystals ?", "BUY ARMOR", "YES", "NO", 2, true);
            }
            else
            {
                GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject, "GotoShop", "ClosePopup", "ClosePopup"), "You do not have enough crystals. Do you want to buy some crystals?", "NOT ENOUGH CRYSTALS", "YES", "NO", 2, true);
            }
        }
        else if (Owned.activeSelf)
        {
            SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
            this.Equip();
        }
        Debug.Log("clicked armor cell");
    }

    void ClosePopup()
    {
        GenericPopupController.instance.PopupComplete();
    }

    void GotoShop()
    {
        GenericPopupController.instance.PopupComplete();
        GameObject shopStore = (GameObject)Instantiate(MapScenePrefabs.instance.ShopPopup);
    }

    void PurchaseWithCrystals()
    {
        // The balance is checked again when the popup confirms. On a shortfall, the current popup
        // is completed before the shop prompt replaces it.
        if (GameDirector.instance.userModel.GetCrystals() - upgradeModel.upgradeCost < 0)
        {
            GenericPopupController.instance.PopupComplete();
            GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject, "GotoShop", "ClosePopup", "ClosePopup"), "You do not have enough crystals. Do you want to buy some crystals?", "NOT ENOUGH CRYSTALS", "YES", "NO", 2, true);
        }
        else
        {            
            GameDirector.instance.userModel.AddPurchasedArmorUpgradeID(upgradeModel.upgradeId,upgradeModel.heroId);
            // Clamping to between 0 and the current balance keeps the stored crystals from going
            // below zero.
            GameDirector.instance.userModel.SetCrystals(Mathf.Clamp(GameDirector.instance.userModel.GetCrystals() - upgradeModel.upgradeCost, 0, GameDirector.instance.userModel.GetCrystals()));           
            Equip();
            // Only the crystal path marks the inventory tutorial done and clears loadInventory.
            if (GameDirector.instance.loadInventory)
            {
                GameDirector.instance.userModel.SetTutorialCompleted(TutorialsEnum.Inventory);
                GameDirector.instance.loadInventory = false;                
            }
            if (upgradeModel.upgradeId == GameDirector.instance.UpgradeModelToShowInInventory.upgradeId)
            {
                StopToggling();
            }
            GenericPopupController.instance.PopupComplete();
        }
    }

    void PurchaseWithCoins()
    {
        if (GameDirector.instance.userModel.GetCoins() - upgradeModel.upgradeCost < 0)
        {
            GenericPopupController.instance.PopupComplete();
            GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject, "GotoShop", "ClosePopup", "ClosePopup"), "You do not have enough coins. Do you want to buy some coins?", "NOT ENOUGH COINS", "YES", "NO", 2, true);
        }
        else
        {
            GameDirector.instance.userModel.AddPurchasedArmorUpgradeID(upgradeModel.upgradeId, upgradeModel.heroId);
            GameDirector.instance.userModel.SetCoins(Mathf.Clamp(GameDirector.instance.userModel.GetCoins() - upgradeModel.upgradeCost, 0, GameDirector.instance.userModel.GetCoins()));            
            Equip();
            if (upgradeModel.upgradeId == GameDirector.instance.UpgradeModelToShowInInventory.upgradeId)
            {
                StopToggling();
            }
            GenericPopupController.instance.PopupComplete();
        }
    }

    void PreviewEquip()
    {
        InventoryController inventoryController = GameObject.Find("InventoryController").GetComponent<InventoryController>();
        // Reaches the armor cells by a fixed path: the sibling "Armor", then three first-child
        // steps. Every child there is read as a CellArmor.
        GameObject scrollingView = inventoryController.gameObject.transform.parent.FindChild("Armor").transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
        int childCount = scrollingView.transform.childCount;
        bool previewOn = this.previewingArmor;
        for(int i=0;i<childCount;i++)
        {
            CellArmor component = scrollingView.transform.GetChild(i).GetComponent<CellArmor>();
            // Clears the preview flag on other cells so only one cell previews at a time. Their saved
            // ID is the real one, so this cell takes it over.
            if (!this.Equals(component))
            {
                if (component.previewingArmor == true)
                {
                    component.previewingArmor = false;
                    this.originallyEquipped = component.originallyEquipped;
                    previewOn = true;
                }
            }
            
        }
        // Set after the loop, so this cell is the only one left with the preview flag.
        this.previewingArmor = true;
        // Must be read before SetEquippedArmorUpgradeID overwrites it. During a preview the equipped
        // ID is the previewed one, so the saved ID stays.
        if (!previewOn)
        {
            this.originallyEquipped = GameDirector.instance.userModel.GetEquippedArmorUpgradeID()[inventoryController.selectedWarriorId];
        }
        // Writing the previewed ID as the equipped armor and reloading the hero shows the hero
        // wearing the previewed armor.
        GameDirector.instance.userModel.SetEquippedArmorUpgradeID(upgradeModel.upgradeId, inventoryController.selectedWarriorId);        
        inventoryController.DestroyAndLoadHeroAgain();
    }

    void PurchaseItem()
    {
        // Acts only while this cell is previewing. Premium items are paid with crystals and the
        // rest with coins.
        if (this.previewingArmor)
        {
            if (upgradeModel.IsPremium)
            {
                this.PurchaseWithCrystals();
            }
            else
            {
                this.PurchaseWithCoins();                
            }
        }
    }

    void OpenWeaponTab()
    {
        // OpenWeaponTab, CloseInventory and the left and right click handlers all write
        // originallyEquipped back before they leave, so a preview never stays equipped.
        GameDirector.instance.userModel.SetEquippedArmorUpgradeID(this.originallyEquipped, inventoryController.selectedWarriorId);
        this.previewingArmor = false;
        inventoryController.DestroyAndLoadHeroAgain();
        inventoryController.onWeaponClick();
        GenericPopupController.instance.PopupComplete();
    }

    void CloseInventory()
    {
        GameDirector.instance.userModel.SetEquippedArmorUpgradeID(this.originallyEquipped, inventoryController.selectedWarriorId);
        inventoryController.DestroyAndLoadHeroAgain();
        this.previewingArmor = false;
        inventoryController.onClose();
        GenericPopupController.instance.PopupComplete();
    }

    void rightClickInventory()
    {
        Debug.Log("Oringally quiepppied " + originallyEquipped);
        GameDirector.instance.userModel.SetEquippedArmorUpgradeID(this.originallyEquipped, inventoryController.selectedWarriorId);
        inventoryController.DestroyAndLoadHeroAgain();
        this.previewingArmor = false;
        // PressRightClick runs 0.1 s later, after the hero has been reloaded with the restored
        // armor.
        Invoke("PressRightClick", 0.1f);
        GenericPopupController.instance.PopupComplete();
    }

    void PressRightClick()
    {
        inventoryController.HeroAnimationGameObject.GetComponent<InventoryHeroAnimationController>().onRightClick();
    }

    void PressLeftClick()
    {
        inventoryController.HeroAnimationGameObject.GetComponent<InventoryHeroAnimationController>().onLeftClick();
    }



    void leftClickInventory()
    {
        GameDirector.instance.userModel.SetEquippedArmorUpgradeID(this.originallyEquipped, inventoryController.selectedWarriorId);
        inventoryController.DestroyAndLoadHeroAgain();
        this.previewingArmor = false;
        // Same as rightClickInventory, but it turns the hero the other way.
        Invoke("PressLeftClick", 0.1f);
        GenericPopupController.instance.PopupComplete();

    }

    /// <summary>
    /// Clears the preview flag, so later navigation callbacks won't restore an old ID over this
    /// choice. ReloadArmorList lets the other cells show their new states.
    /// </summary>
    void Equip()
    {
        this.previewingArmor = false;
        GameDirector.instance.userModel.SetEquippedArmorUpgradeID(upgradeModel.upgradeId, inventoryController.selectedWarriorId);
        inventoryController.ReloadArmorList();
        inventoryController.DestroyAndLoadHeroAgain();
    }

    IEnumerator ShowPressedState(GameObject PressedObject)
    {
        UISprite sprite = PressedObject.GetComponent<UISprite>();
        // Dims the pressed sprite to 150/255 grey for 0.1 s, then puts it back to white.
        sprite.color = new Color(150 / 255f, 150 / 255f, 150 / 255f);
        yield return new WaitForSeconds(0.1f);
        sprite.color = new Color(1, 1, 1);
        yield return null;
    }
}
