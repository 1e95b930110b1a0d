using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
	static MapController OpenMap(int levelsUnlocked, int beforeFight)
	{
		BootScene boot = Host.Launch();
		boot.director.userModel.SetLevelsUnlocked(levelsUnlocked);
		boot.director.userModel.SetLevelsUnlockedBeforeFight(beforeFight);
		return MapScene.Play(boot);
	}

	static string Texture(string name)
	{
		return GameObject.Find(name).GetComponent<SpriteRenderer>().sprite.texture.name;
	}

	/// <summary>
	/// The page numbers the buffered map pages show, bottom to top.
	/// </summary>
	static string Pages()
	{
		return string.Join(",", GameObject.Find("Map").GetComponentsInChildren<BoxCollider2D>().Select(c => c.gameObject)
			.Where(g => g.name.StartsWith("MapObject")).OrderBy(g => g.transform.position.y).Select(g => g.GetComponent<SpriteRenderer>().sprite.texture.name));
	}

	[Fact]
	public void BrowsingTheMapBuildsPagesAroundTheCurrentLevelDragsRecyclesAndThePointerReturns()
	{
		Host.Run(() => {
			MapController map = OpenMap(1, 1);
			MapHUDController hud = map.GetComponent<MapHUDController>();
			Assert.Equal("0,1,2", Pages());
			Assert.Equal("LevelButtonCompleted", Texture("LevelObject0Page1"));
			Assert.Equal("LevelButton", Texture("LevelObject1Page1"));
			Assert.Equal("LevelButtonGrey", Texture("LevelObject3Page2"));
			Assert.Equal("Green Forest", hud.themeNameLabel.text);
			Assert.Equal(0, map.overallDrag);

			FingerGestures.SimulateDrag(new Vector2(320, 900), new Vector2(320, 300));
			FingerGestures.SimulateDrag(new Vector2(320, 900), new Vector2(320, 300));
			EngineHost.Frame();
			Assert.Equal(-1200, map.overallDrag, 3);
			Assert.Equal("1,2,3", Pages());
			Assert.NotNull(GameObject.Find("LevelObject4Page3"));
			Assert.Null(GameObject.Find("LevelObject0Page0"));
			Assert.Equal("Dark Woods", hud.themeNameLabel.text);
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
			BootScene boot = Host.Launch();
			boot.director.currentLevel = 1;
			boot.director.userModel.SetLevelsUnlocked(2);
			boot.director.userModel.SetLevelsUnlockedBeforeFight(1);
			MapController map = MapScene.Play(boot);
			GameObject avatar = GameObject.Find("Avatar");
			Vector3 start = avatar.transform.position;
			Assert.Equal(GameObject.Find("LevelObject1Page1").transform.position.x, start.x, 3);

			Assert.True(EngineHost.RunUntil(() => !map.IsMapTouchEnabled, 30));
			Assert.True(EngineHost.RunUntil(() => boot.director.userModel.GetLevelsUnlockedBeforeFight() == 2, 600));
			Vector3 level2 = GameObject.Find("LevelObject2Page1").transform.position;
			Assert.Equal(level2.x, avatar.transform.position.x, 2);
			Assert.Equal(level2.y, avatar.transform.position.y, 2);
			Assert.True(map.IsMapTouchEnabled);
		});
	}

	[Fact]
	public void TappingALevelOpensHeroSelectionWithItsEnemiesAndStartFightLoadsGameThroughIntermediateScene()
	{
		Host.Run(() => {
			MapController map = OpenMap(3, 3);
			FingerGestures.SimulateTap(MapScene.ScreenPoint(GameObject.Find("LevelObject3Page2")));
			EngineHost.RunFrames(60);
			GameObject screen = GameObject.Find("HeroSelectionScreen(Clone)");
			Assert.NotNull(screen);
			EnemyCell[] waves = screen.GetComponentsInChildren<EnemyCell>();
			Assert.Equal(2, waves.Length);
			TwoEnemies first = waves[0].TwoEnemies.GetComponent<TwoEnemies>();
			Assert.Equal(new[] { "Orc", "Shaman" }, new[] { first.Enemy1EnemyName.text, first.Enemy2EnemyName.text });
			ThreeEnemies second = waves[1].ThreeEnemies.GetComponent<ThreeEnemies>();
			Assert.Equal(new[] { "Goblin", "Orc", "Shaman" }, new[] { second.Enemy1EnemyName.text, second.Enemy2EnemyName.text, second.Enemy3EnemyName.text });
			KCLevelSelectionController level = screen.GetComponentInChildren<KCLevelSelectionController>();
			Assert.Equal("Knight", level.WarriorName.text);

			FingerGestures.RaiseFingerSwipe(0, MapScene.ScreenPoint(GameObject.Find("AnimationWarriorCollider")), FingerGestures.SwipeDirection.Right, 500);
			EngineHost.RunFrames(20);
			Assert.Equal("Lina", level.WarriorName.text);
			Assert.Equal(3, screen.GetComponentsInChildren<Hero>().Length);

			GameObject.Find("FightButton").SendMessage("OnPress", true);
			GameObject popup = GameObject.Find("GenericPopUp(Clone)");
			Assert.Equal("HERO LOCKED", popup.GetComponent<GenericPopupViewController>()._popupTitle.text);
			popup.SendMessage("OnOkButtonClick");
			Assert.Null(GameObject.Find("GenericPopUp(Clone)"));

			FingerGestures.RaiseFingerSwipe(0, MapScene.ScreenPoint(GameObject.Find("AnimationWarriorCollider")), FingerGestures.SwipeDirection.Left, 500);
			EngineHost.RunFrames(20);
			Assert.Equal("Knight", level.WarriorName.text);
			Assert.Equal("14", level.WarriorDamage.text);
			System.Collections.Generic.List<string> scenes = new System.Collections.Generic.List<string>();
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
			FingerGestures.SimulateTap(MapScene.ScreenPoint(GameObject.Find("LevelObject2Page1")));
			EngineHost.RunFrames(10);
			Assert.Null(GameObject.Find("HeroSelectionScreen(Clone)"));
			Assert.Equal("LevelButtonGrey", Texture("LevelObject2Page1"));

			GameDirector.instance.userModel.UpdateLivesRemaining(-5, false);
			FingerGestures.SimulateTap(MapScene.ScreenPoint(GameObject.Find("LevelObject1Page1")));
			EngineHost.RunFrames(10);
			Assert.Equal("LevelButtonPressed", Texture("LevelObject1Page1"));
			GameObject.Find("FightButton").SendMessage("OnPress", true);
			GameObject popup = GameObject.Find("GenericPopUp(Clone)");
			Assert.Equal("NOT ENOUGH LIVES", popup.GetComponent<GenericPopupViewController>()._popupTitle.text);
			popup.SendMessage("OnOkButtonClick");
			EngineHost.RunFrames(60);
			Assert.Null(GameObject.Find("GenericPopUp(Clone)"));
			Assert.Equal(4, GameObject.Find("AddLivesScreen(Clone)").GetComponent<UIPanel>().depth);
			Assert.Equal("Map", EngineHost.LoadedLevelName);

			GameObject.Find("CloseButton").SendMessage("OnPress", true);
			EngineHost.RunFrames(15);
			Assert.Null(GameObject.Find("HeroSelectionScreen(Clone)"));
			Assert.Equal("LevelButton", Texture("LevelObject1Page1"));
		});
	}
}
