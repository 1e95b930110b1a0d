/*
 * Tests for the inventory, the shop and the in-app purchase flow. Helpers find cells by their
 * label text and read each cell's state by reflection over the fields named in States. They answer
 * generic popups by title and read the saved user file as JSON. The in-app tests point
 * INAPP_DEV_URL at a loopback InAppServer, whose per-path status queues script the verification
 * answers. StoreBilling is told with MakeNextPurchaseSucceed whether the next store purchase goes
 * through. Wait pumps frames until the server's answers, which arrive on other threads, have been
 * handled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// Field names of the child objects a cell shows for each state. Cells reports the first active
	/// one in this order, so Equipped wins over Owned if both are active.
	/// </summary>
	static readonly string[] States = { "Equipped", "Owned", "Unlocked", "BuyWithCoinsCrystals", "Locked" };

	static void Press(GameObject button)
	{
		button.SendMessage("OnPress", true);
	}

	/// <summary>
	/// The open popup: checks its title, presses one of its buttons and returns its message.
	/// </summary>
	internal static string Answer(string title, string button = "OnOkButtonClick")
	{
		GenericPopupViewController popup = GameObject.Find("GenericPopUp(Clone)").GetComponent<GenericPopupViewController>();
		Assert.Equal(title, popup._popupTitle.text);
		// The button is pressed by method name through SendMessage, and the message is read from
		// the same component after the press.
		popup.SendMessage(button);
		return popup._popupMessage.text;
	}

	/// <summary>
	/// The titles of the generic popups shown, in order.
	/// </summary>
	static IEnumerable<string> ShownTitles()
	{
		// Only active generic popups are counted, so hidden ones do not add titles.
		return EngineHost.SceneObjects.Where(g => g.name == "GenericPopUp(Clone)" && g.activeSelf)
			.Select(g => g.GetComponent<GenericPopupViewController>()._popupTitle.text);
	}

	/// <summary>
	/// The upgrade cells of a list, in order, as "name:state".
	/// </summary>
	static string[] Cells(string offset)
	{
		return GameObject.Find(offset).GetComponentsInChildren<UIDragCamera>().Select(cell => {
			// Every UIDragCamera is taken as a cell whose script is a CellWeapon or else a
			// CellArmor. Both types are read by reflection through the same field names; a cell
			// with neither throws on the first field read.
			Component script = cell.GetComponent<CellWeapon>() ?? (Component)cell.GetComponent<CellArmor>();
			Func<string, object> field = name => script.GetType().GetField(name).GetValue(script);
			// First throws if none of the state objects is active.
			return ((UILabel)field("ItemName")).text + ":" + States.First(state => ((GameObject)field(state)).activeSelf);
		}).ToArray();
	}

	static GameObject Cell(string offset, string itemName)
	{
		// Single throws if no label, or more than one, is named ItemName with that text; the cell
		// is the label's parent.
		return GameObject.Find(offset).GetComponentsInChildren<UILabel>().Single(label => label.name == "ItemName" && label.text == itemName).transform.parent.gameObject;
	}

	static void Buy(string offset, string itemName)
	{
		Press(Cell(offset, itemName).transform.FindChild("BuyButton").gameObject);
	}

	/// <summary>
	/// The user as saved in the local file.
	/// </summary>
	static JSONObject Saved()
	{
		// Values come back as strings, such as Coins "150". The equipped lists are indexed by hero
		// id, so list[1] is hero 1.
		return new JSONObject(File.ReadAllText(GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH + "/user"));
	}

	static InventoryController OpenInventory(Action<GameDirector> before = null)
	{
		// Opens the map through MapTests, with its hook run against the director. Forty frames let
		// the inventory finish opening before it is looked up.
		MapTests.OpenMap(1, 1, before);
		Press(GameObject.Find("InventoryHUDButton"));
		EngineHost.RunFrames(40);
		return GameObject.Find("InventoryController").GetComponent<InventoryController>();
	}

	[Fact]
	public void TheInventoryOpensOnTheKnightsSwordsEquipsAnOwnedOneAndClosingWhilePreviewingOffersToBuyIt()
	{
		Host.Run(() => {
			// Owning sword 102 for hero 1 before the inventory opens makes Steel Sword show as
			// Owned.
			InventoryController inventory = OpenInventory(director => director.userModel.AddPurchasedSwordUpgradeID(102, 1));
			UserModel user = GameDirector.instance.userModel;
			Assert.Equal(new[] { "Knight", "12", "136" }, new[] { inventory.WarriorName.text, inventory.WarriorDamage.text, inventory.WarriorHealth.text });
			Assert.Equal(3, inventory.HeroAnimationGameObject.GetComponentsInChildren<Hero>().Length);
			Assert.Equal(new[] { "Iron Sword:Equipped", "Steel Sword:Owned", "Royal Sword:BuyWithCoinsCrystals", "Knight Sword:Locked" }, Cells("WeaponOffset"));

			// Clicking an owned cell equips it at once: damage goes from 12 to 14 and the save
			// already holds 102.
			Cell("WeaponOffset", "Steel Sword").SendMessage("OnClick");
			EngineHost.Frame();
			Assert.Equal(new[] { "Iron Sword:Owned", "Steel Sword:Equipped", "Royal Sword:BuyWithCoinsCrystals", "Knight Sword:Locked" }, Cells("WeaponOffset"));
			Assert.Equal("14", inventory.WarriorDamage.text);
			Assert.Equal("102", Saved()["EquippedSwordUpgradeID"].list[1].str);

			Press(GameObject.Find("ArmorTab"));
			EngineHost.RunFrames(15);
			Assert.False(inventory.InventoryWeapon.activeSelf);
			Assert.Equal(new[] { "Iron Armor:Equipped", "Royal Armor:BuyWithCoinsCrystals", "Steel Armor:Locked" }, Cells("ArmorOffset"));
			// Royal Armor is not owned, so clicking it only previews it: the equipped id becomes
			// 155 and health goes from 136 to 156. Closing then offers to buy it for 20 crystals;
			// cancelling restores 151 in the model and the save.
			Cell("ArmorOffset", "Royal Armor").SendMessage("OnClick");
			EngineHost.Frame();
			Assert.Equal(155, user.GetEquippedArmorUpgradeID()[1]);
			Assert.Equal("156", inventory.WarriorHealth.text);

			Press(GameObject.Find("CloseInventory"));
			Assert.Equal("Do you want to purchase equipped armor for 20 Crystals", Answer("BUY EQUIPPED ARMOR", "OnCancelButtonClick"));
			EngineHost.RunFrames(15);
			Assert.Null(GameObject.Find("InventoryScreen(Clone)"));
			Assert.Equal(151, user.GetEquippedArmorUpgradeID()[1]);
			Assert.Equal("151", Saved()["EquippedArmorUpgradeID"].list[1].str);
		});
	}

	[Fact]
	public void PreviewingOneUpgradeAfterAnotherOrTheSameTwiceStillRestoresTheOneEquippedBefore()
	{
		Host.Run(() => {
			InventoryController inventory = OpenInventory();
			UserModel user = GameDirector.instance.userModel;
			Cell("WeaponOffset", "Steel Sword").SendMessage("OnClick");
			EngineHost.Frame();
			Cell("WeaponOffset", "Royal Sword").SendMessage("OnClick");
			EngineHost.Frame();
			// The second preview replaced the first, yet cancelling restores 101, the sword
			// equipped before either preview, not the previewed 102.
			Assert.Equal(105, user.GetEquippedSwordUpgradeID()[1]);
			Press(GameObject.Find("ArmorTab"));
			Assert.Equal("Do you want to purchase equipped weapon for 20 Crystals", Answer("BUY EQUIPPED WEAPON", "OnCancelButtonClick"));
			EngineHost.RunFrames(15);
			Assert.True(inventory.InventoryArmor.activeSelf);
			Assert.Equal(101, user.GetEquippedSwordUpgradeID()[1]);

			Cell("ArmorOffset", "Royal Armor").SendMessage("OnClick");
			EngineHost.Frame();
			// Clicking the same preview twice must not record it as the one to restore.
			Cell("ArmorOffset", "Royal Armor").SendMessage("OnClick");
			EngineHost.Frame();
			Press(GameObject.Find("CloseInventory"));
			Answer("BUY EQUIPPED ARMOR", "OnCancelButtonClick");
			EngineHost.RunFrames(15);
			Assert.Null(GameObject.Find("InventoryScreen(Clone)"));
			Assert.Equal(new[] { "101", "151" }, new[] { Saved()["EquippedSwordUpgradeID"].list[1].str, Saved()["EquippedArmorUpgradeID"].list[1].str });
		});
	}

	[Fact]
	public void WhileAListStillScrollsEitherWayNeitherTheTabNorTheHeroChanges()
	{
		Host.Run(() => {
			InventoryController inventory = OpenInventory(director => director.userModel.SetLevelsUnlocked(31));
			GameObject swipeArea = GameObject.Find("SwipeArea");
			int hero = inventory.selectedWarriorId;
			Assert.False(inventory.InventoryWeapon.activeSelf);
			// While the armor list still has momentum, the weapon tab press and the swipe are
			// ignored; the tab stays on armor and the hero stays the same.
			inventory.dragCameraArmor.currentMomentum = new Vector2(-0.5f, 0f);
			Press(GameObject.Find("WeaponTab"));
			FingerGestures.RaiseFingerSwipe(0, MapScene.ScreenPoint(swipeArea), FingerGestures.SwipeDirection.Left, 500);
			EngineHost.RunFrames(15);
			Assert.False(inventory.InventoryWeapon.activeSelf);
			Assert.Equal(hero, inventory.selectedWarriorId);

			// Sixty frames let the momentum die out, so later presses and swipes take effect.
			EngineHost.RunFrames(60);
			Press(GameObject.Find("WeaponTab"));
			EngineHost.RunFrames(15);
			Assert.True(inventory.InventoryWeapon.activeSelf);
			inventory.dragCameraWeapon.currentMomentum = new Vector2(-0.5f, 0f);
			Press(GameObject.Find("ArmorTab"));
			FingerGestures.RaiseFingerSwipe(0, MapScene.ScreenPoint(swipeArea), FingerGestures.SwipeDirection.Right, 500);
			EngineHost.RunFrames(15);
			Assert.True(inventory.InventoryWeapon.activeSelf);
			Assert.Equal(hero, inventory.selectedWarriorId);

			EngineHost.RunFrames(60);
			// With the weapon list at rest, a right swipe changes the selected hero.
			FingerGestures.RaiseFingerSwipe(0, MapScene.ScreenPoint(swipeArea), FingerGestures.SwipeDirection.Right, 500);
			EngineHost.RunFrames(15);
			Assert.NotEqual(hero, inventory.selectedWarriorId);
		});
	}

	[Fact]
	public void AnOwnedPremiumArmorWorthAsMuchAsAnyInTheListIsListedLast()
	{
		Host.Run(() => {
			OpenInventory(director => {
				// Adds a premium armor 156 for hero 1 to the meta upgrades and makes the player
				// own 155. The owned Royal Armor is then expected last, after the locked Steel
				// Armor.
				director.networkManager.metaManager.Upgrades.Add(new UpgradeModel { upgradeId = 156, heroId = 1, upgradeType = UpgradeType.ArmorUpgrade, upgradeName = "Dragon Armor", unlockLevel = 1, IsPremium = true, upgradeValue = 30, upgradeCost = 25 });
				director.userModel.AddPurchasedArmorUpgradeID(155, 1);
			});
			Press(GameObject.Find("ArmorTab"));
			EngineHost.RunFrames(15);
			Assert.Equal(new[] { "Iron Armor:Equipped", "Dragon Armor:BuyWithCoinsCrystals", "Steel Armor:Locked", "Royal Armor:Owned" }, Cells("ArmorOffset"));
		});
	}

	[Fact]
	public void AnUpgradeIsBoughtWithCoinsOrAPremiumOneWithCrystalsAndTooFewCrystalsOfferTheShop()
	{
		Host.Run(() => {
			InventoryController inventory = OpenInventory();
			UserModel user = GameDirector.instance.userModel;
			MapHUDController hud = GameObject.Find("Main").GetComponent<MapHUDController>();
			// The bonus label has two spaces before "Damage".
			Assert.Equal("+100%  Damage", Cell("WeaponOffset", "Steel Sword").transform.FindChild("Unlocked/Label-Bonus").GetComponent<UILabel>().text);
			Buy("WeaponOffset", "Steel Sword");
			Assert.Equal("Do you want to purchase this weapon for 100 coins ?", Answer("BUY WEAPON"));
			EngineHost.Frame();
			// Paying 100 of the starting coins leaves 150, shown alike in the model, the HUD and
			// the inventory.
			Assert.Equal(new[] { "150", "150", "150" }, new[] { user.GetCoins().ToString(), hud.coinsLabel.text, inventory.TotalCoins.text });
			Assert.Equal(new[] { "Iron Sword:Owned", "Steel Sword:Equipped", "Royal Sword:BuyWithCoinsCrystals", "Knight Sword:Locked" }, Cells("WeaponOffset"));
			Assert.Equal(new[] { "150", "102" }, new[] { Saved()["Coins"].str, Saved()["EquippedSwordUpgradeID"].list[1].str });

			Buy("WeaponOffset", "Royal Sword");
			// With no crystals, OK on this popup replaces the inventory with the shop; closing the
			// shop brings the inventory back.
			Answer("NOT ENOUGH CRYSTALS");
			EngineHost.RunFrames(2);
			Assert.NotNull(GameObject.Find("ShopPopup(Clone)"));
			Assert.Null(GameObject.Find("InventoryScreen(Clone)"));
			Press(GameObject.Find("CloseShop"));
			EngineHost.RunFrames(10);
			Assert.Null(GameObject.Find("ShopPopup(Clone)"));
			Assert.NotNull(GameObject.Find("InventoryScreen(Clone)"));

			// With 25 crystals, the Royal Sword's 20-crystal price leaves 5, and 105 is recorded
			// as purchased.
			user.SetCrystals(25);
			Buy("WeaponOffset", "Royal Sword");
			Answer("BUY WEAPON");
			EngineHost.Frame();
			Assert.Equal(new[] { "5", "5" }, new[] { user.GetCrystals().ToString(), inventory.TotalCrystals.text });
			Assert.Equal(new[] { "Iron Sword:Owned", "Steel Sword:Owned", "Royal Sword:Equipped", "Knight Sword:Locked" }, Cells("WeaponOffset"));
			Assert.Equal(105, user.GetPurchasedSwordUpgradeID()[1, 2]);
		});
	}

	[Fact]
	public void ACoinPackIsBoughtWithCrystalsAndWithTooFewTheShopTurnsToItsCrystals()
	{
		Host.Run(() => {
			MapHUDController hud = MapTests.OpenMap(1, 1).GetComponent<MapHUDController>();
			UserModel user = GameDirector.instance.userModel;
			Press(GameObject.Find("CoinsHUDButton"));
			EngineHost.RunFrames(10);
			CellCoins pack = GameObject.Find("CoinOffset").GetComponentInChildren<CellCoins>();
			// The pack gives 500 coins for 10 crystals. With 0 crystals, OK on the refusal
			// switches the shop to its crystal tab, whose first pack is 50.
			Assert.Equal(new[] { "500", "10" }, new[] { pack.CoinsAmount.text, pack.CostInCrystals.text });
			pack.SendMessage("OnClick");
			Answer("NOT ENOUGH CRYSTALS");
			EngineHost.RunFrames(15);
			ShopController shop = GameObject.Find("ShopController").GetComponent<ShopController>();
			Assert.Equal(new[] { true, false }, new[] { shop.ShopCrystal.activeSelf, shop.ShopCoin.activeSelf });
			Assert.Equal("50", GameObject.Find("CrystalOffset").GetComponentInChildren<CellCrystal>().CrystalAmount.text);

			user.SetCrystals(30);
			Press(GameObject.Find("CoinsTab"));
			EngineHost.RunFrames(15);
			GameObject.Find("CoinOffset").GetComponentInChildren<CellCoins>().SendMessage("OnClick");
			Assert.Equal("Do you want to purchase 500 coins for 10 crystals?", Answer("BUY COINS"));
			// With 30 crystals the buy leaves 30 - 10 = 20 crystals and 250 + 500 = 750 coins;
			// answering HURRAY closes the last popup.
			Answer("HURRAY!");
			Assert.Equal(new[] { "20", "750" }, new[] { hud.crystalsLabel.text, hud.coinsLabel.text });
			Assert.Equal(new[] { "20", "750" }, new[] { Saved()["Crystals"].str, Saved()["Coins"].str });
			Assert.Null(GameObject.Find("GenericPopUp(Clone)"));
		});
	}

	static void BuyCrystals()
	{
		GameObject.Find("CrystalOffset").GetComponentInChildren<CellCrystal>().SendMessage("OnClick");
		Assert.Equal("Do you want to purchase 50 crystals for $4.99?", Answer("BUY CRYSTALS"));
	}

	[Fact]
	public void ACrystalPackGoesToTheStoreWhichLeavesItUnpaidAndWithBillingOffOnlyTheNoticeShows()
	{
		Host.Run(() => {
			MapTests.OpenMap(1, 1);
			// The store products are registered by the time the map is open.
			Assert.Equal(new[] { "crystals_50", "coins_500" }, StoreBilling.ProductIds);
			Press(GameObject.Find("ShopHUDButton"));
			EngineHost.RunFrames(5);
			BuyCrystals();
			// With no success scripted, the store cancels the purchase: nothing is credited and no
			// local transaction is kept.
			Assert.Equal("Your purchase was not completed (cancelled).", Answer("PURCHASE FAILED"));
			Assert.Equal("crystals_50", StoreBilling.Attempts.Single().productId);
			Assert.Equal(0, GameDirector.instance.userModel.GetCrystals());
			Assert.Empty(Utility.GetLocalTransactions());

			// With in-app disabled, a crystal pack shows only the DARN notice and makes no new
			// store attempt.
			GameDirector.instance.isInAppEnabled = false;
			GameObject.Find("CrystalOffset").GetComponentInChildren<CellCrystal>().SendMessage("OnClick");
			Answer("DARN!");
			Assert.Single(StoreBilling.Attempts);
			Assert.Null(GameObject.Find("GenericPopUp(Clone)"));
		});
	}

	/// <summary>
	/// Runs frames, a little real time apart, until done (the in-app server answers on other threads); false after 10 s.
	/// </summary>
	public static bool Wait(Func<bool> done)
	{
		// Each pass checks done, gives up after 10000 ms, runs a frame and sleeps 2 ms so the
		// server threads can answer.
		Stopwatch clock = Stopwatch.StartNew();
		while(!done())
		{
			if(clock.ElapsedMilliseconds > 10000)
			{
				return false;
			}
			EngineHost.Frame();
			Thread.Sleep(2);
		}
		return true;
	}

	static MapHUDController OpenShopAgainst(InAppServer server)
	{
		// The hook points the purchase requests at the loopback server before the map opens.
		MapHUDController hud = MapTests.OpenMap(1, 1, director => director.gameConstants.INAPP_DEV_URL = server.Url).GetComponent<MapHUDController>();
		Press(GameObject.Find("ShopHUDButton"));
		EngineHost.RunFrames(5);
		return hud;
	}

	/// <summary>
	/// The server's requests as "path transactionId".
	/// </summary>
	static IEnumerable<string> Calls(InAppServer server)
	{
		// "/verifyInapp?...&transactionId=TEST-1" becomes "verifyInapp TEST-1": the path without
		// its leading slash up to '?', then the text after the last '='. A request without '?'
		// would throw.
		return server.Requests.Select(r => r.Substring(1, r.IndexOf('?') - 1) + " " + r.Substring(r.LastIndexOf('=') + 1));
	}

	[Fact]
	public void APaidCrystalPackIsVerifiedAndConsumedByTheServerAndCreditedOnce()
	{
		Host.Run(() => {
			using InAppServer server = new InAppServer();
			MapHUDController hud = OpenShopAgainst(server);
			// The store reports this receipt for the next purchase, with transaction id TEST-1.
			StoreBilling.MakeNextPurchaseSucceed("QmFzZTY0+/w==");
			BuyCrystals();
			Assert.True(Wait(() => GameDirector.instance.userModel.GetCrystals() > 0));
			Assert.Equal("50 Crystals have been added to your account.", Answer("HURRAY!"));
			string user = "userId=" + GameDirector.instance.networkManager.metaManager.deviceId;
			// As the server reads the query: the receipt arrives unchanged.
			Assert.Equal(new[] {
				"/verifyInapp?" + user + "&receiptData=QmFzZTY0+/w==&inAppType=Crystals&transactionId=TEST-1",
				"/claimInAppPurchaseReward?" + user + "&inAppType=Crystals&transactionId=TEST-1" }, server.Requests.Select(WebUtility.UrlDecode));
			Assert.Equal(new[] { "50", "50" }, new[] { hud.crystalsLabel.text, Saved()["Crystals"].str });
			Assert.Empty(Utility.GetLocalTransactions());

			// After more real time and frames the crystals are still 50 and only two requests were
			// made, so the pack is credited once.
			Thread.Sleep(100);
			EngineHost.RunFrames(30);
			Assert.Equal(50, GameDirector.instance.userModel.GetCrystals());
			Assert.Equal(2, server.Requests.Count);
		});
	}

	[Fact]
	public void AnUnverifiedPurchaseStaysSavedAndIsCreditedBeforeTheNextOneWhichTheServerRejects()
	{
		Host.Run(() => {
			using InAppServer server = new InAppServer();
			// The first verify gets 1 and the purchase stays pending and saved. Before the next
			// purchase the saved TEST-1 is verified again, gets 2000, and is claimed; the claim
			// gets 2000 because its queue is empty. TEST-2 then gets 0 and is rejected.
			server.Statuses["verifyInapp"] = new Queue<int>(new[] { 1, 2000, 0 });
			OpenShopAgainst(server);
			UserModel user = GameDirector.instance.userModel;
			StoreBilling.MakeNextPurchaseSucceed("receipt1");
			BuyCrystals();
			Assert.True(Wait(() => server.Requests.Count == 1 && GameObject.Find("GenericPopUp(Clone)") != null));
			Answer("PURCHASE PENDING");
			Assert.Equal(0, user.GetCrystals());
			Assert.Equal("TEST-1", ((KCTransactionModel)Utility.GetLocalTransactions().Cast<object>().Single()).GetTransactionId());

			StoreBilling.MakeNextPurchaseSucceed("receipt2");
			BuyCrystals();
			Assert.True(Wait(() => Utility.GetLocalTransactions().Count == 0));
			Assert.Equal(new[] { "verifyInapp TEST-1", "verifyInapp TEST-1", "claimInAppPurchaseReward TEST-1", "verifyInapp TEST-2" }, Calls(server));
			Assert.Equal(50, user.GetCrystals());
			Assert.Equal(new[] { "HURRAY!", "PURCHASE REJECTED" }, ShownTitles());
		});
	}

	[Fact]
	public void APurchaseTheServerCannotBeReachedForIsPendingAndCreditedBeforeTheNextOneOnceItIsBack()
	{
		Host.Run(() => {
			// Disposed at once, so its URL has no listener and verification cannot connect.
			InAppServer closed = new InAppServer();
			closed.Dispose();
			OpenShopAgainst(closed);
			UserModel user = GameDirector.instance.userModel;
			StoreBilling.MakeNextPurchaseSucceed("receipt1");
			BuyCrystals();
			Assert.True(Wait(() => GameObject.Find("GenericPopUp(Clone)") != null));
			Answer("PURCHASE PENDING");
			EngineHost.Frame();
			// The failed request's object is removed after the pending popup.
			Assert.Null(GameObject.Find("VerifyInAppRequest"));
			Assert.Equal(0, user.GetCrystals());
			Assert.Single(Utility.GetLocalTransactions());

			using InAppServer server = new InAppServer();
			// Points the requests at a live server mid-test; the next purchase first verifies and
			// claims the saved TEST-1, then TEST-2, for 100 crystals.
			GameDirector.instance.gameConstants.INAPP_DEV_URL = server.Url;
			StoreBilling.MakeNextPurchaseSucceed("receipt2");
			BuyCrystals();
			Assert.True(Wait(() => Utility.GetLocalTransactions().Count == 0));
			Assert.Equal(new[] { "verifyInapp TEST-1", "claimInAppPurchaseReward TEST-1", "verifyInapp TEST-2", "claimInAppPurchaseReward TEST-2" }, Calls(server));
			Assert.Equal(100, user.GetCrystals());
			Assert.Equal(new[] { "HURRAY!", "HURRAY!" }, ShownTitles());
		});
	}

	/// <summary>
	/// The in-app server on a free loopback port: answers each request with {"status":n}, n the next of the statuses
	/// queued for its path (2000 when none is left), and records the requests' paths and queries.
	/// </summary>
	sealed class InAppServer : LoopbackServer
	{
		public readonly Dictionary<string, Queue<int>> Statuses = new Dictionary<string, Queue<int>>();

		protected override byte[] Answer(Uri url)
		{
			Queue<int> queued;
			// The key is the path without slashes, e.g. "/verifyInapp" gives "verifyInapp"; a
			// missing or empty queue answers 2000.
			int status = Statuses.TryGetValue(url.AbsolutePath.Trim('/'), out queued) && queued.Count > 0 ? queued.Dequeue() : 2000;
			return Encoding.UTF8.GetBytes("{\"status\":" + status + "}");
		}
	}
}
