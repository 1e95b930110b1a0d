/*
 * Drives the development scenes through their objects' messages and checks what they load and
 * show: the main menu's name and level fields, the Challenge path, the meta balancing screen's
 * text drawn in OnGUI, the difficulty readout, the level and back buttons, and the tool that
 * publishes balancing data to Parse. Each test runs inside Host.Run and advances the engine with
 * EngineHost frame calls; RunUntil gives false when its condition stays false for the given number
 * of frames, and the asserts turn that into a failure.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

public class DevToolsTests
{
	/// <summary>
	/// Reads the UIInput on the named object's child called Input when it has one, else on the
	/// object itself, so fields built either way can be typed into.
	/// </summary>
	static UIInput Field(string name)
	{
		GameObject field = GameObject.Find(name);
		return (field.transform.FindChild("Input") ?? field.transform).GetComponent<UIInput>();
	}

	[Fact]
	public void MainMenuSavesTheNameAndATypedLevelStartsThatLevelInTheGameScene()
	{
		Host.Run(() => {
			GameObject menu = DevScenes.Open("MainMenu");
			menu.SendMessage("AskName");
			EngineHost.RunFrames(30);
			Assert.Equal(new Vector3(4.20f, 0f, -5.74f), GameObject.Find("NameInput").transform.position);
			// The name field sends its text when submitted.
			menu.SendMessage("SaveUserLocally", "Arthur");
			Assert.Equal("Arthur", File.ReadAllText(Path.Combine(Application.persistentDataPath, "profile")));

			// The spaces around 2 check that the typed level is read without them; the asserts
			// below expect level 2.
			Field("LevelInput").value = " 2 ";
			menu.SendMessage("StartSelectedLevel");
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Game", 300));
			EngineHost.Frame();
			Assert.Equal(2, GameDirector.instance.currentLevel);
			Assert.Equal(PlayingMode.Single, GameDirector.instance.playingMode);
			Assert.IsType<SingleplayManager>(GameScene.Last.Manager);
			Assert.Equal(2, GameScene.Last.Combat.LevelWaves.Count);
		});
	}

	[Fact]
	public void MainMenuLevelFieldEmptyZeroOrNegativeTrainsAndALevelBeyondTheLastIsClamped()
	{
		Host.Run(() => {
			GameObject menu = DevScenes.Open("MainMenu");
			// Empty, zero and negative text all start Training at level 0; 32 is past the last
			// level, so it starts Single at TotalLevels, 31 in the configuration the publish test
			// parses.
			foreach(string typed in new[] { "", "0", "-3", "32" })
			{
				Field("LevelInput").value = typed;
				menu.SendMessage("StartSelectedLevel");
				Assert.Equal(typed == "32" ? PlayingMode.Single : PlayingMode.Training, GameDirector.instance.playingMode);
				Assert.Equal(typed == "32" ? GameDirector.instance.configurations.TotalLevels : 0, GameDirector.instance.currentLevel);
			}
		});
	}

	[Fact]
	public void ChallengeOnlySetsTheModeAndPlayThenRunsTheGameSceneUnderMultiplayManager()
	{
		Host.Run(() => {
			GameObject menu = DevScenes.Open("MainMenu");
			int lives = GameDirector.instance.userModel.GetLivesRemaining();
			menu.SendMessage("StartMultiplay");
			menu.SendMessage("StartPendingGames");
			// After 100 frames the menu is still loaded: the two messages only set the Challenge
			// mode, and PlayGame is what loads Game.
			EngineHost.RunFrames(100);
			Assert.Equal("MainMenu", EngineHost.LoadedLevelName);
			Assert.Equal(PlayingMode.Challenge, GameDirector.instance.playingMode);

			menu.SendMessage("PlayGame");
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Game", 300));
			EngineHost.RunFrames(300);
			Assert.IsType<MultiplayManager>(GameScene.Last.Manager);
			Assert.Same(GameScene.Last.attach.transform, GameScene.Last.Manager.transform.parent);
			Assert.Equal(1, GameDirector.instance.currentLevel);
			// The Challenge mode has no fight of its own: no life is spent and the board stays hidden.
			Assert.Equal(lives, GameDirector.instance.userModel.GetLivesRemaining());
			Assert.All(ColumnsManager.instance.gameColumns, column => Assert.False(column.gameObject.activeSelf));
		});
	}

	/// <summary>
	/// Sets the three enemy pop-up lists of the object named Wave plus the number to the first
	/// three space-separated ids; 0 leaves a slot empty, and fewer than three ids throw
	/// IndexOutOfRangeException.
	/// </summary>
	static void TypeWave(int wave, string enemies)
	{
		string[] ids = enemies.Split(' ');
		for(int i = 0; i < 3; i++)
		{
			GameObject.Find("Wave" + wave).transform.FindChild("Enemy" + (i + 1)).GetComponent<UIPopupList>().selection = ids[i];
		}
	}

	/// <summary>
	/// Clears the recorded labels, runs OnGUI once and returns the one label drawn; Single throws
	/// when none or several were drawn.
	/// </summary>
	static string Shown()
	{
		GUI.Labels.Clear();
		EngineHost.CallOnGUI();
		return GUI.Labels.Single();
	}

	/// <summary>
	/// Level 1, three shamans (45 health, 1.15 times the knight's blow: 39.13 each), difficulty 0.9 held
	/// at the 0.7 ceiling: the knight (9 + 1 a level) survives their blows at the first try, so the moves
	/// are a bound; the hard multiplier (0.7 - 0.5) * 2 + 1 = 1.4 gives ceil(117.39 / 14) = 9 moves,
	/// a burst of (14 - 10) / 14 = 28.6 %.
	/// </summary>
	[Fact]
	public void MainMenuOpensMetaSceneWhichShowsTheMovesBurstAndDifficultyOfTheTypedLevelAndHomeGoesBack()
	{
		Host.Run(() => {
			DevScenes.Open("MainMenu").SendMessage("StartMetaTest");
			EngineHost.RunFrames(2);
			GameObject meta = GameObject.Find("MetaScene");
			TypeWave(1, "3.1 3.1 3.1");
			Field("LevelNumber").value = "1";
			Field("Difficulty").value = "0.9";
			EngineHost.CallOnGUI();
			Assert.Empty(GUI.Labels);
			meta.SendMessage("GoPressed");

			// Expected: a Strength block with six columns of <9 and six of 28.6, the difficulty
			// shown as 0.70, and empty Agility and Mage blocks, since level 1 is below 11.
			Assert.Equal("Strength\n\n" + string.Concat(Enumerable.Repeat("  <9   ", 6).Prepend("Wave 1 ::: ")) + "\n\rBurst%::: "
				+ string.Concat(Enumerable.Repeat("   28.6", 6)) + "\n\rDifficultyIndex = 0.70\n\r\n\n\nAgility\n\n\n\nMage\n\n", Shown());
			Assert.False(meta.GetComponent<MetaSceneScript>().panelInput.activeSelf);

			meta.SendMessage("HomePressed");
			EngineHost.Frame();
			Assert.Equal("MainMenu", EngineHost.LoadedLevelName);
		});
	}

	/// <summary>
	/// Level 1, two waves of a shaman each at difficulty 0.9 (held at 0.7): the knight survives both at the
	/// first try (10 a move); the first wave, half the health, is eased to 0.6, a multiplier of 1.2, so its
	/// burst is (12 - 10) / 12 = 16.7 %; the last keeps 0.7, (14 - 10) / 14 = 28.6 %.
	/// </summary>
	[Fact]
	public void MetaSceneShowsEachWavesBurstAtThatWavesOwnDifficulty()
	{
		Host.Run(() => {
			DevScenes.Open("MainMenu").SendMessage("StartMetaTest");
			EngineHost.RunFrames(2);
			TypeWave(1, "3.1 0 0");
			TypeWave(2, "3.1 0 0");
			Field("LevelNumber").value = "1";
			Field("Difficulty").value = "0.9";
			GameObject.Find("MetaScene").SendMessage("GoPressed");
			// Splits the label into its \n\r-separated lines and keeps the Burst% ones, one for
			// each wave; all values on a line must be equal, so each wave shows a single burst.
			string[] bursts = Shown().Split("\n\r").Where(line => line.StartsWith("Burst%")).ToArray();
			Assert.Equal(new[] { "16.7", "28.6" }, bursts.Select(line => line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Skip(1).Distinct().Single()));
		});
	}

	[Fact]
	public void MetaSceneDropsAnEmptyWaveAndShowsAgilityFromLevel11AndMageFromLevel31()
	{
		Host.Run(() => {
			DevScenes.Open("MainMenu");
			foreach(string level in new[] { "11", "31" })
			{
				// The scene is loaded straight each round, so both levels start from fresh fields.
				Application.LoadLevel("MetaScene");
				EngineHost.RunFrames(2);
				GameObject meta = GameObject.Find("MetaScene");
				// Only wave 2 is typed; the text shows a Wave 1 and no Wave 2, so the empty first
				// wave is dropped and the remaining one numbered 1.
				TypeWave(2, "2.1 0 0");
				Field("Difficulty").value = "0.5";
				Field("LevelNumber").value = level;
				meta.SendMessage("GoPressed");
				// Splitting on the Agility and Mage headings gives three parts; at level 11 the
				// Mage part is empty, at 31 all three hold a wave.
				string[] heroes = Shown().Split(new[] { "Agility\n\n", "Mage\n\n" }, System.StringSplitOptions.None);
				Assert.All(heroes.Take(level == "11" ? 2 : 3), hero => Assert.Contains("Wave 1 ::: ", hero));
				Assert.All(heroes, hero => Assert.DoesNotContain("Wave 2", hero));
				Assert.Equal(level == "11", heroes[2] == string.Empty);
			}
		});
	}

	[Fact]
	public void DifficultyManagerShowsMovesDifficultyAndLevelWhenItsTestDataIsOn()
	{
		Host.Run(() => {
			GameScene scene = CombatTests.StartLevel(1);
			DifficultyManager difficulty = BoardOperations.instance.difficultyManager;
			EngineHost.CallOnGUI();
			Assert.DoesNotContain(GUI.Buttons, caption => caption.StartsWith("BurstRatio"));

			difficulty.showTestData = true;
			CombatTests.Match(scene, 3);
			// Waits up to 600 frames for the match of three to count as the first move; before
			// showTestData was set, no caption started with BurstRatio.
			Assert.True(EngineHost.RunUntil(() => difficulty.moves == 1, 600));
			EngineHost.CallOnGUI();
			TotalMovesInfo info = difficulty.currentMoveInfo;
			Assert.StartsWith("BurstRatio : ", GUI.Buttons.Last());
			// The caption's tail comes from currentMoveInfo: a < before displayMoves when
			// isOutbound, then winningChance and the level.
			Assert.EndsWith("% Moves : 1 Total Moves : " + (info.isOutbound ? "<" : "") + info.displayMoves + " \nDifficulty : " + difficulty.winningChance + " Level : 1", GUI.Buttons.Last());
		});
	}

	[Fact]
	public void LevelButtonShowsItsNameAndLoadsThatSceneAndBackButtonLoadsTheFirst()
	{
		Host.Run(() => {
			DevScenes.Open("MainMenu");
			GameObject button = new GameObject("6");
			TextMesh text = BootScene.Child(button, "Text").AddComponent<TextMesh>();
			button.AddComponent<LevelButton>();
			EngineHost.Frame();
			// The TextMesh on the button's child Text takes the object's name 6; a click loads
			// MetaScene, and the Back button loads BootScene.Name.
			Assert.Equal("6", text.text);
			button.SendMessage("OnMouseDown");
			EngineHost.Frame();
			Assert.Equal("MetaScene", EngineHost.LoadedLevelName);

			new GameObject("Back").AddComponent<BackButton>().SendMessage("OnMouseDown");
			EngineHost.Frame();
			Assert.Equal(BootScene.Name, EngineHost.LoadedLevelName);
		});
	}

	/// <summary>
	/// Online, the Parse stand-in holds what KCMetaPost reads: every row of the built-in meta and
	/// config as their classes (Parse keeps updatedAt itself), MetaData rows of versions 1.25 and
	/// 1.04 and one Configurations row; then the tool is started.
	/// </summary>
	static KCMetaPost StartMetaPost(JSONObject meta)
	{
		// Launches first and adds KCMetaPost last, so the tool starts with every row already
		// stored; each class is named by the JSON key at index i, and each field is stored as its
		// str value.
		Host.Launch();
		ParseStore.Offline = false;
		foreach(JSONObject json in new[] { meta, new JSONObject(Resources.Load<TextAsset>("config").text) })
		{
			for(int i = 0; i < json.Count; i++)
			{
				foreach(JSONObject row in json[i].list)
				{
					ParseStore.Seed(json.keys[i], row.keys.Where(key => key != "updatedAt").ToDictionary(key => key, key => (object)row[key].str));
				}
			}
		}
		ParseStore.Seed("MetaData", new Dictionary<string, object> { { "version", "1.25" } });
		ParseStore.Seed("MetaData", new Dictionary<string, object> { { "version", "1.04" } });
		ParseStore.Seed("Configurations", new Dictionary<string, object> { { "Platform", "Google" } });
		return new GameObject("KCMetaPost").AddComponent<KCMetaPost>();
	}

	static ParseObject MetaRow(string version)
	{
		// Single throws unless exactly one MetaData row has that version.
		return ParseStore.Rows("MetaData").Single(row => (string)row["version"] == version);
	}

	[Fact]
	public void MetaPostPublishesTheBalancingClassesToItsMetaDataVersionAndTheConfigurationClass()
	{
		Host.Run(() => {
			JSONObject meta = new JSONObject(Resources.Load<TextAsset>("meta").text);
			StartMetaPost(meta);
			Assert.True(EngineHost.RunUntil(() => MetaRow("1.04").ContainsKey("data"), 600));

			JSONObject published = new JSONObject((string)MetaRow("1.04")["data"]);
			// The classes must be published in this order, each matching the built-in meta text,
			// and only to the 1.04 row; 1.25 gets no data.
			Assert.Equal(new[] { "Levels", "Heroes", "Enemies", "Upgrades", "InApps", "BalancingKnobs" }, published.keys);
			Assert.All(meta.keys, name => Assert.Equal(meta[name].ToString(), published[name].ToString()));
			Assert.False(MetaRow("1.25").ContainsKey("data"));

			JSONObject config = new JSONObject((string)ParseStore.Rows("Configurations").Single()["data"]);
			// The published config rows carry updatedAt again, though the seeded rows left it out,
			// and parsing them gives 31 levels.
			Assert.All(config["Configuration"].list, row => Assert.True(row.HasField("updatedAt")));
			Configurations configurations = new Configurations();
			configurations.ParseConfigurations(config);
			Assert.Equal(31, configurations.TotalLevels);
		});
	}

	[Fact]
	public void MetaPostStartsOverAfterAFailedReadAndDoesNotRetryTheConfiguration()
	{
		Host.Run(() => {
			StartMetaPost(new JSONObject(Resources.Load<TextAsset>("meta").text));
			// The store goes offline just after the tool is added, before its first read.
			ParseStore.Offline = true;
			// Offline until 8.7 s, past the reads of the first three classes at 5 + 1, 7 and 8 s.
			EngineHost.RunFrames(260);
			ParseStore.Offline = false;
			Assert.True(EngineHost.RunUntil(() => MetaRow("1.04").ContainsKey("data"), 900));
			// 600 more frames after the publish leave room for a repeat; exactly one MetaData save
			// and no Configurations data show the tool started over once and never saved the
			// configuration.
			EngineHost.RunFrames(600);
			Assert.Single(ParseStore.Calls, call => call.StartsWith("save MetaData"));
			Assert.False(ParseStore.Rows("Configurations").Single().ContainsKey("data"));
		});
	}
}
