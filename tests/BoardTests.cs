using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Direction = FingerGestures.SwipeDirection;

/// <summary>
/// The match-3 board in a real fight. The board's objects are those tests/GameScene.cs builds: its
/// BuildBoard was filled in for these tests (column places, seven-row level structure, peg
/// prefabs, "ScoreTip"). A layout given as rows (row 0 on top, one colour digit per column) is
/// put where LevelStructure puts a level file's, with no colour offset.
/// </summary>
public class BoardTests
{
	static GameScene StartLevel(int level, string layout = null, TutorialsEnum? tutorialLeft = null, Action beforeFill = null, int hero = 1)
	{
		GameScene.Load(level, user => {
			GameDirector.instance.currentHero = hero;
			foreach(TutorialsEnum tutorial in Enum.GetValues(typeof(TutorialsEnum)))
			{
				if(tutorial != tutorialLeft)
				{
					user.SetTutorialCompleted(tutorial);
				}
			}
		});
		// A frame for LevelStructure.Start, which reads the level's file.
		EngineHost.Frame();
		if(layout != null)
		{
			string[] rows = layout.Split(' ');
			ColumnStructure[] columns = LevelStructure.instance.GetComponentsInChildren<ColumnStructure>();
			for(int column = 0; column < 6; column++)
			{
				for(int row = 0; row < 7; row++)
				{
					columns[column].itemAvailability[row] = rows[row][column] - '0';
				}
			}
			LevelStructure.instance.constantOffset = 0;
		}
		if(beforeFill != null)
		{
			beforeFill();
		}
		Assert.True(EngineHost.RunUntil(() => ColumnsManager.instance.ColumnPopulationDone, 900), "the board did not fill");
		// Enemies that a long cascade cannot kill, so that every move ends with their turn.
		foreach(Enemy enemy in GameScene.Last.Combat.LevelWaves.SelectMany(wave => wave.Enemies))
		{
			enemy.currentHealth = enemy.enemyModel.totalHealth *= 100f;
		}
		return GameScene.Last;
	}

	static PlayingObject Peg(int column, int row)
	{
		return ColumnsManager.instance.PegAt(column, row);
	}

	static IEnumerable<PlayingObject> Pegs()
	{
		return ColumnsManager.instance.gameColumns.SelectMany(column => column.playingObjectsScriptList.Cast<PlayingObject>()).ToList();
	}

	static SwapSpecialObjects SwapSpecial { get { return SwapTwoObject.instance.GetComponent<SwapSpecialObjects>(); } }

	/// <summary>
	/// Swipes the peg as a player does, then runs until the board takes touches again and the turn
	/// is over.
	/// </summary>
	static void Move(PlayingObject peg, Direction direction)
	{
		Swipe(peg, direction);
		EndTurn();
	}

	static void Swipe(PlayingObject peg, Direction direction)
	{
		// The greyout's collider takes touches until it has faded out.
		Assert.True(EngineHost.RunUntil(() => BoardOperations.instance.IsBoardTouchEnabled && !GameScene.Last.Combat.transparentOverlay.activeSelf, 900), "the board is busy");
		FingerGestures.RaiseFingerSwipe(0, Camera.main.WorldToScreenPoint(peg.transform.position), direction, 1f);
		Assert.False(BoardOperations.instance.IsBoardTouchEnabled);
	}

	static void EndTurn()
	{
		Assert.True(EngineHost.RunUntil(() => BoardOperations.instance.IsBoardTouchEnabled, 900), "the board did not settle");
		Assert.True(EngineHost.RunUntil(() => SwapSpecial.callNow, 900), "the turn did not end");
	}

	/// <summary>
	/// The board at rest: every column full, every peg in its place, no line left.
	/// </summary>
	static void AssertBoardSettled()
	{
		foreach(ColumnScript column in ColumnsManager.instance.gameColumns)
		{
			Assert.Equal(7, column.playingObjectsScriptList.Count);
			for(int row = 0; row < 7; row++)
			{
				PlayingObject peg = Peg(column.columnIndex, row);
				Assert.False(peg == null || peg.isDestroyed);
				Assert.Equal(row, peg.indexInColumn);
				Assert.Same(column, peg.myColumnScript);
				Assert.Equal(new Vector3(column.transform.position.x, 1f - row, 0f), peg.transform.position);
			}
		}
		Assert.DoesNotContain(Pegs(), peg => peg.CheckIfCanBrustNewlyAddedExcludeNew(BurstType.Burst3Excluded));
	}

	[Fact]
	public void TheBoardFillsFromTheLevelFileElseRandomlyWithoutLinesAndStopsRetryingWhenLinesCannotBeAvoided()
	{
		// Level 2's file: colours, its columns reversed, shifted by the level's offset; its tutorial
		// swap makes an L of five, which leaves a blast peg. The file ending in a newline, as text
		// files often do, fills the board alike.
		string shipped = Resources.rootPath, ending = Host.NewFolder();
		foreach(string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(ending, Path.GetRelativePath(shipped, file))));
			File.Copy(file, Path.Combine(ending, Path.GetRelativePath(shipped, file)));
		}
		File.AppendAllText(Path.Combine(ending, "Level2.txt"), "\n");
		try
		{
			foreach(string root in new[] { shipped, ending })
			{
				Resources.rootPath = root;
				Host.Run(() => {
					StartLevel(2);
					string[] file = Resources.Load<TextAsset>("Level2").text.Split('\n');
					for(int column = 0; column < 6; column++)
					{
						for(int row = 0; row < 7; row++)
						{
							int colour = int.Parse(file[row].Split(',')[5 - column]);
							Assert.Equal((colour - 1 + LevelStructure.instance.constantOffset) % 6 + 1, Peg(column, row).GetColour());
						}
					}
					Swipe(Peg(4, 1), Direction.Left);
					Assert.True(EngineHost.RunUntil(() => Pegs().Any(peg => peg.objectType == ObjectType.Blast), 300));
				});
			}
		}
		finally
		{
			Resources.rootPath = null;
		}
		Host.Run(() => {
			StartLevel(3);
			AssertBoardSettled();
		});
		// With two colours the free cell (2,2), between a pair of each, makes a line whatever it
		// gets: the fill gives up after its tries and leaves it in one.
		Host.Run(() => {
			StartLevel(3, "122122 212211 110121 221212 221221 112112 112121", null,
				() => GameScenePrefabs.instance.playingObjectPrefabs = GameScenePrefabs.instance.playingObjectPrefabs.Take(2).ToArray());
			Assert.Equal(42, Pegs().Count());
			Assert.True(Peg(2, 2).CheckIfCanBrustNewlyAddedExcludeNew(BurstType.Burst3Excluded));
		});
	}

	[Fact]
	public void ABoardWithNoMoveLeftByTheFirstFillOrARefillIsRecolouredUntilItHasOneAndTheFightCanBeWon()
	{
		// A layout in which no swap makes a line: its pegs take new colours before the board is given.
		Host.Run(() => {
			string layout = "123456 456123 123456 456123 123456 456123 123456";
			StartLevel(3, layout);
			Assert.Contains(Pegs(), peg => peg.GetColour() != layout.Split(' ')[peg.indexInColumn][peg.myColumnScript.columnIndex] - '0');
			Assert.True(TrainingTests.MoveMaking(0));
		});
		// With this seed a refill on level 3's second wave leaves no line to make: pegs leave the
		// board without bursting.
		Host.Run(() => {
			UnityEngine.Random.seed = 13;
			CombatManager combat = CombatTests.StartLevel(3).Combat;
			bool recoloured = false;
			while(combat.CurrentWaveIndex < combat.LevelWaves.Count)
			{
				List<PlayingObject> before = Pegs().ToList();
				Assert.True(TrainingTests.MoveMaking(0), "no line to make");
				recoloured |= before.Any(peg => peg == null && !peg.isBurstEffectPlayed);
			}
			Assert.True(recoloured);
		});
	}

	[Fact]
	public void ASwapThatMakesALineBurstsItTheHeroAttacksTheColumnsRefillAndTheTurnEnds()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(1);
			Enemy goblin = scene.Combat.LevelWaves[0].Enemies[0];
			Hero hero = scene.Combat.Hero;
			// Level1's layout: the peg below (4,1) completes row 1 from column 2.
			PlayingObject[] line = { Peg(2, 1), Peg(3, 1), Peg(4, 2) };
			Swipe(Peg(4, 2), Direction.Up);
			// The score merges into the total: the damage icon pulses and settles back as the total does.
			Assert.True(EngineHost.RunUntil(() => scene.Manager.damage != null && scene.Manager.damage.transform.localScale == new Vector3(.8f, .8f, 1f), 300));
			EndTurn();

			Assert.All(line, peg => Assert.True(peg.isDestroyed && peg == null));
			Assert.Equal(3, hero.itemPoppingSequence[0][0].count);
			Assert.Equal(ObjectType.None, hero.itemPoppingSequence[0][0].objectType);
			Assert.Equal(1, BoardOperations.instance.difficultyManager.moves);
			Assert.True(goblin.currentHealth < goblin.enemyModel.totalHealth);
			Assert.True(hero.currentHealth < hero.heroModel.totalHealth);
			AssertBoardSettled();
			// A regular level: no blocker is cast at the turn's end.
			EngineHost.RunFrames(150);
			Assert.DoesNotContain(Pegs(), peg => peg.objectType >= ObjectType.Disabled);
		});
	}

	/// <summary>
	/// The difficulty curves hold 50 moves of a wave (MAX_CURVE_ARRAY_SIZE); a wave fought longer
	/// goes on, and is won.
	/// </summary>
	[Fact]
	public void AWaveFoughtOverFiftyMovesGoesOnAndIsWon()
	{
		Host.Run(() => {
			CombatTests.GiveLevelOneWave(",\"Enemy2\":\"2.1\"");
			GameScene scene = StartLevel(1);
			CombatManager combat = scene.Combat;
			combat.Hero.currentHealth = combat.Hero.heroModel.totalHealth = 100000;
			for(int move = 0; move < 52; move++)
			{
				Assert.True(TrainingTests.MoveMaking(0), "no line to make");
			}
			Assert.Equal(52, BoardOperations.instance.difficultyManager.metaMoves);
			// The goblin falls, the orc comes forward; then the orc falls.
			foreach(Enemy enemy in combat.LevelWaves[0].Enemies)
			{
				Assert.True(EngineHost.RunUntil(() => !combat.transparentOverlay.activeSelf, 600));
				enemy.currentHealth = 1f;
				CombatTests.Match(scene, 3);
				Assert.True(EngineHost.RunUntil(() => enemy.isDead, 300));
			}
			CombatTests.WaitFor("WinPopUp(Clone)", 600);
		});
	}

	[Fact]
	public void ASwipeWhileTheEnemiesHitBackIsIgnored()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(1);
			Enemy goblin = scene.Combat.LevelWaves[0].Enemies[0];
			DifficultyManager difficulty = BoardOperations.instance.difficultyManager;
			// Level1's line; then, while the goblin strikes back, a swipe that, taken, would count as a
			// move or an invalid move.
			Swipe(Peg(4, 2), Direction.Up);
			Assert.True(EngineHost.RunUntil(() => goblin.lwf.CurrentClip == "Attack", 600));
			PlayingObject peg = Peg(0, 0);
			FingerGestures.RaiseFingerSwipe(0, Camera.main.WorldToScreenPoint(peg.transform.position), Direction.Down, 1f);
			EndTurn();
			EngineHost.RunFrames(60);
			Assert.Same(peg, Peg(0, 0));
			Assert.Equal(1, difficulty.moves);
			Assert.Equal(0, difficulty.invalidMovesCount);
		});
	}

	[Fact]
	public void ASwapThatMakesNoLineIsTradedBackAndCountedAsAnInvalidMove()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(1, null, TutorialsEnum.InvalidMoves);
			DifficultyManager difficulty = BoardOperations.instance.difficultyManager;
			float chance = difficulty.currentWinningChance;
			PlayingObject first = Peg(0, 0), second = Peg(0, 1);
			Move(first, Direction.Down);

			Assert.Same(first, Peg(0, 0));
			Assert.Same(second, Peg(0, 1));
			AssertBoardSettled();
			Assert.Equal(1, difficulty.invalidMovesCount);
			Assert.Equal(chance, difficulty.currentWinningChance);
			Assert.Equal(0, difficulty.moves);
			Assert.Equal(scene.Combat.Hero.heroModel.totalHealth, scene.Combat.Hero.currentHealth);
			// The turn ended without a fight: the level's invalid-move tutorial shows.
			Assert.True(scene.master.activeSelf);

			Move(Peg(0, 6), Direction.Right);
			Assert.Equal(2, difficulty.invalidMovesCount);
			BalancingKnobs knobs = GameDirector.instance.networkManager.metaManager.BalancingKnobs;
			Assert.Equal(chance - knobs.InvalidMovePenaltyFactor * knobs.HardLevelThreshold, difficulty.currentWinningChance, 4);
		});
	}

	static PlayingObject Peg(string cell)
	{
		return Peg(cell[0] - '0', cell[1] - '0');
	}

	static Direction DirectionOf(char letter)
	{
		return letter == 'U' ? Direction.Up : letter == 'D' ? Direction.Down : letter == 'L' ? Direction.Left : Direction.Right;
	}

	/// <summary>
	/// A first swipe ("cell, direction") makes lines that leave the special pegs (type letter and
	/// cell, once the columns have refilled); a second swipe bursts one and destroys exactly the
	/// pegs at the cells given, before the swipe ("*": the universal and every peg of the colour it
	/// was traded with).
	/// </summary>
	[Theory]
	[InlineData("364526 621622 353154 612146 415536 341632 112156", "25D", "H26", "26L", "06 16 26 36 46 56 14 15")]
	[InlineData("622116 564653 522654 153446 166313 215145 161132", "15L", "V06", "06R", "06 10 11 12 13 14 15 26 36")]
	[InlineData("346325 614613 615322 435136 356152 611213 464611", "45L", "B35", "35D", "25 26 35 36 45 46 56")]
	[InlineData("146546 612413 624545 511433 414256 161214 112116", "25D", "U26", "26U", "*")]
	[InlineData("246152 445232 624314 561212 661231 632166 541256", "25R", "V26 V36", "26R", "26 36")]
	public void LinesOfFourAndFiveLeaveSpecialPegsAndBurstingOneDestroysWhatItsTypeSays(string layout, string makeSwipe, string specials, string burstSwipe, string destroyed)
	{
		Host.Run(() => {
			StartLevel(3, layout);
			Move(Peg(makeSwipe), DirectionOf(makeSwipe[2]));
			foreach(string special in specials.Split(' '))
			{
				Assert.Equal(special[0], Peg(special.Substring(1)).objectType.ToString()[0]);
			}

			List<PlayingObject> before = Pegs().ToList();
			int colour = Peg(burstSwipe).adjacentItems[2].GetColour();
			List<PlayingObject> expected = destroyed == "*" ? before.Where(peg => peg.GetColour() == colour || peg.objectType == ObjectType.Universal).ToList()
				: destroyed.Split(' ').Select(Peg).ToList();
			Swipe(Peg(burstSwipe), DirectionOf(burstSwipe[2]));
			// The refill takes the burst pegs off the board at once, before any line the fall makes.
			Assert.True(EngineHost.RunUntil(() => expected[0].isDestroyed, 300));
			Assert.Equal(expected.OrderBy(peg => peg.GetInstanceID()), before.Where(peg => peg.isDestroyed).OrderBy(peg => peg.GetInstanceID()));
			EndTurn();
			AssertBoardSettled();
		});
	}

	[Fact]
	public void OnLevelThreeTheMentorPointsAtTwoLinePegsWhoseSwapCastsLightningBoltAndItsTipMarksTheTutorialDone()
	{
		Host.Run(() => {
			// A seed whose refill after the pair makes no line: the hero would attack first, and the
			// bolt's tip shows only while no move has been fought.
			UnityEngine.Random.seed = 1;
			GameScene scene = StartLevel(3, null, TutorialsEnum.LightningBolt);
			UILabel mentor = scene.master.transform.FindChild("Dialog").FindChild("Label").GetComponent<UILabel>();
			Assert.True(EngineHost.RunUntil(() => mentor.text == "You can match two special pegs to summon magical powers.", 300));
			GameObject hand = null;
			Assert.True(EngineHost.RunUntil(() => (hand = GameObject.Find("hand(Clone)")) != null, 600));
			PlayingObject first = Peg(3, 2), second = Peg(2, 2);
			Assert.Equal(first.transform.position, hand.transform.position);
			Assert.True(EngineHost.RunUntil(() => hand.transform.position == second.transform.position, 60));
			Assert.All(new[] { first, second }, peg => Assert.Contains(peg.objectType, new[] { ObjectType.Horizontal, ObjectType.Vertical }));

			Enemy orc = scene.Combat.LevelWaves[0].Enemies[0], shaman = scene.Combat.LevelWaves[0].Enemies[1];
			Move(first, Direction.Left);
			Assert.True(first.isDestroyed && second.isDestroyed);
			Assert.True(EngineHost.RunUntil(() => mentor.text == "Try other combinations for powerful effects.", 600));
			BalancingKnobs knobs = GameDirector.instance.networkManager.metaManager.BalancingKnobs;
			Assert.Equal(orc.enemyModel.totalHealth - CombatTests.SpellHit(scene, knobs.LightningBoltDamage, orc), orc.currentHealth, 2);
			Assert.Equal(shaman.enemyModel.totalHealth, shaman.currentHealth);
			Assert.Equal(0, BoardOperations.instance.difficultyManager.moves);
			Assert.True(EngineHost.RunUntil(() => !scene.master.activeSelf, 300));
			List<JSONObject> saved = new JSONObject(File.ReadAllText(Path.Combine(Application.persistentDataPath, "user")))["TutorialCompleted"].list;
			Assert.Equal("True", saved[(int)TutorialsEnum.LightningBolt].str);
		});
	}

	/// <summary>
	/// A board with no line where bursting (2,2) and (3,2) lets no line fall, and the two new pegs
	/// make one only in one colour of 36; (5,5) and (5,6) have the same colour.
	/// </summary>
	const string PairLayout = "346442 553634 341334 324116 542312 414553 241243";

	/// <summary>
	/// Makes the layout's cells given special pegs of the type and of their colour, as a level file
	/// does.
	/// </summary>
	static Action Specials(ObjectType type, params string[] cells)
	{
		return () => {
			foreach(string cell in cells)
			{
				LevelStructure.instance.GetComponentsInChildren<ColumnStructure>()[cell[0] - '0'].itemAvailability[cell[1] - '0'] += 10 * (int)type;
			}
		};
	}

	[Fact]
	public void TwoBlastPegsTradedSummonWildBoarsThatHurtEveryEnemyOnceWhileTheLaterTurnsCastNothing()
	{
		Host.Run(() => {
			// A seed whose new pegs miss PairLayout's one colour that makes a line.
			UnityEngine.Random.seed = 1;
			GameScene scene = StartLevel(3, PairLayout, null, Specials(ObjectType.Blast, "22", "32"));
			List<Enemy> enemies = scene.Combat.LevelWaves[0].Enemies;
			Move(Peg(3, 2), Direction.Left);
			Assert.True(EngineHost.RunUntil(() => enemies.All(enemy => enemy.currentHealth < enemy.enemyModel.totalHealth), 600));
			BalancingKnobs knobs = GameDirector.instance.networkManager.metaManager.BalancingKnobs;
			Assert.All(enemies, enemy => Assert.Equal(enemy.enemyModel.totalHealth - CombatTests.SpellHit(scene, knobs.BoarsDamage, enemy), enemy.currentHealth, 2));

			// Two pegs of one colour traded: no line, and the turn ends with nothing cast.
			Move(Peg(5, 5), Direction.Down);
			EngineHost.RunFrames(300);
			Assert.All(enemies, enemy => Assert.Equal(enemy.enemyModel.totalHealth - CombatTests.SpellHit(scene, knobs.BoarsDamage, enemy), enemy.currentHealth, 2));
		});
	}

	[Fact]
	public void APowerCastAfterTheEnemiesTurnTakesNoSwipeUntilItHasPlayed()
	{
		Host.Run(() => {
			// PairLayout with (1,2) of (0,2)'s colour: bursting the pair drops (2,1) into a line with them.
			GameScene scene = StartLevel(3, "346442 553634 331334 324116 542312 414553 241243", null, Specials(ObjectType.Blast, "22", "32"));
			DifficultyManager difficulty = BoardOperations.instance.difficultyManager;
			List<Enemy> enemies = scene.Combat.LevelWaves[0].Enemies;
			Move(Peg(3, 2), Direction.Left);
			int[] counts = { difficulty.moves, difficulty.invalidMovesCount };
			Assert.Equal(1, counts[0]);
			float[] health = enemies.Select(enemy => enemy.currentHealth).ToArray();

			// The enemies have hit back and the boars run: the board takes no swipe.
			EngineHost.RunFrames(10);
			PlayingObject peg = Peg(0, 6);
			FingerGestures.RaiseFingerSwipe(0, Camera.main.WorldToScreenPoint(peg.transform.position), Direction.Right, 1f);
			Assert.True(EngineHost.RunUntil(() => enemies.All(enemy => enemy.currentHealth < health[enemies.IndexOf(enemy)]), 600));
			Assert.Same(peg, Peg(0, 6));
			Assert.Equal(counts, new[] { difficulty.moves, difficulty.invalidMovesCount });
			// Once they have, it does.
			Swipe(peg, Direction.Right);
		});
	}

	[Fact]
	public void TheMagesBlowOfSevenPegsOrMoreStrikesEveryEnemyWithMegaLightningAndTheTurnGoesOn()
	{
		Host.Run(() => {
			CombatTests.GiveLevelOneWave(",\"Enemy2\":\"2.1\",\"Enemy3\":\"3.1\"");
			// PairLayout's (2,2) traded up makes a line with (3,2), here a vertical peg that bursts its
			// column too: eight pegs.
			GameScene scene = StartLevel(1, PairLayout, null, Specials(ObjectType.Vertical, "32"), 2);
			List<Enemy> enemies = scene.Combat.LevelWaves[0].Enemies;
			Move(Peg(2, 2), Direction.Up);
			Assert.True(scene.Combat.Hero.lastNoOfItemsPopped > 6);
			Assert.All(enemies, enemy => Assert.True(enemy.currentHealth < enemy.enemyModel.totalHealth));
		});
	}

	/// <summary>
	/// Level 1 with three enemies at their last health point, the orc with orcHits of a spirits hit;
	/// the spirits hit each enemy once. With none, the goblin's hit spills over and fells the others:
	/// the wave ends inside that hit. With half, the orc outlives the spill and falls to its own hit,
	/// which waited for its hurt clip.
	/// </summary>
	[Theory]
	[InlineData(0f)]
	[InlineData(0.5f)]
	public void APowerThatClearsTheLastWaveEndsInTheWin(float orcHits)
	{
		Host.Run(() => {
			CombatTests.GiveLevelOneWave(",\"Enemy2\":\"2.1\",\"Enemy3\":\"3.1\"");
			// A seed whose new pegs miss PairLayout's one colour that makes a line.
			UnityEngine.Random.seed = 1;
			GameScene scene = StartLevel(1, PairLayout, null, Specials(ObjectType.Universal, "22", "32"));
			List<Enemy> enemies = scene.Combat.LevelWaves[0].Enemies;
			Assert.Equal(3, enemies.Count);
			foreach(Enemy enemy in enemies)
			{
				enemy.currentHealth = 1f;
			}
			enemies[1].currentHealth = Mathf.Max(1f, CombatTests.SpellHit(scene, GameDirector.instance.networkManager.metaManager.BalancingKnobs.EarthenSpiritsDamage, enemies[1]) * orcHits);
			Move(Peg(3, 2), Direction.Left);
			CombatTests.WaitFor("WinPopUp(Clone)", 600);
			Assert.Equal(0, BoardOperations.instance.difficultyManager.moves);
			Assert.All(enemies, enemy => Assert.True(enemy.isDead));
			Assert.Equal(2, GameDirector.instance.userModel.GetLevelsUnlocked());
			// The hits and the dying enemies' callbacks left over run out.
			EngineHost.RunFrames(300);
		});
	}

	/// <summary>
	/// A board on level 3 whose first possible move (scanning column by column) trades (0,1) with
	/// (0,2): the blockers aim at those pegs.
	/// </summary>
	const string BlockerLayout = "214251 665363 116534 661652 626563 362546 225435";

	[Fact]
	public void OnABlockingLevelTheEnemyCastsABlockerWhenTheTurnEnds()
	{
		Host.Run(() => {
			string meta = Resources.Load<TextAsset>("meta").text.Replace("\"LevelType\":\"0\"", "\"LevelType\":\"1\"");
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "meta"), meta);
			GameScene scene = StartLevel(3, BlockerLayout);
			Assert.Equal(LevelType.Blocking, scene.Combat.LevelWaves[0].levelType);
			Swipe(Peg("01"), Direction.Down);
			Assert.True(EngineHost.RunUntil(() => scene.Combat.transparentOverlay.activeSelf, 900), "the hero did not attack");
			List<PlayingObject> board = Pegs().ToList();
			Assert.False(SwapSpecial.callNow);

			Assert.True(EngineHost.RunUntil(() => SwapSpecial.callNow, 900), "the turn did not end");
			// Disabled, haunted or thugged, or two pegs traded.
			Assert.True(EngineHost.RunUntil(() => Pegs().Any(peg => peg.objectType >= ObjectType.Disabled) || !Pegs().SequenceEqual(board), 300));
			Assert.True(EngineHost.RunUntil(() => BoardOperations.instance.IsBoardTouchEnabled, 300));
		});
	}

	/// <summary>
	/// Casts a blocker, checks that it lands on the peg at target, then bursts that peg with the
	/// swipe given.
	/// </summary>
	static PlayingObject BlockAndBurst(Func<BlockersManager, bool> cast, ObjectType blocked, Sprite[] sprites, string target, string swipe)
	{
		PlayingObject peg = Peg(target);
		int colour = peg.GetColour();
		Assert.True(cast(BoardOperations.instance.blockersManager));
		Assert.True(EngineHost.RunUntil(() => peg.objectType == blocked && BoardOperations.instance.IsBoardTouchEnabled, 600));
		Assert.Same(sprites[colour - 1], peg.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite);
		Assert.Same(peg, Peg(target));
		Move(Peg(swipe), DirectionOf(swipe[2]));
		Assert.True(peg.isDestroyed);
		AssertBoardSettled();
		return peg;
	}

	[Fact]
	public void ADisabledPegCannotMoveAndBurstsInALineAsADisableBlocker()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(3, BlockerLayout);
			Enemy orc = scene.Combat.LevelWaves[0].Enemies[0];
			PlayingObject peg = Peg("02");
			Assert.True(BoardOperations.instance.blockersManager.randomlyDisablePeg());
			Assert.True(EngineHost.RunUntil(() => peg.objectType == ObjectType.Disabled && BoardOperations.instance.IsBoardTouchEnabled, 600));
			FingerGestures.RaiseFingerSwipe(0, Camera.main.WorldToScreenPoint(peg.transform.position), Direction.Up, 1f);
			EngineHost.RunFrames(30);
			Assert.Same(peg, Peg("02"));

			BlockAndBurst(blockers => true, ObjectType.Disabled, scene.prefabs.disabledSprites, "02", "22D");
			Assert.Contains(GameEnums.Options.BlockerBurstType.Disable, BoardOperations.instance.pegDestroyer.blockersBurstCount);
			Assert.True(orc.currentHealth < orc.enemyModel.totalHealth);
		});
	}

	/// <summary>
	/// Level 3 with the orc a boss, alone on the first wave or beside the shaman: a Disabled peg
	/// burst in a line makes it play its spell-fail animation, and the hero attacks once it has.
	/// </summary>
	[Theory]
	[InlineData(",\"Enemy2\":\"3.1\"")]
	[InlineData("")]
	public void ADisabledPegBurstBeforeABossMakesTheHeroAttackOnceItsSpellFailHasPlayed(string shaman)
	{
		Host.Run(() => {
			string wave = "\"LevelNumber\":\"3\",\"WaveNumber\":\"1\",\"Enemy1\":\"2.1\"";
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "meta"), Resources.Load<TextAsset>("meta").text.Replace(wave + ",\"Enemy2\":\"3.1\"", wave + shaman));
			GameScene scene = StartLevel(3, BlockerLayout);
			Enemy boss = scene.Combat.LevelWaves[0].Enemies[0];
			boss.enemyModel.codeName = "OrcBoss";
			Assert.True(BoardOperations.instance.blockersManager.randomlyDisablePeg());
			Assert.True(EngineHost.RunUntil(() => Peg("02").objectType == ObjectType.Disabled && BoardOperations.instance.IsBoardTouchEnabled, 600));
			int heroClips = scene.Combat.Hero.lwf.playedClips.Count;
			Swipe(Peg("22"), Direction.Down);
			Assert.True(EngineHost.RunUntil(() => scene.Combat.Hero.lwf.playedClips.Count > heroClips, 600), "the hero did not attack");
			Assert.Contains("SpellFail", boss.lwf.playedClips);
			Assert.NotEqual("SpellFail", boss.lwf.CurrentClip);
			EndTurn();
			Assert.True(boss.currentHealth < boss.enemyModel.totalHealth);
		});
	}

	[Fact]
	public void AHauntedPegBurstInALineHurtsTheHero()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(3, BlockerLayout);
			Hero hero = scene.Combat.Hero;
			PlayingObject peg = Peg("01");
			Assert.True(BoardOperations.instance.blockersManager.randomlyHauntPeg());
			Assert.True(EngineHost.RunUntil(() => peg.transform.FindChild("MovesLeftHaunted(Clone)") != null, 600));
			Assert.Equal("4", peg.transform.FindChild("MovesLeftHaunted(Clone)").GetChild(0).GetComponent<UILabel>().text);

			Swipe(peg, Direction.Down);
			float haunt = GameDirector.instance.gameConstants.HAUNT_PEG_DAMAGE * hero.heroModel.baseDamage;
			Assert.True(EngineHost.RunUntil(() => hero.currentHealth == hero.heroModel.totalHealth - haunt, 600));
			EndTurn();
			Assert.True(peg.isDestroyed);
			Assert.Contains(GameEnums.Options.BlockerBurstType.Haunt, BoardOperations.instance.pegDestroyer.blockersBurstCount);
		});
	}

	[Fact]
	public void AThuggedPegBurstInALineIsDefused()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(3, BlockerLayout);
			BlockAndBurst(blockers => blockers.randomlyThugPeg(), ObjectType.Thugged, scene.prefabs.thugSprites, "02", "22D");
		});
	}

	/// <summary>
	/// Level 3's board takes casts of a disable then three thugs, twice: each cast said done blocks
	/// one more peg, a thug the one BoardOperations aims at; on the second round, the first peg that
	/// has no move is one already blocked.
	/// </summary>
	[Fact]
	public void EachThugSaidDoneBlocksThePegAimedAt()
	{
		Host.Run(() => {
			StartLevel(3);
			BlockersManager blockers = BoardOperations.instance.blockersManager;
			for(int cast = 0; cast < 8; cast++)
			{
				List<PlayingObject> blocked = Pegs().Where(peg => peg.objectType >= ObjectType.Disabled).ToList();
				bool done = cast % 4 == 0 ? blockers.randomlyDisablePeg() : blockers.randomlyThugPeg();
				Assert.True(EngineHost.RunUntil(() => BoardOperations.instance.IsBoardTouchEnabled, 600));
				EngineHost.RunFrames(100);
				List<PlayingObject> added = Pegs().Where(peg => peg.objectType >= ObjectType.Disabled).Except(blocked).ToList();
				Assert.Equal(done ? 1 : 0, added.Count);
				Assert.True(!done || cast % 4 == 0 || added[0] == BoardOperations.instance.PlayingObjectToDisableOrThug);
			}
		});
	}

	static UILabel MovesLeft(PlayingObject peg)
	{
		Transform counter = peg.transform.FindChild("MovesLeftHaunted(Clone)");
		return counter == null ? null : counter.GetChild(0).GetComponent<UILabel>();
	}

	/// <summary>
	/// Turns fought with no swipe (CombatTests.Match): a haunted or thugged peg shows its moves
	/// left and is freed after four; cast on it again, it counts four anew.
	/// </summary>
	[Fact]
	public void AHauntedOrThuggedPegCountsItsMovesAndCastAgainOnceFreedCountsThemAnew()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(3, BlockerLayout);
			int turns = 0;
			foreach(Func<BlockersManager, bool> cast in new Func<BlockersManager, bool>[] { blockers => blockers.randomlyHauntPeg(), blockers => blockers.randomlyThugPeg() })
			{
				PlayingObject peg = null;
				for(int round = 0; round < 2; round++)
				{
					// Health enough for sixteen turns.
					scene.Combat.Hero.currentHealth = scene.Combat.Hero.heroModel.totalHealth;
					Assert.True(cast(BoardOperations.instance.blockersManager));
					Assert.True(EngineHost.RunUntil(() => Pegs().Any(p => MovesLeft(p) != null) && BoardOperations.instance.IsBoardTouchEnabled, 600));
					PlayingObject blocked = Pegs().Single(p => MovesLeft(p) != null);
					Assert.True(peg == null || peg == blocked);
					peg = blocked;
					for(int left = 3; left >= 0; left--)
					{
						Assert.Equal((left + 1).ToString(), MovesLeft(peg).text);
						CombatTests.Match(scene, 3);
						turns++;
						Assert.True(EngineHost.RunUntil(() => BoardOperations.instance.difficultyManager.moves == turns && !scene.Combat.transparentOverlay.activeSelf, 600));
						EngineHost.RunFrames(2);
					}
					Assert.Null(MovesLeft(peg));
					Assert.Equal(ObjectType.None, peg.objectType);
				}
			}
		});
	}

	[Fact]
	public void TheSwapBlockerTradesAPegOfEachHalfThatHaveMovesWithoutMakingALine()
	{
		Host.Run(() => {
			StartLevel(3, BlockerLayout);
			List<PlayingObject> board = Pegs().ToList();
			Assert.True(BoardOperations.instance.blockersManager.randomlySwapPegs(1));
			Assert.True(EngineHost.RunUntil(() => !Pegs().SequenceEqual(board) && BoardOperations.instance.IsBoardTouchEnabled, 600));
			EngineHost.RunFrames(30);
			List<PlayingObject> moved = Pegs().Where((peg, i) => peg != board[i]).ToList();
			Assert.Equal(2, moved.Count);
			Assert.True(moved[0].myColumnScript.columnIndex < 3 && moved[1].myColumnScript.columnIndex >= 3);
			Assert.NotEqual(moved[0].GetColour(), moved[1].GetColour());
			AssertBoardSettled();
		});
	}
}
