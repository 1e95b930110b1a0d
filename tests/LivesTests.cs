/*
 * Drives the lives system end to end through the hosted game. OpenMap launches, sets one level
 * unlocked now and one before the fight, lets the test reshape the user model, and plays to the
 * Map. Lives then change through UpdateLivesRemaining or by moving the last life update time back.
 * The tests run frames so the HUD, the lives screen and the scheduled local notifications catch up
 * before they are asserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LivesTests
{
	/// <summary>
	/// The before action runs after both level counts are set and before MapScene.Play, so the Map
	/// is built from the user model the test has shaped.
	/// </summary>
	public static MapController OpenMap(Action<UserModel> before)
	{
		BootScene boot = Host.Launch();
		boot.director.userModel.SetLevelsUnlocked(1);
		boot.director.userModel.SetLevelsUnlockedBeforeFight(1);
		before(boot.director.userModel);
		return MapScene.Play(boot);
	}

	static LocalNotification.Entry Notification(int id)
	{
		// SingleOrDefault returns null when no notification with that id is scheduled, which the
		// tests use to show a reminder was cancelled; two entries with one id would throw.
		return LocalNotification.Scheduled.SingleOrDefault(n => n.id == id);
	}

	static LivesController OpenLivesScreen()
	{
		LivesScreens.Press("AddLivesButton");
		// One frame after the press lets the lives screen be created before it is looked up by its
		// clone name.
		EngineHost.Frame();
		return GameObject.Find("AddLivesScreen(Clone)").GetComponentInChildren<LivesController>();
	}

	[Fact]
	public void LivesComeBackOneARegenTimeUpToTheCapWithTheTimerAndTheNotifications()
	{
		Host.Run(() => {
			GameConstants gc = null;
			MapHUDController hud = OpenMap(user => {
				gc = GameDirector.instance.gameConstants;
				// Losing five from the five a fresh player has leaves none, so the first life is
				// one regen time away and the cap five; both reminders add 15 seconds, checked
				// with a 2 second tolerance.
				user.UpdateLivesRemaining(-5, false);
				Assert.InRange(Notification(gc.ONE_LIFE_ID).delaySeconds, gc.LIFE_REGEN_TIME + 15 - 2, gc.LIFE_REGEN_TIME + 15);
				Assert.InRange(Notification(gc.LIVES_FULL_ID).delaySeconds, 5 * gc.LIFE_REGEN_TIME + 15 - 2, 5 * gc.LIFE_REGEN_TIME + 15);
				// Backdating by two regen times plus 100 seconds returns two lives and leaves 100
				// seconds already spent on the third.
				user.SetLastLifeUpdateTime(DateTime.Now.AddSeconds(-2 * gc.LIFE_REGEN_TIME - 100));
			}).GetComponent<MapHUDController>();
			UserModel model = GameDirector.instance.userModel;
			EngineHost.RunFrames(31);
			Assert.Equal(2, model.GetLivesRemaining());
			Assert.Equal("2", hud.livesLabel.text);
			// The timer shows what is left of the third life's regen, between 28m: 10s and 28m:
			// 20s.
			Assert.Matches(@"^28m: (1\d|20)s$", hud.timerLabel.text);
			Assert.Null(Notification(gc.ONE_LIFE_ID));
			// Of the 5R+15 the cap was away, 2R+100 has passed, leaving 3R-100+15 with the same 2
			// second tolerance.
			Assert.InRange(Notification(gc.LIVES_FULL_ID).delaySeconds, 3 * gc.LIFE_REGEN_TIME - 100 + 15 - 2, 3 * gc.LIFE_REGEN_TIME - 100 + 15);

			LivesController lives = OpenLivesScreen();
			Assert.Equal(hud.timerLabel.text, lives.Time.text);
			// With two lives, one life costs 50 and the refill 150, that is 50 for each of the
			// three missing, as the purchases in the next test confirm.
			Assert.Equal(new[] { "50", "150" }, new[] { lives.BuyFor.text, lives.RefillFor.text });

			// Three more regen times back fill the three missing lives and stop at the cap, so
			// both timers show the full text and the full reminder is cancelled.
			model.SetLastLifeUpdateTime(model.GetLastLifeUpdateTime().AddSeconds(-3 * gc.LIFE_REGEN_TIME));
			EngineHost.RunFrames(31);
			Assert.Equal(5, model.GetLivesRemaining());
			Assert.Equal(new[] { "5", gc.LIFE_REGEN_FULL, gc.LIFE_REGEN_FULL }, new[] { hud.livesLabel.text, hud.timerLabel.text, lives.Time.text });
			Assert.Null(Notification(gc.LIVES_FULL_ID));
		});
	}

	[Fact]
	public void ALifeOrARefillIsBoughtForCrystalsAndRefusedWhenLivesAreFullOrCrystalsTooFew()
	{
		Host.Run(() => {
			// Three lives and no crystals, so the first purchase is refused.
			OpenMap(user => user.UpdateLivesRemaining(-2, false));
			UserModel model = GameDirector.instance.userModel;
			LivesController lives = OpenLivesScreen();
			LivesScreens.Press("BuyALifeButton");
			Assert.Equal("NOT ENOUGH CRYSTALS", LivesScreens.Popup()._popupTitle.text);
			LivesScreens.Popup().SendMessage("OnCancelButtonClick");
			Assert.Null(LivesScreens.Popup());

			// With 120 crystals a life costs 50, leaving 70, and with one life missing the refill
			// price drops to 50.
			model.AddCrystals(120);
			LivesScreens.Press("BuyALifeButton");
			Assert.Equal(new[] { 4, 70 }, new[] { model.GetLivesRemaining(), model.GetCrystals() });
			Assert.Equal(new[] { "LIFE ADDED", "50" }, new[] { LivesScreens.Popup()._popupTitle.text, lives.RefillFor.text });
			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			EngineHost.RunFrames(10);
			Assert.Null(GameObject.Find("AddLivesScreen(Clone)"));

			OpenLivesScreen();
			// The refill buys the last missing life for 50, taking crystals from 70 to 20.
			LivesScreens.Press("RefillButton");
			Assert.Equal(new[] { 5, 20 }, new[] { model.GetLivesRemaining(), model.GetCrystals() });
			Assert.Equal("LIVES REPLENISHED", LivesScreens.Popup()._popupTitle.text);
			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			EngineHost.RunFrames(10);

			OpenLivesScreen();
			// At five lives both buttons answer LIVES FULL, change neither lives nor crystals, and
			// the Map stays loaded.
			LivesScreens.Press("RefillButton");
			Assert.Equal("LIVES FULL", LivesScreens.Popup()._popupTitle.text);
			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			LivesScreens.Press("BuyALifeButton");
			Assert.Equal("LIVES FULL", LivesScreens.Popup()._popupTitle.text);
			Assert.Equal(new[] { 5, 20 }, new[] { model.GetLivesRemaining(), model.GetCrystals() });
			Assert.Equal("Map", EngineHost.LoadedLevelName);
		});
	}

	/// <summary>
	/// Loses the fight with no life left and presses Try Again: Game reloads with the lives screen and no fight.
	/// </summary>
	static void LoseAndTryAgain(GameScene fight)
	{
		CombatTests.KillHero(fight);
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("LosePopUp(Clone)") != null, 120));
		fight.attach.SendMessage("OnTryAgain");
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("AddLivesScreen(Clone)") != null, 600));
		Assert.Equal(0, GameDirector.instance.userModel.GetLivesRemaining());
		Assert.Equal(0, GameScene.Last.top.transform.childCount);
	}

	[Fact]
	public void TryAgainWithNoLifeLeftOpensTheLivesScreenWhereABoughtLifePlaysTheLevelAndCloseGoesToTheMap()
	{
		Host.Run(() => {
			// One life and exactly 50 crystals, enough to buy one life after the loss.
			GameScene scene = CombatTests.StartLevel(2, user => { user.UpdateLivesRemaining(-4, false); user.AddCrystals(50); });
			UserModel model = GameDirector.instance.userModel;
			List<string> scenes = new List<string>();
			// Replacing the builder after the start records only the loads that follow: the Try
			// Again reload, then the fight the bought life pays for.
			EngineHost.SceneBuilder = name => { scenes.Add(name); GameScene.Build(name); };
			LoseAndTryAgain(scene);
			scene = GameScene.Last;
			LivesScreens.Press("BuyALifeButton");
			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			// The new fight counts once its board is filled; the bought life is spent on it, so
			// lives and crystals both end at zero while top holds one child.
			Assert.True(EngineHost.RunUntil(() => GameScene.Last != scene && ColumnsManager.instance != null && ColumnsManager.instance.ColumnPopulationDone, 900));
			scene = GameScene.Last;
			Assert.Equal(new[] { 0, 0, 1 }, new[] { model.GetLivesRemaining(), model.GetCrystals(), scene.top.transform.childCount });
			Assert.Equal(new[] { "IntermediateScene", "Game", "IntermediateScene", "Game" }, scenes);

			// With no crystals left, the second loss reopens the lives screen, and closing it
			// leads to the Map.
			LoseAndTryAgain(scene);
			LivesScreens.Press("LivesCloseButton");
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map", 600));
		});
	}

	[Fact]
	public void InTheGameSceneTheLivesScreensYesToTooFewCrystalsOpensTheShopOverItWhichClosesBackToIt()
	{
		Host.Run(() => {
			GameScene scene = CombatTests.StartLevel(2, user => user.UpdateLivesRemaining(-4, false));
			LoseAndTryAgain(scene);
			LivesScreens.Press("BuyALifeButton");
			// Answering the refusal opens the shop over the lives screen, which stays in the
			// scene.
			ShopTests.Answer("NOT ENOUGH CRYSTALS");
			EngineHost.RunFrames(10);
			Assert.NotNull(GameObject.Find("AddLivesScreen(Clone)"));
			GameObject.Find("CrystalOffset").GetComponentInChildren<CellCrystal>().SendMessage("OnClick");
			ShopTests.Answer("BUY CRYSTALS");
			ShopTests.Answer("PURCHASE FAILED");

			// Closing the shop after a failed purchase returns to the lives screen, whose close
			// still leads to the Map.
			LivesScreens.Press("CloseShop");
			Assert.True(EngineHost.RunUntil(() => GameObject.Find("ShopPopup(Clone)") == null, 60));
			Assert.NotNull(GameObject.Find("AddLivesScreen(Clone)"));
			LivesScreens.Press("LivesCloseButton");
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map", 600));
		});
	}
}
