using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Direction = FingerGestures.SwipeDirection;

/// <summary>
/// The story cut scenes and the training level (level 0) that follows them.
/// </summary>
public class TrainingTests
{
	[Fact]
	public void ANewPlayerSeesTheCutScenesAfterPlayAndNextStepsThroughThemToTheTraining()
	{
		Host.Run(() => {
			CutScenes cut = CutScenes.Play(Host.Launch());
			Assert.Equal("Cutscenes", EngineHost.LoadedLevelName);
			Assert.Equal(new[] { true, false, false, false }, cut.scenes.Select(s => s.activeSelf));
			Assert.Equal(0f, CutScenes.Alpha(cut.skip));

			// The first scene's fade-in ends: its callout shows and the buttons fade in.
			cut.scenes[0].SendMessage("CurrentSceneFadeInCompleted");
			EngineHost.RunFrames(60);
			Assert.True(CutScenes.Animator(cut.callouts[0]).GetBool("CalloutFadeIn"));
			Assert.True(CutScenes.Alpha(cut.skip) >= 1f && CutScenes.Alpha(cut.next) >= 1f);

			for(int i = 1; i < 4; i++)
			{
				cut.next.SendMessage("OnPress", true);
				Assert.True(cut.scenes[i].activeSelf);
				Assert.True(CutScenes.Animator(cut.scenes[i]).GetBool("FadeIn"));
				EngineHost.RunFrames(10);
				Assert.True(cut.scenes[i - 1] == null && cut.callouts[i - 1] == null);
			}
			// Next on the last scene leads a player with no level unlocked to the training.
			cut.next.SendMessage("OnPress", true);
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Game", 300));
			Assert.Equal(PlayingMode.Training, GameDirector.instance.playingMode);
			Assert.IsType<TrainingManager>(GameDirector.instance.GetManager());
		});
	}

	[Fact]
	public void TwoNextsWithinAFifthOfASecondLeaveOnlyTheThirdSceneOnScreen()
	{
		Host.Run(() => {
			CutScenes cut = CutScenes.Play(Host.Launch());
			cut.scenes[0].SendMessage("CurrentSceneFadeInCompleted");
			EngineHost.RunFrames(60);
			cut.next.SendMessage("OnPress", true);
			EngineHost.RunFrames(3);
			cut.next.SendMessage("OnPress", true);
			EngineHost.RunFrames(30);
			Assert.True(cut.scenes[0] == null && cut.callouts[0] == null && cut.scenes[1] == null && cut.callouts[1] == null);
			Assert.True(cut.scenes[2].activeSelf);
		});
	}

	[Fact]
	public void AnIdlePlayerIsMovedOnSceneBySceneAndSkipLeadsAPlayerWithLevelsToTheMapOnce()
	{
		Host.Run(() => {
			CutScenes cut = CutScenes.Play(Host.Launch());
			for(int i = 0; i < 2; i++)
			{
				// Each idle second counts on the callout; past 25 its Animator fades it out, then the
				// scene, whose fade-out ends by showing the next scene.
				EngineHost.RunFrames(30 * 27);
				Assert.Equal(26, CutScenes.Animator(cut.callouts[i]).GetInteger("TimeOut"));
				cut.callouts[i].SendMessage("CalloutFadeOutCompleted");
				Assert.True(CutScenes.Animator(cut.scenes[i]).GetBool("FadeOut"));
				cut.scenes[i].SendMessage("NextCutSceneFadeIn");
				Assert.True(cut.scenes[i + 1].activeSelf);
			}

			GameDirector.instance.userModel.SetLevelsUnlocked(1);
			List<string> loaded = new List<string>();
			EngineHost.SceneBuilder = name => { loaded.Add(name); CutScenes.Build(name); };
			cut.skip.SendMessage("OnPress", true);
			cut.next.SendMessage("OnPress", true);
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map", 300));
			Assert.Equal(new[] { "Map" }, loaded);
		});
	}

	static PlayingObject Peg(int column, int row)
	{
		return ColumnsManager.instance.PegAt(column, row);
	}

	static readonly TutorialsEnum[] TrainingFlags = { TutorialsEnum.Match3, TutorialsEnum.Match3Reiterate, TutorialsEnum.Match4, TutorialsEnum.Match4Reiterate, TutorialsEnum.Match4Burst, TutorialsEnum.Healthbar };

	static bool Done(TutorialsEnum tutorial)
	{
		return GameDirector.instance.userModel.GetTutorialCompleted(tutorial);
	}

	/// <summary>
	/// Swipes the peg as a player does, then runs until the turn is over (the board no longer greyed)
	/// and the tip it brought, if any, has been shown and gone, or until the level is won.
	/// </summary>
	static void Move(PlayingObject peg, Direction direction)
	{
		CombatManager combat = GameDirector.instance.GetManager().combatManager;
		Assert.True(EngineHost.RunUntil(() => BoardOperations.instance.IsBoardTouchEnabled, 900), "the board is busy");
		FingerGestures.RaiseFingerSwipe(0, Camera.main.WorldToScreenPoint(peg.transform.position), direction, 1f);
		Assert.True(EngineHost.RunUntil(() => combat.transparentOverlay.activeSelf, 300), "the hero did not attack");
		Assert.True(EngineHost.RunUntil(() => combat.CurrentWaveIndex == combat.LevelWaves.Count
			|| !combat.transparentOverlay.activeSelf && !GameScene.Last.master.activeSelf, 900), "the turn did not end");
	}

	/// <summary>
	/// Looks over the board as a player does for a swap that makes one line of count plain pegs
	/// (with count 0, any line) and makes it.
	/// </summary>
	internal static bool MoveMaking(int count)
	{
		int[,] colours = new int[6, 7];
		for(int c = 0; c < 6; c++)
		{
			for(int r = 0; r < 7; r++)
			{
				colours[c, r] = count == 0 || Peg(c, r).objectType == ObjectType.None ? Peg(c, r).GetColour() : -1 - c * 7 - r;
			}
		}
		for(int c = 0; c < 6; c++)
		{
			for(int r = 0; r < 7; r++)
			{
				foreach(Direction direction in new[] { Direction.Right, Direction.Down })
				{
					int c2 = direction == Direction.Right ? c + 1 : c, r2 = direction == Direction.Down ? r + 1 : r;
					if(c2 > 5 || r2 > 6)
					{
						continue;
					}
					int swapped = colours[c, r];
					colours[c, r] = colours[c2, r2];
					colours[c2, r2] = swapped;
					int a = Line(colours, c, r), b = Line(colours, c2, r2);
					colours[c2, r2] = colours[c, r];
					colours[c, r] = swapped;
					if(count == 0 ? System.Math.Max(a, b) >= 3 : (a == count && b < 3) || (b == count && a < 3))
					{
						Move(Peg(c, r), direction);
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The pegs a line through (c, r) bursts: the runs of three or more along its row and column
	/// (1 when there is none).
	/// </summary>
	static int Line(int[,] colours, int c, int r)
	{
		int across = Run(colours, c, r, 1, 0), down = Run(colours, c, r, 0, 1);
		return (across >= 3 ? across : 1) + (down >= 3 ? down : 1) - 1;
	}

	static int Run(int[,] colours, int c, int r, int dc, int dr)
	{
		int run = 1;
		for(int step = -1; step <= 1; step += 2)
		{
			for(int x = c + step * dc, y = r + step * dr; x >= 0 && x < 6 && y >= 0 && y < 7 && colours[x, y] == colours[c, r]; x += step * dc, y += step * dr)
			{
				run++;
			}
		}
		return run;
	}

	/// <summary>
	/// Once the mentor greets, skips the walk and makes the moves the training asks for, as the
	/// player does: the three that the hand shows, then unaided a line of three and lines of four
	/// until one fells the first dummy; each brings its tip. Returns as the scene starts to move on
	/// to the second dummy. A slow player makes linesOfThree more lines of three before the fours.
	/// </summary>
	static void FellTheFirstDummy(GameScene scene, int linesOfThree = 0)
	{
		Enemy dummy = scene.Combat.LevelWaves[0].Enemies[0];
		// The refills are random: a seed whose boards offer the plain lines of three and four that
		// the steps below look for.
		Random.seed = 1;
		Assert.True(EngineHost.RunUntil(() => scene.master.activeSelf, 600));
		scene.attach.SendMessage("OnSkip");
		Assert.False(scene.master.activeSelf || scene.panelSkip.activeSelf);
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("hand(Clone)") != null, 600));

		// Three swaps the hand shows: a line of three, one of four that leaves a line peg, and that
		// peg burst. Each brings the mentor's tip, whose end marks its step done.
		Move(Peg(3, 2), Direction.Up);
		Assert.True(Done(TutorialsEnum.Match3) && !Done(TutorialsEnum.Match4));
		Assert.True(dummy.currentHealth < dummy.enemyModel.totalHealth);
		Move(Peg(3, 4), Direction.Down);
		Assert.True(Done(TutorialsEnum.Match4));
		Assert.Contains(Peg(3, 5).objectType, new[] { ObjectType.Horizontal, ObjectType.Vertical });
		Move(Peg(3, 5), Direction.Down);
		Assert.True(Done(TutorialsEnum.Match4Burst));

		// Unaided, a line of three leaves the dummy a fifth of its health and one of four fells it:
		// the scene moves on to the second dummy and the mentor shows its health bar.
		Assert.True(MoveMaking(3));
		Assert.True(Done(TutorialsEnum.Match3Reiterate));
		Assert.Equal(dummy.enemyModel.totalHealth * 0.2f, dummy.currentHealth);
		for(int moves = 0; moves < linesOfThree; moves++)
		{
			Assert.True(MoveMaking(3));
		}
		for(int moves = 0; !Done(TutorialsEnum.Match4Reiterate) && moves < 20; moves++)
		{
			Assert.True(MoveMaking(4) || MoveMaking(3));
		}
		Assert.True(dummy.isDead);
		Assert.Equal(1, scene.Combat.CurrentWaveIndex);
	}

	[Fact]
	public void SkipWhileTheHeroStillWalksInLeavesTheSceneWhereSkipPutsItAndTheMentorAway()
	{
		Host.Run(() => {
			GameScene scene = GameScene.Load(0, null, PlayingMode.Training);
			// Skip a second into the walk-in, before the scenery's scroll has begun.
			EngineHost.RunFrames(30);
			scene.attach.SendMessage("OnSkip");
			Vector3 top = scene.top.transform.position;
			Assert.True(EngineHost.RunUntil(() => GameObject.Find("hand(Clone)") != null, 600));
			EngineHost.RunFrames(30 * 10);
			Assert.Equal(top, scene.top.transform.position);
			Assert.False(scene.master.activeSelf);
		});
	}

	[Fact]
	public void TheTrainingPlaysItsStepsAsThePlayerMakesTheMovesItAsksForAndItsWinUnlocksLevelOneAndLeadsToTheMap()
	{
		Host.Run(() => {
			GameScene scene = GameScene.Load(0, null, PlayingMode.Training);
			UserModel user = GameDirector.instance.userModel;
			CombatManager combat = scene.Combat;
			Assert.IsType<CombatManagerTraining>(combat);
			EngineHost.Frame();
			Enemy dummy = combat.LevelWaves[0].Enemies[0], last = combat.LevelWaves[1].Enemies[0];
			Assert.IsType<EnemyTraining>(dummy);
			Assert.False(scene.wavesUI.activeSelf);

			// The mentor greets: a tap on the tip moves it on, Skip ends the walk and shows the board
			// with a hand on the first swap.
			UILabel label = scene.master.transform.FindChild("Dialog").FindChild("Label").GetComponent<UILabel>();
			Assert.True(EngineHost.RunUntil(() => label.text.StartsWith("Greetings Knight"), 600));
			FingerGestures.SimulateTap(Camera.main.WorldToScreenPoint(scene.master.transform.FindChild("TutorialCollider").position));
			Assert.True(EngineHost.RunUntil(() => label.text.StartsWith("I'm your mentor"), 30));
			FellTheFirstDummy(scene);
			Assert.True(EngineHost.RunUntil(() => Done(TutorialsEnum.Healthbar), 900));

			for(int moves = 0; !last.isDead && moves < 60; moves++)
			{
				Assert.True(MoveMaking(0));
			}
			GameObject popup = null;
			Assert.True(EngineHost.RunUntil(() => (popup = GameObject.Find("TrainingWinPopup(Clone)")) != null, 300));
			Assert.Equal(1, user.GetLevelsUnlocked());
			List<JSONObject> saved = new JSONObject(System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "user")))["TutorialCompleted"].list;
			Assert.All(TrainingFlags, tutorial => Assert.Equal("True", saved[(int)tutorial].str));

			EngineHost.SceneBuilder = MapScene.Build;
			popup.SendMessage("onOKClick");
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map", 300));
			Assert.Equal(PlayingMode.Single, GameDirector.instance.playingMode);
		});
	}

	[Fact]
	public void ATrainingOfMoreThanFiftyMovesIsWonAsAShorterOneIs()
	{
		Host.Run(() => {
			GameScene scene = GameScene.Load(0, null, PlayingMode.Training);
			EngineHost.Frame();
			Enemy last = scene.Combat.LevelWaves[1].Enemies[0];
			FellTheFirstDummy(scene, 26);
			for(int moves = 0; !last.isDead && moves < 50; moves++)
			{
				Assert.True(MoveMaking(3) || MoveMaking(0));
			}
			Assert.True(BoardOperations.instance.difficultyManager.moves > 50);
			Assert.True(EngineHost.RunUntil(() => GameObject.Find("TrainingWinPopup(Clone)") != null, 300));
		});
	}

	[Fact]
	public void ASwipeWhileTheSceneMovesOnToTheSecondDummyIsIgnored()
	{
		Host.Run(() => {
			GameScene scene = GameScene.Load(0, null, PlayingMode.Training);
			DifficultyManager difficulty = BoardOperations.instance.difficultyManager;
			EngineHost.Frame();
			FellTheFirstDummy(scene);
			int[] counts = { difficulty.moves, difficulty.invalidMovesCount };

			// Swipes half a second into the scroll, and three and a half, as the health bar's tip shows.
			PlayingObject peg = Peg(3, 4);
			EngineHost.RunFrames(15);
			FingerGestures.RaiseFingerSwipe(0, Camera.main.WorldToScreenPoint(peg.transform.position), Direction.Down, 1f);
			EngineHost.RunFrames(90);
			Assert.True(scene.master.activeSelf);
			FingerGestures.RaiseFingerSwipe(0, Camera.main.WorldToScreenPoint(peg.transform.position), Direction.Down, 1f);
			Assert.True(EngineHost.RunUntil(() => BoardOperations.instance.IsBoardTouchEnabled, 300));
			Assert.Same(peg, Peg(3, 4));
			Assert.Equal(counts, new[] { difficulty.moves, difficulty.invalidMovesCount });

			// The second dummy stands ready: the training goes on and is won.
			Enemy last = scene.Combat.LevelWaves[1].Enemies[0];
			for(int moves = 0; !last.isDead && moves < 60; moves++)
			{
				Assert.True(MoveMaking(0));
			}
			Assert.True(EngineHost.RunUntil(() => GameObject.Find("TrainingWinPopup(Clone)") != null, 300));
		});
	}

	[Fact]
	public void LosingTheTrainingContinuesToTheMapWithLevelOneWhichSendsThePlayerBackToATrainingStartedAnew()
	{
		Host.Run(() => {
			GameScene scene = GameScene.Load(0, null, PlayingMode.Training);
			EngineHost.Frame();
			GameDirector.instance.userModel.SetTutorialCompleted(TutorialsEnum.Match4Reiterate);
			GameDirector.instance.userModel.SetTutorialCompleted(TutorialsEnum.RealEnemyIntro);
			// As CombatManager does once the hero falls (the dummies do him no harm).
			scene.Combat.HeroDied();
			Assert.True(scene.panelLose.activeSelf);

			EngineHost.SceneBuilder = CutScenes.Build;
			scene.attach.SendMessage("OnContinue");
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map", 300));
			Assert.Equal(1, GameDirector.instance.currentLevel);
			Assert.Equal(PlayingMode.Single, GameDirector.instance.playingMode);
			// With no level unlocked the Map takes the player back to the training, whose steps start
			// over: its flags are reset, the others kept.
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Game", 300));
			EngineHost.RunFrames(2);
			Assert.IsType<TrainingManager>(GameDirector.instance.GetManager());
			Assert.False(Done(TutorialsEnum.Match4Reiterate));
			Assert.True(Done(TutorialsEnum.RealEnemyIntro));
		});
	}

	[Fact]
	public void ReplayingTheTrainingFromLevelZeroOrTheCastleAsksFirstAndYesResetsItsFlagsBeforeItLoads()
	{
		Host.Run(() => {
			MapTests.OpenMap(1, 1, director => {
				foreach(TutorialsEnum tutorial in System.Enum.GetValues(typeof(TutorialsEnum)))
				{
					director.userModel.SetTutorialCompleted(tutorial);
				}
			});
			FingerGestures.SimulateTap(MapScene.ScreenPoint(GameObject.Find("LevelObject0Page1")));
			EngineHost.RunFrames(10);
			GenericPopupViewController popup = LivesScreens.Popup();
			Assert.Equal("PLAY TUTORIAL", popup._popupTitle.text);
			Assert.Equal(-8f, popup.transform.FindChild("TransparentOverlay").FindChild("transparentBlackOverlay").position.z);
			popup.SendMessage("OnCancelButtonClick");
			Assert.Null(LivesScreens.Popup());
			Assert.All(TrainingFlags, tutorial => Assert.True(Done(tutorial)));

			EngineHost.SceneBuilder = CutScenes.Build;
			FingerGestures.SimulateTap(MapScene.ScreenPoint(GameObject.Find("castle")));
			EngineHost.RunFrames(10);
			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			Assert.All(TrainingFlags, tutorial => Assert.False(Done(tutorial)));
			Assert.True(Done(TutorialsEnum.RealEnemyIntro));
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Game", 300));
			EngineHost.RunFrames(2);
			Assert.IsType<TrainingManager>(GameDirector.instance.GetManager());
			Assert.Equal(1, GameDirector.instance.currentHero);
		});
	}
}
