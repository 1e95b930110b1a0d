using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
	/// <summary>
	/// After a real launch, loads the Game scene for a Single fight on level with the hero, and
	/// runs until the cut scene is over and the board shows.
	/// </summary>
	static GameScene StartLevel(int level, int hero = 1)
	{
		Host.Launch();
		GameDirector.instance.userModel.SetLevelsUnlocked(level);
		// The tutorials point at board pegs; these fights are past them.
		foreach(TutorialsEnum tutorial in System.Enum.GetValues(typeof(TutorialsEnum)))
		{
			GameDirector.instance.userModel.SetTutorialCompleted(tutorial);
		}
		GameDirector.instance.currentLevel = level;
		GameDirector.instance.currentHero = hero;
		GameDirector.instance.playingMode = PlayingMode.Single;
		EngineHost.SceneBuilder = GameScene.Build;
		Application.LoadLevel("Game");
		EngineHost.Frame();
		GameScene scene = GameScene.Last;
		Assert.True(EngineHost.RunUntil(() => ColumnsManager.instance.gameColumns[0].gameObject.activeSelf, 600), "the board did not show");
		return scene;
	}

	/// <summary>
	/// A match of count pegs as the board reports it, then PegDestroyer's attack entry.
	/// </summary>
	static void Match(GameScene scene, int count)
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
			GameScene scene = StartLevel(2);
			UserModel user = GameDirector.instance.userModel;
			Assert.Equal(4, user.GetLivesRemaining());
			Assert.IsType<SingleplayManager>(scene.Manager);
			Assert.Same(scene.attach.transform, scene.Manager.transform.parent);
			CombatManager combat = scene.Combat;
			Assert.Equal(new[] { "Goblin", "Orc" }, combat.LevelWaves[0].Enemies.Select(e => e.enemyModel.codeName));
			Assert.Equal("Orc", EnemyOf(scene, 1, 0).enemyModel.codeName);
			HeroModel knight = GameDirector.instance.networkManager.metaManager.GetHeroWithHeroId(1);
			float armor = GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId(user.GetEquippedArmorUpgradeID()[1]);
			Assert.Equal(Mathf.RoundToInt(knight.totalHealth + knight.healthGain * 2 + armor), combat.Hero.heroModel.totalHealth);
			ColumnsManager.instance.ColumnPopulationDone = true;

			// Tapping the second enemy selects it.
			Enemy orc = EnemyOf(scene, 0, 1);
			FingerGestures.SimulateTap(Camera.main.WorldToScreenPoint(orc.transform.FindChild("Orc").position));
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

			// Killing the goblin clears the wave: the hero walks on to wave 2.
			Match(scene, PegsToKill(scene, goblin));
			Assert.True(EngineHost.RunUntil(() => combat.CurrentWaveIndex == 1, 600));
			Assert.True(EngineHost.RunUntil(() => !combat.transparentOverlay.activeSelf, 600));
			Assert.Equal(0, combat.SelectedEnemyIndex);
			Assert.Equal("Idle", combat.Hero.lwf.CurrentClip);
		});
	}
}
