/*
 * Exercises the world map through the hosted game. OpenMap sets how many levels are unlocked now
 * and before the last fight, lets a test adjust the director, and plays to the Map, where a gap
 * between the two counts makes the avatar walk the difference. Tests feed simulated taps, drags
 * and swipes, run frames until a condition holds, and read results from named scene objects,
 * sprite texture names and the user model. Every scene load goes through EngineHost.SceneBuilder,
 * which some tests replace to record or choose how each scene is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
	/// <summary>
	/// Launches, gives the player the levels (and whatever else before does), and plays to the Map.
	/// </summary>
	public static MapController OpenMap(int levelsUnlocked, int beforeFight, Action<GameDirector> before = null)
	{
		BootScene boot = Host.Launch();
		boot.director.userModel.SetLevelsUnlocked(levelsUnlocked);
		boot.director.userModel.SetLevelsUnlockedBeforeFight(beforeFight);
		// before is optional and runs after both counts are set but before MapScene.Play, so
		// values like currentLevel or treasure box entries are in place when the Map is built.
		before?.Invoke(boot.director);
		return MapScene.Play(boot);
	}

	static string Texture(string name)
	{
		// The texture name stands for the object's visual state, for example LevelButtonGrey for a
		// locked level.
		return GameObject.Find(name).GetComponent<SpriteRenderer>().sprite.texture.name;
	}

	/// <summary>
	/// The page numbers the buffered map pages show, bottom to top.
	/// </summary>
	static string Pages()
	{
		// Only MapObject children with a 2D box collider count; ordering by world y lists them
		// bottom to top, so dragging two pages up turns 0,1,2 into 1,2,3.
		return string.Join(",", GameObject.Find("Map").GetComponentsInChildren<BoxCollider2D>().Select(c => c.gameObject)
			.Where(g => g.name.StartsWith("MapObject")).OrderBy(g => g.transform.position.y).Select(g => g.GetComponent<SpriteRenderer>().sprite.texture.name));
	}

	[Fact]
	public void BrowsingTheMapBuildsPagesAroundTheCurrentLevelDragsRecyclesAndThePointerReturns()
	{
		Host.Run(() => {
			MapController map = OpenMap(1, 1);
			MapHUDController hud = map.GetComponent<MapHUDController>();
			// With level 1 current the Map buffers pages 0 to 2: level 0 shows completed, level 1
			// open and level 3 locked.
			Assert.Equal("0,1,2", Pages());
			Assert.Equal("LevelButtonCompleted", Texture("LevelObject0Page1"));
			Assert.Equal("LevelButton", Texture("LevelObject1Page1"));
			Assert.Equal("LevelButtonGrey", Texture("LevelObject3Page2"));
			Assert.Equal("Green Forest", hud.themeNameLabel.text);
			Assert.Equal(new[] { "5", "250", "0" }, new[] { hud.livesLabel.text, hud.coinsLabel.text, hud.crystalsLabel.text });
			Assert.Equal(0, map.overallDrag);

			// Two drags of 600 pixels upward add up to an overallDrag of -1200; the extra frame
			// lets the page window move before it is checked.
			FingerGestures.SimulateDrag(new Vector2(320, 900), new Vector2(320, 300));
			FingerGestures.SimulateDrag(new Vector2(320, 900), new Vector2(320, 300));
			EngineHost.Frame();
			Assert.Equal(-1200, map.overallDrag, 3);
			Assert.Equal("1,2,3", Pages());
			// Moving the window builds page 3's level objects and removes page 0's, so only three
			// pages exist at once.
			Assert.NotNull(GameObject.Find("LevelObject4Page3"));
			Assert.Null(GameObject.Find("LevelObject0Page0"));
			Assert.Equal("Dark Woods", hud.themeNameLabel.text);
			// Once dragged away the pointer button shows; pressing it starts a coroutine that
			// scrolls back until overallDrag is 0, then hides the button with touch enabled.
			Assert.True(hud.pointerButton.gameObject.activeSelf);

			hud.pointerButton.SendMessage("OnPress", true);
			Assert.True(EngineHost.RunUntil(() => !map.IsPointerCoroutineRunning, 200));
			EngineHost.Frame();
			Assert.Equal(0, map.overallDrag, 3);
			Assert.False(hud.pointerButton.gameObject.activeSelf);
			Assert.True(map.IsMapTouchEnabled);
		});
	}

	[Fact]
	public void AfterAWonLevelTheAvatarWalksItsPathToTheNextLevel()
	{
		Host.Run(() => {
			// currentLevel 1 with two levels unlocked and one before the fight means one walk,
			// from level 1 to level 2.
			MapController map = OpenMap(2, 1, director => director.currentLevel = 1);
			GameObject avatar = GameObject.Find("Avatar");
			Assert.Equal(GameObject.Find("LevelObject1Page1").transform.position.x, avatar.transform.position.x, 3);

			// Touch is turned off once the walk starts, within 30 frames, and
			// LevelsUnlockedBeforeFight reaching 2 marks its end.
			Assert.True(EngineHost.RunUntil(() => !map.IsMapTouchEnabled, 30));
			Assert.True(EngineHost.RunUntil(() => GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() == 2, 600));
			Vector3 level2 = GameObject.Find("LevelObject2Page1").transform.position;
			// The avatar stops on level 2's button to two decimals and touch comes back.
			Assert.Equal(level2.x, avatar.transform.position.x, 2);
			Assert.Equal(level2.y, avatar.transform.position.y, 2);
			Assert.True(map.IsMapTouchEnabled);
		});
	}

	[Fact]
	public void APlayerTwoLevelsAheadWalksBothPathsAndThePathPointsGoWithTheWalks()
	{
		Host.Run(() => {
			OpenMap(3, 1);
			// Three unlocked against one before the fight gives two walks in a row; the first ends
			// when the count reaches 2.
			Assert.True(EngineHost.RunUntil(() => GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() == 2, 600));
			GameObject avatar = GameObject.Find("Avatar");
			Vector3 level3 = GameObject.Find("LevelObject3Page2").transform.position;
			EngineHost.RunFrames(10);
			// Ten frames into the second walk the avatar must still be over a unit from level 3,
			// so that walk is animated from level 2 rather than placed at its end.
			Assert.True(Vector2.Distance(avatar.transform.position, level3) > 1, "the second walk jumped to its end");
			Assert.True(EngineHost.RunUntil(() => GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() == 3, 600));
			Assert.Equal(level3.x, avatar.transform.position.x, 2);
			Assert.Equal(level3.y, avatar.transform.position.y, 2);
			EngineHost.Frame();
			// New Game Object is the name Unity gives an unnamed GameObject; none left one frame
			// after the walks means the objects the walks created are gone.
			Assert.Null(GameObject.Find("New Game Object"));
		});
	}

	[Fact]
	public void TappingALevelOpensHeroSelectionWithItsEnemiesAndStartFightLoadsGameThroughIntermediateScene()
	{
		Host.Run(() => {
			// Equal counts, so no walk runs and the tap reaches level 3 at once.
			OpenMap(3, 3);
			FingerGestures.SimulateTap(MapScene.ScreenPoint(GameObject.Find("LevelObject3Page2")));
			EngineHost.RunFrames(60);
			GameObject screen = GameObject.Find("HeroSelectionScreen(Clone)");
			Assert.NotNull(screen);
			// Level 3 has two waves: the first shown in its TwoEnemies cell, the second in its
			// ThreeEnemies cell.
			EnemyCell[] waves = screen.GetComponentsInChildren<EnemyCell>();
			Assert.Equal(2, waves.Length);
			TwoEnemies first = waves[0].TwoEnemies.GetComponent<TwoEnemies>();
			Assert.Equal(new[] { "Orc", "Shaman" }, new[] { first.Enemy1EnemyName.text, first.Enemy2EnemyName.text });
			ThreeEnemies second = waves[1].ThreeEnemies.GetComponent<ThreeEnemies>();
			Assert.Equal(new[] { "Goblin", "Orc", "Shaman" }, new[] { second.Enemy1EnemyName.text, second.Enemy2EnemyName.text, second.Enemy3EnemyName.text });
			KCLevelSelectionController level = screen.GetComponentInChildren<KCLevelSelectionController>();
			Assert.Equal("Knight", level.WarriorName.text);

			// A right swipe over the warrior moves the choice from Knight to Lina; the screen
			// holds three Hero components.
			FingerGestures.RaiseFingerSwipe(0, MapScene.ScreenPoint(GameObject.Find("AnimationWarriorCollider")), FingerGestures.SwipeDirection.Right, 500);
			EngineHost.RunFrames(20);
			Assert.Equal("Lina", level.WarriorName.text);
			Assert.Equal(3, screen.GetComponentsInChildren<Hero>().Length);

			// Lina is locked, so Fight only opens HERO LOCKED, and OK closes it without loading.
			GameObject.Find("FightButton").SendMessage("OnPress", true);
			GameObject popup = GameObject.Find("GenericPopUp(Clone)");
			Assert.Equal("HERO LOCKED", popup.GetComponent<GenericPopupViewController>()._popupTitle.text);
			popup.SendMessage("OnOkButtonClick");
			Assert.Null(GameObject.Find("GenericPopUp(Clone)"));

			FingerGestures.RaiseFingerSwipe(0, MapScene.ScreenPoint(GameObject.Find("AnimationWarriorCollider")), FingerGestures.SwipeDirection.Left, 500);
			EngineHost.RunFrames(20);
			Assert.Equal("Knight", level.WarriorName.text);
			Assert.Equal("14", level.WarriorDamage.text);
			List<string> scenes = new List<string>();
			// The recording builder sees every load: Fight goes through IntermediateScene before
			// Game, and the director keeps level 3, hero index 1 and single play.
			EngineHost.SceneBuilder = name => { scenes.Add(name); MapScene.Build(name); };
			GameObject.Find("FightButton").SendMessage("OnPress", true);
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Game", 100));
			Assert.Equal(new[] { "IntermediateScene", "Game" }, scenes);
			Assert.Equal(3, GameDirector.instance.currentLevel);
			Assert.Equal(1, GameDirector.instance.currentHero);
			Assert.Equal(PlayingMode.Single, GameDirector.instance.playingMode);
		});
	}

	[Fact]
	public void ALockedLevelDoesNothingAndWithNoLivesTheFightOffersTheAddLivesScreen()
	{
		Host.Run(() => {
			OpenMap(1, 1);
			// Level 2 is past the one unlocked, so the tap opens nothing and its button stays
			// grey.
			FingerGestures.SimulateTap(MapScene.ScreenPoint(GameObject.Find("LevelObject2Page1")));
			EngineHost.RunFrames(10);
			Assert.Null(GameObject.Find("HeroSelectionScreen(Clone)"));
			Assert.Equal("LevelButtonGrey", Texture("LevelObject2Page1"));

			// With all five lives gone, level 1 still opens the selection and shows its pressed
			// button; the missing lives are caught only at Fight.
			GameDirector.instance.userModel.UpdateLivesRemaining(-5, false);
			FingerGestures.SimulateTap(MapScene.ScreenPoint(GameObject.Find("LevelObject1Page1")));
			EngineHost.RunFrames(10);
			Assert.Equal("LevelButtonPressed", Texture("LevelObject1Page1"));
			GameObject.Find("FightButton").SendMessage("OnPress", true);
			GameObject popup = GameObject.Find("GenericPopUp(Clone)");
			Assert.Equal("NOT ENOUGH LIVES", popup.GetComponent<GenericPopupViewController>()._popupTitle.text);
			// OK on NOT ENOUGH LIVES opens the lives screen at panel depth 4 over the Map without
			// loading a level.
			popup.SendMessage("OnOkButtonClick");
			EngineHost.RunFrames(60);
			Assert.Null(GameObject.Find("GenericPopUp(Clone)"));
			Assert.Equal(4, GameObject.Find("AddLivesScreen(Clone)").GetComponent<UIPanel>().depth);
			Assert.Equal("Map", EngineHost.LoadedLevelName);

			// Closing the selection also restores level 1's plain button texture.
			GameObject.Find("CloseButton").SendMessage("OnPress", true);
			EngineHost.RunFrames(15);
			Assert.Null(GameObject.Find("HeroSelectionScreen(Clone)"));
			Assert.Equal("LevelButton", Texture("LevelObject1Page1"));
		});
	}

	[Fact]
	public void TappingOneOfTwoChestsAddsItsCrystalsCountsTheDayAndRemovesThatChest()
	{
		Host.Run(() => {
			// Each position call pairs with the page call after it, giving two chests on page 2,
			// at (-2, -3.5) and at (2, 1).
			MapHUDController hud = OpenMap(3, 3, director => {
				director.userModel.SetTreasureBoxPosition(-2f, -3.5f);
				director.userModel.SetTreasureBoxPage(2);
				director.userModel.SetTreasureBoxPosition(2f, 1f);
				director.userModel.SetTreasureBoxPage(2);
			}).GetComponent<MapHUDController>();
			UserModel user = GameDirector.instance.userModel;
			// Chest names join TreasureBox, x, y and -7, so the chest at (2, 1) is TreasureBox21-7
			// and the one at (-2, -3.5) is TreasureBox-2-3.5-7.
			GameObject chest = GameObject.Find("TreasureBox21-7");
			WobbleAfterInterval wobble = chest.GetComponent<WobbleAfterInterval>();
			// WobbleAfterInterval keeps the rest position, which matches where the chest starts.
			Assert.Equal(wobble.position, chest.transform.localPosition);

			FingerGestures.SimulateTap(MapScene.ScreenPoint(chest));
			// The chest destroys itself after the tap; with no crystals before, the total equals
			// that chest's crystalCount and the HUD label shows it.
			Assert.True(EngineHost.RunUntil(() => chest == null, 150));
			Assert.Equal(wobble.crystalCount, user.GetCrystals());
			Assert.Equal(user.GetCrystals().ToString(), hud.crystalsLabel.text);
			// The day's tally becomes 1 with today's date, and the list shrinks to one entry, the
			// other chest, now at index 0.
			Assert.Equal(1, user.GetTreasureBoxesAvailedPerDay());
			Assert.Equal(DateTime.Now.Date, user.GetTreasureBoxLastAvailTime().Date);
			Assert.Equal(1, user.GetCurrentTreasureBoxCount());
			Assert.Equal(new Vector2(-2f, -3.5f), user.GetTreasureBoxPosition(0));
			Assert.NotNull(GameObject.Find("TreasureBox-2-3.5-7"));
		});
	}

	[Fact]
	public void AChestTappedWhileItHopsRemovesItsOwnEntryAndTheOtherChestIsThereOnTheNextVisit()
	{
		Host.Run(() => {
			OpenMap(3, 3, director => {
				director.userModel.SetTreasureBoxPosition(-2f, -3.5f);
				director.userModel.SetTreasureBoxPage(2);
				director.userModel.SetTreasureBoxPosition(2f, 1f);
				director.userModel.SetTreasureBoxPage(2);
			});
			GameObject chest = GameObject.Find("TreasureBox21-7");
			// Tapped while its hop lifts it above its rest y of 1.
			Assert.True(EngineHost.RunUntil(() => chest.transform.localPosition.y > 1.05f, 200));

			FingerGestures.SimulateTap(MapScene.ScreenPoint(chest));
			// A second tap before it is gone leaves the other chest's entry.
			EngineHost.Frame();
			FingerGestures.SimulateTap(MapScene.ScreenPoint(chest));
			Assert.True(EngineHost.RunUntil(() => chest == null, 150));
			// Two taps on one chest still remove a single entry and count once for the day, and
			// the chest at (-2, -3.5) stays stored.
			Assert.Equal(1, GameDirector.instance.userModel.GetCurrentTreasureBoxCount());
			Assert.Equal(new Vector2(-2f, -3.5f), GameDirector.instance.userModel.GetTreasureBoxPosition(0));
			Assert.Equal(1, GameDirector.instance.userModel.GetTreasureBoxesAvailedPerDay());
			// Reloading the Map rebuilds chests from the stored entries, so only the untapped
			// chest comes back.
			GameDirector.instance.LoadLevel("Map");
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map" && !GameDirector.instance.LoadingScreenInFront, 300));
			Assert.NotNull(GameObject.Find("TreasureBox-2-3.5-7"));
			Assert.Null(GameObject.Find("TreasureBox21-7"));
		});
	}

	[Fact]
	public void ChestsArePlacedNearTheCurrentLevelOnlyWithinTheDailyLimit()
	{
		Host.Run(() => {
			OpenMap(3, 3, director => {
				// Two chests already taken today.
				director.userModel.SetTreasureBoxesAvailedPerDay(2);
				director.userModel.SetTreasureBoxLastAvailTime(DateTime.Now);
			});
			UserModel user = GameDirector.instance.userModel;
			// Only one chest is placed, on page 2, which holds the current level 3, at one of the
			// two known spots.
			Assert.Equal(1, user.GetCurrentTreasureBoxCount());
			Assert.Equal(2, user.GetTreasureBoxPage(0));
			Vector2 spot = user.GetTreasureBoxPosition(0);
			Assert.Contains(spot, new[] { new Vector2(-2f, -3.5f), new Vector2(2f, 1f) });
			GameObject chest = GameObject.Find("TreasureBox" + spot.x + spot.y + "-7");
			// The chest's parent is the map page, whose texture name is its page number.
			Assert.Equal("2", chest.transform.parent.GetComponent<SpriteRenderer>().sprite.texture.name);
		});
	}

	[Fact]
	public void ArrivingAfterAWinThatUnlocksUpgradesShowsThemAndItsButtonOpensTheInventory()
	{
		Host.Run(() => {
			// currentLevel 0 with none unlocked before the fight makes the Map open on the
			// extended win popup listing three unlocked items.
			OpenMap(1, 0, director => director.currentLevel = 0);
			GameDirector director = GameDirector.instance;
			WinExtController popup = GameObject.Find("WinPopUpExtended(Clone)").GetComponent<WinExtController>();
			Assert.Equal(new[] { "Steel Bow", "Steel Sword", "Crystal Staff" }, new[] { popup.Item1Name.text, popup.Item2Name.text, popup.Item3Name.text });
			Assert.Equal(new[] { "2", "102", "202" }, new[] { popup.ItemUnlocked1.spriteName, popup.ItemUnlocked2.spriteName, popup.ItemUnlocked3.spriteName });
			// While the popup is up, 30 frames pass without the before-fight count moving.
			EngineHost.RunFrames(30);
			Assert.Equal(0, director.userModel.GetLevelsUnlockedBeforeFight());

			// The inventory button closes the popup, opens the inventory and marks it to show the
			// new upgrade with id 2.
			GameObject.Find("InventoryButton").SendMessage("OnPress", true);
			EngineHost.Frame();
			Assert.Null(GameObject.Find("WinPopUpExtended(Clone)"));
			Assert.NotNull(GameObject.Find("InventoryScreen(Clone)"));
			Assert.True(director.OpenInventoryForNewUpgrades);
			Assert.Equal(2, director.UpgradeModelToShowInInventory.upgradeId);
		});
	}

	[Fact]
	public void APlayerWhoWonLevelThirtyIsToldTheMageJoinedAndFightsLevelThirtyOneWithHer()
	{
		Host.Run(() => {
			// currentLevel 30 with 31 unlocked and 30 before the fight opens on the HERO UNLOCKED
			// popup naming the Mage.
			OpenMap(31, 30, director => director.currentLevel = 30);
			WinExtController popup = GameObject.Find("WinPopUpExtended(Clone)").GetComponent<WinExtController>();
			Assert.Equal(new[] { "HERO UNLOCKED", "Mage", "-30" }, new[] { popup.Title.text, popup.Item2Name.text, popup.ItemUnlocked2.spriteName });
			GameObject.Find("InventoryButton").SendMessage("OnPress", true);
			// Leaving the popup lets the avatar walk on to level 31.
			Assert.True(EngineHost.RunUntil(() => GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() == 31, 600));

			FingerGestures.SimulateTap(MapScene.ScreenPoint(GameObject.Find("LevelObject31Page4")));
			EngineHost.RunFrames(60);
			KCLevelSelectionController level = GameObject.Find("HeroSelectionScreen(Clone)").GetComponentInChildren<KCLevelSelectionController>();
			FingerGestures.RaiseFingerSwipe(0, MapScene.ScreenPoint(GameObject.Find("AnimationWarriorCollider")), FingerGestures.SwipeDirection.Left, 500);
			EngineHost.RunFrames(20);
			Assert.Equal("Mage", level.WarriorName.text);
			// Game is built with GameScene and every other scene with MapScene, so the fight has a
			// real board to fill.
			EngineHost.SceneBuilder = name => { if(name == "Game") GameScene.Build(name); else MapScene.Build(name); };
			GameObject.Find("FightButton").SendMessage("OnPress", true);
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Game", 100));
			Assert.Equal(31, GameDirector.instance.currentLevel);
			Assert.True(EngineHost.RunUntil(() => ColumnsManager.instance.ColumnPopulationDone, 900), "the board did not fill");
			// After the board fills, the combat's hero is the Mage picked by the left swipe.
			Assert.Equal("Mage", GameScene.Last.Combat.Hero.heroModel.heroName);
		});
	}

	static GameObject RateUsPopupAfterItsTime()
	{
		GameObject popup = null;
		// The assignment inside the condition keeps the popup it finds; after 120 frames without
		// one the method returns null, which tests use to show it never came.
		EngineHost.RunUntil(() => (popup = GameObject.Find("GenericPopUp(Clone)")) != null, 120);
		return popup;
	}

	[Fact]
	public void OnTheMapTheRateUsPopupShowsAfterItsTimeAndRateOpensTheStorePage()
	{
		Host.Run(() => {
			// RateusPopupTime is shortened so the popup comes within the frames
			// RateUsPopupAfterItsTime waits.
			OpenMap(1, 1, director => director.configurations.RateusPopupTime = 0.05f);
			GameObject popup = RateUsPopupAfterItsTime();
			Assert.Equal("RATE US", popup.GetComponent<GenericPopupViewController>()._popupTitle.text);
			// Even so, at least 3 seconds of level time have passed when it appears.
			Assert.True(Time.timeSinceLevelLoad >= 3f);

			// OK opens exactly the store URL constant, stores GameRated as 1 and closes the popup.
			popup.SendMessage("OnOkButtonClick");
			Assert.Equal(new[] { GameDirector.instance.gameConstants.PLAYSTORE_RATE_URL }, Application.OpenedURLs);
			Assert.Equal(1, PlayerPrefs.GetInt("GameRated"));
			Assert.Null(GameObject.Find("GenericPopUp(Clone)"));
		});
	}

	[Fact]
	public void APlayerWhoRatedIsNotAskedAgainAfterAFightAndBackOnTheMap()
	{
		Host.Run(() => {
			OpenMap(1, 1, director => director.configurations.RateusPopupTime = 0.05f);
			// The popup's time comes during the fight, and the Map schedules it again on the way back.
			GameDirector.instance.LoadLevel("Game");
			EngineHost.RunFrames(100);
			GameDirector.instance.LoadLevel("Map");
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map" && !GameDirector.instance.LoadingScreenInFront, 300));
			// Rating on the Map stores GameRated, and the next wait finds no popup.
			RateUsPopupAfterItsTime().SendMessage("OnOkButtonClick");
			Assert.Equal(1, PlayerPrefs.GetInt("GameRated"));
			Assert.Null(RateUsPopupAfterItsTime());
		});
	}

	[Fact]
	public void APlayerWhoAnsweredLaterIsNotAskedAgainAfterTheNextLaunch()
	{
		Host.Run(() => {
			OpenMap(1, 1, director => director.configurations.RateusPopupTime = 0.05f);
			// Cancel also stores GameRated as 1 and opens no URL.
			RateUsPopupAfterItsTime().SendMessage("OnCancelButtonClick");
			Assert.Equal(1, PlayerPrefs.GetInt("GameRated"));
			Assert.Empty(Application.OpenedURLs);

			// The device keeps its preferences between launches.
			EngineHost.Reset();
			PlayerPrefs.SetInt("GameRated", 1);
			OpenMap(1, 1, director => director.configurations.RateusPopupTime = 0.05f);
			// The shortened time still applies on the relaunch, yet the saved flag keeps the popup
			// away and stays 1.
			Assert.Null(RateUsPopupAfterItsTime());
			Assert.Equal(1, PlayerPrefs.GetInt("GameRated"));
		});
	}
}
