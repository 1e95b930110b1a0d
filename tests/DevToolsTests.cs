using System.Collections.Generic;
using System.IO;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

public class DevToolsTests
{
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
	public void MainMenuLevelFieldEmptyOrZeroTrainsAndALevelBeyondTheLastIsClamped()
	{
		Host.Run(() => {
			GameObject menu = DevScenes.Open("MainMenu");
			foreach(string typed in new[] { "", "0", "9" })
			{
				Field("LevelInput").value = typed;
				menu.SendMessage("StartSelectedLevel");
				Assert.Equal(typed == "9" ? PlayingMode.Single : PlayingMode.Training, GameDirector.instance.playingMode);
				Assert.Equal(typed == "9" ? GameDirector.instance.configurations.TotalLevels : 0, GameDirector.instance.currentLevel);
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

	static void TypeWave(int wave, string enemies)
	{
		string[] ids = enemies.Split(' ');
		for(int i = 0; i < 3; i++)
		{
			GameObject.Find("Wave" + wave).transform.FindChild("Enemy" + (i + 1)).GetComponent<UIPopupList>().selection = ids[i];
		}
	}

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
	public void MetaSceneShowsTheMovesBurstAndDifficultyOfTheTypedLevelAndHomeGoesBack()
	{
		Host.Run(() => {
			GameObject meta = DevScenes.Open("MetaScene");
			TypeWave(1, "3.1 3.1 3.1");
			Field("LevelNumber").value = "1";
			Field("Difficulty").value = "0.9";
			Assert.Empty(GUI.Labels);
			meta.SendMessage("GoPressed");

			Assert.Equal("Strength\n\n" + string.Concat(Enumerable.Repeat("  <9   ", 6).Prepend("Wave 1 ::: ")) + "\n\rBurst%::: "
				+ string.Concat(Enumerable.Repeat("   28.6", 6)) + "\n\rDifficultyIndex = 0.70\n\r\n\n\nAgility\n\n\n\nMage\n\n", Shown());
			Assert.False(meta.GetComponent<MetaSceneScript>().panelInput.activeSelf);

			meta.SendMessage("HomePressed");
			EngineHost.Frame();
			Assert.Equal("MainMenu", EngineHost.LoadedLevelName);
		});
	}
}
