using System;
using UnityEngine;

/// <summary>
/// Unity's part for the Map scene's inventory and shop: the InventoryScreen and ShopPopup prefabs MapScenePrefabs
/// holds, with their list cells, and the HUD buttons that open them. MapScene.Build calls these.
/// </summary>
public static class ShopScreens
{
	public static void HudButtons(GameObject ui, GameObject main)
	{
		MapScene.Button(ui, "InventoryHUDButton", main, "InventoryButtonPressed");
		MapScene.Button(ui, "ShopHUDButton", main, "OnShopButtonClick");
		MapScene.Button(ui, "CoinsHUDButton", main, "OnShopButtonCoinsClick");
	}

	/// <summary>
	/// The inventory (tagged Popup, so an open shop hides it): beside "InventoryController" the "Weapon" and "Armor"
	/// tabs, each holding its list as Camera/Panel/Offset (the path the controller and cells walk), the tab buttons,
	/// and the three-hero carousel with its slots tagged hero0..hero2 under the swipe area.
	/// </summary>
	public static GameObject InventoryScreen()
	{
		GameObject screen = BootScene.Prefab("InventoryScreen");
		screen.tag = "Popup";
		GameObject panel = BootScene.Child(screen, "Inventory");
		GameObject controllerObject = BootScene.Child(panel, "InventoryController");
		InventoryController inventory = controllerObject.AddComponent<InventoryController>();
		inventory.ParentObject = screen;
		inventory.InventoryWeapon = BootScene.Child(panel, "Weapon");
		inventory.WeaponCamera = List<ListViewControllerInventory>(inventory.InventoryWeapon, "Weapon", Cell<CellWeapon>("CellWeapon", "Sprite-ContainerEmpty"));
		inventory.InventoryArmor = BootScene.Child(panel, "Armor");
		inventory.ArmorCamera = List<ListViewControllerInventory>(inventory.InventoryArmor, "Armor", Cell<CellArmor>("CellArmor", "Sprite-Container"));
		inventory.WeaponOffset = inventory.WeaponCamera.transform.GetChild(0).GetChild(0).gameObject;
		inventory.ArmorOffset = inventory.ArmorCamera.transform.GetChild(0).GetChild(0).gameObject;
		inventory.dragCameraWeapon = inventory.WeaponCamera.GetComponent<UIDraggableCamera>();
		inventory.dragCameraArmor = inventory.ArmorCamera.GetComponent<UIDraggableCamera>();
		inventory.WeaponButton = MapScene.Button(panel, "WeaponTab", controllerObject, "onWeaponClick");
		inventory.WeaponButton.AddComponent<UIButton>();
		inventory.ArmorButton = MapScene.Button(panel, "ArmorTab", controllerObject, "onArmorClick");
		inventory.ArmorButton.AddComponent<UIButton>();
		MapScene.Button(panel, "CloseInventory", controllerObject, "onClose");
		MapScene.Button(panel, "AddCoins", controllerObject, "AddCoins");
		MapScene.Button(panel, "AddCrystals", controllerObject, "AddCrystals");
		inventory.AnimationObj = BootScene.Child(panel, "AnimationObj");
		inventory.AnimationObj.AddComponent<Animation>();

		InventoryHeroAnimationController heroes = BootScene.Child(panel, "HeroAnimation").AddComponent<InventoryHeroAnimationController>();
		heroes.InventoryController = controllerObject;
		heroes.dragCameraWeapon = inventory.dragCameraWeapon;
		heroes.dragCameraArmor = inventory.dragCameraArmor;
		GameObject[] slots = new GameObject[3];
		for(int i = 0; i < 3; i++)
		{
			slots[i] = BootScene.Child(heroes.gameObject, "hero" + i);
			slots[i].tag = "hero" + i;
			slots[i].transform.localPosition = new Vector3(3.5f * (i - 1), 0f, 0f);
		}
		heroes.LeftWarrior = slots[0];
		heroes.CenterWarrior = slots[1];
		heroes.RightWarrior = slots[2];
		inventory.HeroAnimationGameObject = heroes.gameObject;
		InventoryFingureGesture gestures = panel.AddComponent<InventoryFingureGesture>();
		gestures.WarriorAnimation = heroes.gameObject;
		gestures.swipeObject = MapScene.Collider(panel, "SwipeArea", 2f);
		MapScene.Wire(inventory, panel);
		return screen;
	}

	/// <summary>
	/// The shop: its "ShopController", the crystal and coin lists (Camera/Panel/Offset), the tab buttons and Close.
	/// </summary>
	public static GameObject ShopPopup()
	{
		GameObject popup = BootScene.Prefab("ShopPopup");
		GameObject controllerObject = BootScene.Child(popup, "ShopController");
		ShopController shop = controllerObject.AddComponent<ShopController>();
		shop.ParentObject = popup;
		GameObject crystalCell = BootScene.Prefab("CellCrystal", typeof(UIDragCamera));
		MapScene.Wire(crystalCell.AddComponent<CellCrystal>(), crystalCell);
		GameObject coinCell = BootScene.Prefab("CellCoins", typeof(UIDragCamera));
		MapScene.Wire(coinCell.AddComponent<CellCoins>(), coinCell);
		shop.CrystalCamera = List<ShopListViewController>(popup, "Crystal", crystalCell);
		shop.CoinCamera = List<ShopListViewController>(popup, "Coin", coinCell);
		shop.CrystalOffset = shop.CrystalCamera.transform.GetChild(0).GetChild(0).gameObject;
		shop.CoinOffset = shop.CoinCamera.transform.GetChild(0).GetChild(0).gameObject;
		shop.dragCameraCrystal = shop.CrystalCamera.GetComponent<UIDraggableCamera>();
		shop.dragCameraCoin = shop.CoinCamera.GetComponent<UIDraggableCamera>();
		shop.CrystalsButton = MapScene.Button(popup, "CrystalsTab", controllerObject, "onCrystalsClick");
		shop.CrystalsButton.AddComponent<UIButton>();
		shop.CoinsButton = MapScene.Button(popup, "CoinsTab", controllerObject, "onCoinsClick");
		shop.CoinsButton.AddComponent<UIButton>();
		MapScene.Button(popup, "CloseShop", controllerObject, "onClose");
		shop.AnimationObj = BootScene.Child(popup, "AnimationObj");
		shop.AnimationObj.AddComponent<Animation>();
		MapScene.Wire(shop, popup);
		return popup;
	}

	/// <summary>
	/// A scrolling list: its draggable camera (returned), a panel, and the offset that holds the cells (T's _cellPrefab).
	/// </summary>
	static GameObject List<T>(GameObject parent, string name, GameObject cell) where T : Component
	{
		GameObject camera = BootScene.Child(parent, name + "Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<UIDraggableCamera>();
		GameObject offset = BootScene.Child(BootScene.Child(camera, name + "Panel"), name + "Offset");
		offset.AddComponent<UITable>();
		typeof(T).GetField("_cellPrefab").SetValue(offset.AddComponent<T>(), cell);
		return camera;
	}

	/// <summary>
	/// An upgrade cell: its state panels (the premium one hidden), each with the container sprite the cell presses,
	/// the offer panels with their hidden bonus badge, the item sprite, and a "BuyButton" that calls Purchase.
	/// </summary>
	static GameObject Cell<T>(string name, string premiumContainer) where T : Component
	{
		GameObject cell = BootScene.Prefab(name, typeof(UIDragCamera));
		T script = MapScene.Wire(cell.AddComponent<T>(), cell);
		Func<string, GameObject> part = field => (GameObject)typeof(T).GetField(field).GetValue(script);
		part("Item").AddComponent<UISprite>();
		BootScene.Child(part("Equipped"), "Sprite-ContainerEquipped").AddComponent<UISprite>();
		BootScene.Child(part("Owned"), "Sprite-ContainerOwned").AddComponent<UISprite>();
		Offer(part("Unlocked"), "Sprite-ContainerUnlocked");
		Offer(part("BuyWithCoinsCrystals"), premiumContainer);
		part("BuyWithCoinsCrystals").SetActive(false);
		MapScene.Button(cell, "BuyButton", cell, "Purchase");
		return cell;
	}

	static void Offer(GameObject panel, string container)
	{
		BootScene.Child(panel, container).AddComponent<UISprite>().spriteName = "container_empty";
		BootScene.Child(panel, "Sprite-Bonus").SetActive(false);
		GameObject bonus = BootScene.Child(panel, "Label-Bonus");
		bonus.AddComponent<UILabel>();
		bonus.SetActive(false);
	}
}
