using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
	/// <summary>
	/// A Single fight on level with every tutorial done but the armoury one (they point at board
	/// pegs), run until the cut scene is over and the board is filled.
	/// </summary>
	internal static GameScene StartLevel(int level, System.Action<UserModel> setUp = null)
	{
		GameScene scene = GameScene.Load(level, user => {
			foreach(TutorialsEnum tutorial in System.Enum.GetValues(typeof(TutorialsEnum)))
			{
				if(tutorial != TutorialsEnum.Inventory)
				{
					user.SetTutorialCompleted(tutorial);
				}
			}
			if(setUp != null)
			{
				setUp(user);
			}
		});
		Assert.True(EngineHost.RunUntil(() => ColumnsManager.instance.ColumnPopulationDone, 900), "the board did not fill");
		return scene;
	}

	/// <summary>
	/// A match of count pegs as the board reports it, then PegDestroyer's attack entry.
	/// </summary>
	internal static void Match(GameScene scene, int count)
	{
		scene.Combat.Hero.itemPoppingSequence = new List<List<BurstedPegs>> { new List<BurstedPegs> { new BurstedPegs(count, ObjectType.None) } };
		scene.Manager.totalDamage = count;
		PegDestroyer pegDestroyer = BoardOperations.instance.pegDestroyer;
		pegDestroyer.StartCoroutine(pegDestroyer.HeroAttack());
	}

	/// <summary>
	/// The fewest matched pegs whose hit kills the enemy (a peg deals a third of the base damage).
	/// </summary>
	static int PegsToKill(GameScene scene, Enemy enemy)
	{
		Hero hero = scene.Combat.Hero;
		float perPeg = hero.heroModel.baseDamage / 3f * GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[(int)hero.heroModel.heroType, (int)enemy.enemyModel.enemyType];
		return Mathf.Max(3, Mathf.CeilToInt(enemy.currentHealth / perPeg));
	}

	static Enemy EnemyOf(GameScene scene, int wave, int index)
	{
		return scene.Combat.LevelWaves[wave].Enemies[index];
	}

	[Fact]
	public void PlayALevelHeroAndEnemiesTradeBlowsTapSelectsAndClearedWaveLeadsToTheNext()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(2, u => { u.SetEquippedArmorUpgradeID(151, 1); u.SetEquippedSwordUpgradeID(102, 1); });
			UserModel user = GameDirector.instance.userModel;
			Assert.Equal(4, user.GetLivesRemaining());
			Assert.IsType<SingleplayManager>(scene.Manager);
			Assert.Same(scene.attach.transform, scene.Manager.transform.parent);
			CombatManager combat = scene.Combat;
			Assert.Equal(new[] { "Goblin", "Orc" }, combat.LevelWaves[0].Enemies.Select(e => e.enemyModel.codeName));
			Assert.Equal("Orc", EnemyOf(scene, 1, 0).enemyModel.codeName);
			// Base values, the gains of the two unlocked levels and the equipped armour (151: 10) and sword (102: 4).
			HeroModel knight = GameDirector.instance.networkManager.metaManager.GetHeroWithHeroId(1);
			Assert.Equal(Mathf.RoundToInt(knight.totalHealth + knight.healthGain * 2 + 10), combat.Hero.heroModel.totalHealth);
			Assert.Equal(Mathf.RoundToInt(knight.baseDamage + knight.damageGain * 2 + 4), combat.Hero.heroModel.baseDamage);
			Assert.Equal(combat.Hero.heroModel.totalHealth, combat.Hero.currentHealth);

			// Tapping the second enemy selects it, also when the hero is tapped at once after it.
			Enemy orc = EnemyOf(scene, 0, 1);
			FingerGestures.SimulateTap(Camera.main.WorldToScreenPoint(orc.transform.FindChild("Orc").position));
			EngineHost.RunFrames(3);
			FingerGestures.SimulateTap(Camera.main.WorldToScreenPoint(combat.Hero.transform.FindChild("StrengthHero").position));
			Assert.True(EngineHost.RunUntil(() => combat.SelectedEnemyIndex == 1, 60));
			EngineHost.RunFrames(30);

			// A match of three: the hero hits the orc, then both enemies hit back.
			Match(scene, 3);
			Assert.True(EngineHost.RunUntil(() => orc.currentHealth < orc.enemyModel.totalHealth, 300));
			float hit = combat.Hero.damage * GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[(int)HeroType.Strength, (int)EnemyType.Strength];
			Assert.Equal(orc.enemyModel.totalHealth - hit, orc.currentHealth);
			Assert.Equal(EnemyOf(scene, 0, 0).enemyModel.totalHealth, EnemyOf(scene, 0, 0).currentHealth);
			float bothHit = EnemyOf(scene, 0, 0).enemyModel.damage + orc.enemyModel.damage;
			Assert.True(EngineHost.RunUntil(() => combat.Hero.currentHealth == combat.Hero.heroModel.totalHealth - bothHit, 600));
			Assert.True(EngineHost.RunUntil(() => !combat.transparentOverlay.activeSelf, 300));
			EngineHost.RunFrames(90);
			Assert.Equal(combat.Hero.currentHealth / combat.Hero.heroModel.totalHealth, GameObject.Find("HeroProgress").GetComponent<UISlider>().value, 2);
			Assert.Equal(orc.currentHealth / orc.enemyModel.totalHealth, orc.transform.FindChild("HealthBar").FindChild("Slider").GetComponent<UISlider>().value, 2);

			// A match just big enough kills the orc: the goblin comes forward and attacks alone.
			Enemy goblin = EnemyOf(scene, 0, 0);
			Match(scene, PegsToKill(scene, orc));
			Assert.True(EngineHost.RunUntil(() => orc.isDead, 300));
			Assert.True(EngineHost.RunUntil(() => combat.SelectedEnemyIndex == 0 && goblin.lwf.CurrentClip == "Attack", 600));
			Assert.True(EngineHost.RunUntil(() => !combat.transparentOverlay.activeSelf, 600));

			// Killing the goblin clears the wave: the hero walks on to wave 2, his steps heard again.
			Match(scene, PegsToKill(scene, goblin));
			Assert.True(EngineHost.RunUntil(() => combat.Hero.lwf.CurrentClip == "Walk", 600));
			EngineHost.Frame();
			Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.clip == SoundFxManager.instance.heroWalk[(int)HeroType.Strength] && source.loop && source.isPlaying);
			Assert.True(EngineHost.RunUntil(() => combat.CurrentWaveIndex == 1, 600));
			Assert.True(EngineHost.RunUntil(() => !combat.transparentOverlay.activeSelf, 600));
			Assert.Equal(0, combat.SelectedEnemyIndex);
			Assert.Equal("Idle", combat.Hero.lwf.CurrentClip);
		});
	}

	[Fact]
	public void ARangedEnemyThatSurvivesAHitStrikesBackAndTheTurnEnds()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(3);
			CombatManager combat = scene.Combat;
			Enemy shaman = EnemyOf(scene, 0, 1);
			Assert.Equal(AttackType.Ranged, shaman.enemyModel.attackType);
			FingerGestures.SimulateTap(Camera.main.WorldToScreenPoint(shaman.transform.FindChild("Shaman").position));
			Assert.True(EngineHost.RunUntil(() => combat.SelectedEnemyIndex == 1, 60));
			EngineHost.RunFrames(30);

			Match(scene, 3);
			Assert.True(EngineHost.RunUntil(() => shaman.currentHealth < shaman.enemyModel.totalHealth, 300));
			Assert.False(shaman.isDead);
			float bothHit = EnemyOf(scene, 0, 0).enemyModel.damage + shaman.enemyModel.damage;
			Assert.True(EngineHost.RunUntil(() => combat.Hero.currentHealth == combat.Hero.heroModel.totalHealth - bothHit, 600));
			Assert.True(EngineHost.RunUntil(() => !combat.transparentOverlay.activeSelf, 600));
		});
	}

	[Fact]
	public void SkipPressedWhileTheHeroStillWalksInLeavesTheSceneAsItSetsItAndStartsTheFightOnce()
	{
		Host.Run(() => {
			GameScene scene = GameScene.Load(2, user => user.SetTutorialCompleted(TutorialsEnum.Match5L));
			// Skip a second into the walk-in, before the scenery's scroll has begun.
			EngineHost.RunFrames(30);
			scene.attach.SendMessage("OnSkip");
			Assert.True(EngineHost.RunUntil(() => ColumnsManager.instance.ColumnPopulationDone, 300));
			Vector3 goblin = EnemyOf(scene, 0, 0).transform.position;
			EngineHost.RunFrames(180);
			Assert.Equal(goblin, EnemyOf(scene, 0, 0).transform.position);
			Assert.Single(Object.FindObjectsOfType(typeof(PowerUpController)));
		});
	}

	[Fact]
	public void ADoubleTapOnTheHeroShowsItsStatsOverTheEnemysAndItsCloseButtonHidesThem()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(3);
			Hero hero = scene.Combat.Hero;
			DoubleTap(EnemyOf(scene, 0, 1).transform.FindChild("Shaman"));
			GameObject enemyStats = GameObject.Find("CharacterInfoPopUp(Clone)");
			Assert.NotNull(enemyStats);
			DoubleTap(hero.transform.FindChild("StrengthHero"));
			GameObject heroStats = GameObject.Find("HeroInfoPopUp(Clone)");
			Assert.False(enemyStats.activeSelf);
			Assert.True(heroStats.activeSelf);
			HeroPopUpController stats = heroStats.GetComponentInChildren<HeroPopUpController>();
			Assert.Equal(new[] { "KNIGHT", ((int)hero.heroModel.baseDamage).ToString(), ((int)hero.heroModel.totalHealth).ToString() }, new[] { stats.CharacterName.text, stats.Attack.text, stats.Health.text });

			stats.transform.FindChild("CloseButton").SendMessage("OnPress", true);
			Assert.True(EngineHost.RunUntil(() => !heroStats.activeSelf, 60));
		});
	}

	static void DoubleTap(Transform tapped)
	{
		FingerGestures.SimulateTap(Camera.main.WorldToScreenPoint(tapped.position));
		EngineHost.RunFrames(3);
		FingerGestures.SimulateTap(Camera.main.WorldToScreenPoint(tapped.position));
	}

	/// <summary>
	/// Gives the first wave's enemies health enough to take every spell.
	/// </summary>
	static void Toughen(GameScene scene)
	{
		foreach(Enemy enemy in scene.Combat.LevelWaves[0].Enemies)
		{
			enemy.enemyModel.totalHealth = enemy.currentHealth = 1000f;
		}
	}

	internal static float SpellHit(GameScene scene, float knob, Enemy enemy)
	{
		Hero hero = scene.Combat.Hero;
		return knob * hero.heroModel.baseDamage * GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[(int)hero.heroModel.heroType, (int)enemy.enemyModel.enemyType];
	}

	static void Cast(GameScene scene, System.Action spell)
	{
		spell();
		Assert.True(scene.Combat.transparentOverlay.activeSelf);
		Assert.True(EngineHost.RunUntil(() => !scene.Combat.transparentOverlay.activeSelf, 600));
		EngineHost.RunFrames(30);
	}

	[Fact]
	public void DamageSpellsHitTheSelectedEnemyOrTheWholeWave()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(2);
			Toughen(scene);
			CombatManager combat = scene.Combat;
			BalancingKnobs knobs = GameDirector.instance.networkManager.metaManager.BalancingKnobs;
			Enemy goblin = EnemyOf(scene, 0, 0);
			Enemy orc = EnemyOf(scene, 0, 1);

			Cast(scene, combat.MegaStrike);
			Assert.Equal(1000f - SpellHit(scene, knobs.MegaStrikeDamage, goblin), goblin.currentHealth, 2);
			Assert.Equal(1000f, orc.currentHealth);

			// Earthen spirits hit each enemy once and stun them all.
			goblin.currentHealth = orc.currentHealth = 1000f;
			Cast(scene, combat.EarthenSpirits);
			Assert.Equal(1000f - SpellHit(scene, knobs.EarthenSpiritsDamage, goblin), goblin.currentHealth, 2);
			Assert.Equal(1000f - SpellHit(scene, knobs.EarthenSpiritsDamage, orc), orc.currentHealth, 2);
			Assert.True(goblin.isStunned && orc.isStunned);
			// Each sleeper's own three Zzzs rise over it.
			ZzzAnimation[] sleepers = Object.FindObjectsOfType<ZzzAnimation>();
			Assert.Equal(2, sleepers.Length);
			GameObject[] zzzs = sleepers.SelectMany(sleeper => new[] { sleeper.Zzz1, sleeper.Zzz2, sleeper.Zzz3 }).ToArray();
			EngineHost.RunFrames(180);
			Vector3[] at = zzzs.Select(zzz => zzz.transform.position).ToArray();
			EngineHost.RunFrames(10);
			Assert.All(zzzs, zzz => Assert.NotEqual(at[System.Array.IndexOf(zzzs, zzz)], zzz.transform.position));
		});
	}

	[Fact]
	public void StunAndMissKeepTheEnemiesFromHurtingTheHeroWhileTheyLast()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(2);
			Toughen(scene);
			CombatManager combat = scene.Combat;
			BalancingKnobs knobs = GameDirector.instance.networkManager.metaManager.BalancingKnobs;
			Enemy goblin = EnemyOf(scene, 0, 0);
			Enemy orc = EnemyOf(scene, 0, 1);

			Cast(scene, combat.Stun);
			Assert.True(goblin.isStunned && !orc.isStunned);
			Assert.Equal(knobs.StunMovesDuration, goblin.stunMovesDuration);
			Assert.Same(goblin, Object.FindObjectOfType<EarthquakeSpell>().enemy);
			Assert.Null(GameObject.Find("PowerupHelpText(Clone)"));

			knobs.MissChance = 1f;
			Cast(scene, combat.Miss);
			Assert.True(goblin.isMissed && orc.isMissed);
			Assert.Equal(knobs.MissChanceMovesDuration, orc.missMovesDuration);
			Assert.True(orc.missObject.activeSelf);

			// A turn: the stunned goblin does not attack, the orc misses; each effect has a move less.
			Match(scene, 3);
			Assert.True(EngineHost.RunUntil(() => BoardOperations.instance.difficultyManager.moves == 1 && !combat.transparentOverlay.activeSelf, 600));
			EngineHost.RunFrames(60);
			Assert.Equal(combat.Hero.heroModel.totalHealth, combat.Hero.currentHealth);
			Assert.DoesNotContain("Attack", goblin.lwf.playedClips);
			Assert.Contains("Attack", orc.lwf.playedClips);
			Assert.Equal(knobs.StunMovesDuration - 1, goblin.stunMovesDuration);
			Assert.Equal(knobs.MissChanceMovesDuration - 1, orc.missMovesDuration);

			// The stun lasts its moves: after the next turn the goblin is free and the quake gone.
			Match(scene, 3);
			Assert.True(EngineHost.RunUntil(() => BoardOperations.instance.difficultyManager.moves == 2 && !combat.transparentOverlay.activeSelf, 600));
			EngineHost.RunFrames(2);
			Assert.False(goblin.isStunned);
			Assert.Null(Object.FindObjectOfType<EarthquakeSpell>());
		});
	}

	/// <summary>
	/// A hero at its last health point makes a match; the enemies' blows kill it.
	/// </summary>
	internal static void KillHero(GameScene scene)
	{
		Toughen(scene);
		scene.Combat.Hero.currentHealth = 1f;
		Match(scene, 3);
		Assert.True(EngineHost.RunUntil(() => scene.Combat.Hero.isDead, 600));
	}

	/// <summary>
	/// Saves the shipped meta, where the game reads it first, with more enemies after level 1's goblin.
	/// </summary>
	internal static void GiveLevelOneWave(string moreEnemies)
	{
		string wave = "\"LevelNumber\":\"1\",\"WaveNumber\":\"1\",\"Enemy1\":\"1.1\"";
		System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "meta"), Resources.Load<TextAsset>("meta").text.Replace(wave, wave + moreEnemies));
	}

	internal static GameObject WaitFor(string name, int frames = 120)
	{
		GameObject found = null;
		Assert.True(EngineHost.RunUntil(() => (found = GameObject.Find(name)) != null, frames), name);
		return found;
	}

	static void PressPopupOk()
	{
		WaitFor("GenericPopUp(Clone)").SendMessage("OnOkButtonClick");
	}

	[Fact]
	public void LoseShowsTheLoseScreenTryAgainReplaysTheLevelAndContinueLeavesForTheMap()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(2);
			UserModel user = GameDirector.instance.userModel;
			KillHero(scene);
			WaitFor("LosePopUp(Clone)");
			Assert.True(scene.Manager.gameOver);
			// A loss is recorded as minus the share of enemy health left.
			float experience = user.GetCurrentLevelExperience().Single();
			Assert.True(experience > -1f && experience < -0.5f, experience.ToString());
			Assert.Equal(4, user.GetLivesRemaining());

			scene.attach.SendMessage("OnTryAgain");
			Assert.True(EngineHost.RunUntil(() => GameScene.Last != scene && EngineHost.LoadedLevelName == "Game", 600));
			scene = GameScene.Last;
			Assert.True(EngineHost.RunUntil(() => scene.Combat != null && scene.Combat.Hero != null, 60));
			Assert.False(scene.Manager.gameOver);
			Assert.Equal(scene.Combat.Hero.heroModel.totalHealth, scene.Combat.Hero.currentHealth);
			Assert.Equal(3, user.GetLivesRemaining());

			scene.attach.SendMessage("OnContinue");
			PressPopupOk();
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map", 600));
			Assert.False(GameDirector.instance.loadInventory);
		});
	}

	[Fact]
	public void PauseLeavesTheFightForTheMap()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(1);
			scene.attach.SendMessage("OnPause");
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map", 600));
		});
	}

	[Fact]
	public void LosingLevelSixWithoutTheArmouryTutorialLeadsToTheInventoryAtATapOnItsHint()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(6);
			KillHero(scene);
			Assert.True(EngineHost.RunUntil(() => scene.master.activeSelf, 120));
			IntroTutorialDialog dialog = scene.master.GetComponentInChildren<IntroTutorialDialog>();
			Assert.True(EngineHost.RunUntil(() => dialog.GetComponentInChildren<UILabel>().text == dialog.text[0], 60));
			Assert.StartsWith("Oh, Seems like enemies are getting stronger. Head to the armory", dialog.text[0]);
			Assert.Null(GameObject.Find("LosePopUp(Clone)"));
			// The hint waits 19 seconds; a tap on it, over the greyed board, moves on at once.
			Assert.True(scene.Combat.transparentOverlay.activeSelf);
			FingerGestures.SimulateTap(Camera.main.WorldToScreenPoint(scene.master.transform.FindChild("TutorialCollider").position));
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map", 90));
			Assert.True(GameDirector.instance.loadInventory);
		});
	}

	[Fact]
	public void ReviveCostsCrystalsAndGivesHalfHealthAndShortOfCrystalsTheShopOpens()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(7);
			UserModel user = GameDirector.instance.userModel;
			BalancingKnobs knobs = GameDirector.instance.networkManager.metaManager.BalancingKnobs;
			Hero hero = scene.Combat.Hero;
			user.SetCrystals(knobs.HeroReviveCost);
			KillHero(scene);
			RevivePopUpController revive = WaitFor("RevivePopup(Clone)").GetComponentInChildren<RevivePopUpController>();
			EngineHost.Frame();
			Assert.Equal(knobs.HeroReviveCost.ToString(), revive.ReviveAmount.text);
			Assert.Equal(knobs.HeroReviveCost.ToString(), revive.Crystals.text);
			EngineHost.RunFrames(90);
			Assert.InRange(revive.FillValue.fillAmount, 0.01f, 0.99f);
			Assert.Equal(0f, scene.Manager.backgroundMusic.volume);

			revive.SendMessage("ReviveHeroOkButtonPressed");
			Assert.True(EngineHost.RunUntil(() => !hero.isDead, 120));
			Assert.Equal(hero.heroModel.totalHealth / 2f, hero.currentHealth);
			Assert.Equal(0, user.GetCrystals());
			Assert.Equal(1, GameDirector.instance.RevivalCount);
			Assert.Equal(SoundFxManager.instance.musicLevel, scene.Manager.backgroundMusic.volume);
			Assert.True(EngineHost.RunUntil(() => GameObject.Find("RevivePopup(Clone)") == null, 30), "the revive popup stays");

			// Dying again with no crystals: the shop opens, crystals are bought and the cost, now
			// with the penalty, is paid when it closes.
			KillHero(scene);
			revive = WaitFor("RevivePopup(Clone)").GetComponentInChildren<RevivePopUpController>();
			revive.SendMessage("ReviveHeroOkButtonPressed");
			PressPopupOk();
			ShopController shop = WaitFor("ShopPopup(Clone)").GetComponentInChildren<ShopController>();
			EngineHost.RunFrames(30);
			Assert.True(hero.isDead);
			user.AddCrystals(500);
			shop.onClose();
			Assert.True(EngineHost.RunUntil(() => !hero.isDead, 120));
			Assert.Equal(500 - knobs.HeroReviveCost - knobs.HeroReccuringRevivalPenalty, user.GetCrystals());
			Assert.Null(GameObject.Find("LosePopUp(Clone)"));
		});
	}

	[Fact]
	public void ReviveCountdownRunningOutLoses()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(7);
			KillHero(scene);
			WaitFor("RevivePopup(Clone)");
			float reviveTime = GameDirector.instance.networkManager.metaManager.BalancingKnobs.HeroReviveTime;
			EngineHost.RunFrames((int)(reviveTime * 30) - 30);
			Assert.Null(GameObject.Find("LosePopUp(Clone)"));
			WaitFor("LosePopUp(Clone)", 90);
			Assert.True(scene.Combat.Hero.isDead);
		});
	}

	[Fact]
	public void WinUnlocksTheNextLevelPaysAndSavesTheCoinsRecordsTheExperienceAndOkReturnsToTheMap()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(1);
			UserModel user = GameDirector.instance.userModel;
			int coins = user.GetCoins();
			Match(scene, PegsToKill(scene, EnemyOf(scene, 0, 0)));
			WinController win = WaitFor("WinPopUp(Clone)", 300).GetComponentInChildren<WinController>();

			Assert.Equal(2, user.GetLevelsUnlocked());
			Assert.Equal(5, user.GetLivesRemaining());
			Assert.True(win.VictoryCoinsCount > 0 && win.OverKillBonusCount > 0);
			Assert.Equal(win.VictoryCoinsCount + win.OverKillBonusCount + win.PegBonusCount, win.TotalCount);
			Assert.Equal(coins + win.TotalCount, user.GetCoins());
			Assert.Contains("\"Coins\":\"" + user.GetCoins() + "\"", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "user")));
			GameExperienceModel experience = user.GetGameExperience().Single();
			Assert.Equal(1, experience.level);
			Assert.Equal(1, experience.totalAttempts);
			Assert.Equal(scene.Combat.Hero.currentHealth / scene.Combat.Hero.heroModel.totalHealth, experience.meanLevelExperience);
			Assert.Empty(user.GetCurrentLevelExperience());
			AnalyticsEvent cleared = AnalyticsLog.Of("Apsalar").Single(e => e.name == "LevelCleared 1");
			Assert.Contains(cleared.parameters, p => p.Key == "PremiumItemsPercentage" && (string)p.Value == "PremiumItemsPercentage 0-9");
			Assert.Contains(cleared.parameters, p => p.Key == "NormalItemsPercentage" && (string)p.Value == "NormalItemsPercentage 60-69");

			win.onButtonClick();
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map", 600));
		});
	}

	/// <summary>
	/// Both enemies at their last health point, the second selected: the knight's blow, or the
	/// mage's first beam, on it spills over and fells the other, so the wave ends inside that blow.
	/// On level 1 (given an orc) it is the last wave; on level 2 (a lone orc next) and 3 (three
	/// enemies next, in reach of the mage's later beams) the next wave comes in unhurt and the
	/// fight goes on.
	/// </summary>
	[Theory]
	[InlineData(1, 1)]
	[InlineData(2, 1)]
	[InlineData(1, 2)]
	[InlineData(3, 2)]
	public void AHeroBlowWhoseSpillFellsTheRestOfTheWaveEndsItAsAKillDoes(int level, int hero)
	{
		Host.Run(() => {
			GiveLevelOneWave(",\"Enemy2\":\"2.1\"");
			GameScene scene = StartLevel(level, user => GameDirector.instance.currentHero = hero);
			CombatManager combat = scene.Combat;
			Enemy struck = EnemyOf(scene, 0, 1);
			FingerGestures.SimulateTap(Camera.main.WorldToScreenPoint(struck.transform.FindChild(struck.enemyModel.codeName).position));
			Assert.True(EngineHost.RunUntil(() => combat.SelectedEnemyIndex == 1, 60));
			EngineHost.RunFrames(30);
			EnemyOf(scene, 0, 0).currentHealth = struck.currentHealth = 1f;
			Match(scene, 3);
			if(level == 1)
			{
				WaitFor("WinPopUp(Clone)", 600);
				// The dying enemies' callbacks left over run out.
				EngineHost.RunFrames(300);
				return;
			}
			Assert.True(EngineHost.RunUntil(() => combat.CurrentWaveIndex == 1 && !combat.transparentOverlay.activeSelf, 600));
			Assert.Equal(0, combat.SelectedEnemyIndex);
			Assert.All(combat.LevelWaves[1].Enemies, enemy => Assert.Equal(enemy.enemyModel.totalHealth, enemy.currentHealth));
			Match(scene, 3);
			Assert.True(EngineHost.RunUntil(() => combat.Hero.currentHealth == combat.Hero.heroModel.totalHealth - combat.LevelWaves[1].Enemies.Sum(enemy => enemy.enemyModel.damage), 600));
			Assert.True(EngineHost.RunUntil(() => !combat.transparentOverlay.activeSelf, 600));
		});
	}

	/// <summary>
	/// Level 1 with three enemies, the goblin at its last health point, the orc and the shaman at 8:
	/// a blow of six fells the goblin, and its spill the orc; the shaman, wounded, strikes back while
	/// the orc's spill waits for its hurt clip, then falls to it in the enemies' turn.
	/// </summary>
	[Fact]
	public void TheLastEnemyFallingInTheEnemiesTurnEndsTheFightInTheWin()
	{
		Host.Run(() => {
			GiveLevelOneWave(",\"Enemy2\":\"2.1\",\"Enemy3\":\"3.1\"");
			GameScene scene = StartLevel(1);
			List<Enemy> enemies = scene.Combat.LevelWaves[0].Enemies;
			enemies[0].currentHealth = 1f;
			enemies[1].currentHealth = enemies[2].currentHealth = 8f;
			Match(scene, 6);
			Assert.True(EngineHost.RunUntil(() => enemies[2].lwf.CurrentClip == "Attack", 600));
			WaitFor("WinPopUp(Clone)", 600);
			Assert.All(enemies, enemy => Assert.True(enemy.isDead));
			// The hero's hurt clip ends after the win: the enemies' turn is over.
			EngineHost.RunFrames(300);
		});
	}

	/// <summary>
	/// Level 1 with three enemies, all but the survivor at their last health point. Survivor 0: the
	/// mage's second beam fells the orc, and its spill the shaman, so no third beam comes. Survivor
	/// 2: the first beam fells the goblin, and its spill the orc, so no later beam strikes. The
	/// survivor, hurt, then strikes and the board is handed back; each felled enemy dies once.
	/// </summary>
	[Theory]
	[InlineData(0)]
	[InlineData(2)]
	public void AMageBeamWhoseSpillFellsTheThirdEnemyLeavesTheTurnToTheSurvivor(int survivor)
	{
		Host.Run(() => {
			GiveLevelOneWave(",\"Enemy2\":\"2.1\",\"Enemy3\":\"3.1\"");
			GameScene scene = StartLevel(1, user => GameDirector.instance.currentHero = 2);
			CombatManager combat = scene.Combat;
			List<Enemy> enemies = combat.LevelWaves[0].Enemies;
			List<Enemy> felled = enemies.Where(enemy => enemy != enemies[survivor]).ToList();
			felled[0].currentHealth = felled[1].currentHealth = 1f;
			Match(scene, 3);
			Assert.True(EngineHost.RunUntil(() => combat.Hero.currentHealth == combat.Hero.heroModel.totalHealth - enemies[survivor].enemyModel.damage, 600));
			Assert.True(EngineHost.RunUntil(() => !combat.transparentOverlay.activeSelf, 600));
			Assert.True(felled.All(enemy => enemy.isDead && enemy.lwf.playedClips.Count(clip => clip == "Dying") == 1));
			Assert.True(enemies[survivor].currentHealth < enemies[survivor].enemyModel.totalHealth && !enemies[survivor].isDead);
		});
	}

	[Fact]
	public void WinningAnEarlierLevelAgainPaysButUnlocksNothingAndRecordsNoExperience()
	{
		Host.Run(() => {
			GameScene scene = StartLevel(1, u => u.SetLevelsUnlocked(3));
			UserModel user = GameDirector.instance.userModel;
			int coins = user.GetCoins();
			Match(scene, PegsToKill(scene, EnemyOf(scene, 0, 0)));
			WinController win = WaitFor("WinPopUp(Clone)", 300).GetComponentInChildren<WinController>();
			Assert.Equal(3, user.GetLevelsUnlocked());
			Assert.Equal(coins + win.TotalCount, user.GetCoins());
			Assert.Equal(5, user.GetLivesRemaining());
			Assert.Empty(user.GetGameExperience());
			Assert.DoesNotContain(AnalyticsLog.Events, e => e.name.StartsWith("LevelCleared"));
		});
	}
}
