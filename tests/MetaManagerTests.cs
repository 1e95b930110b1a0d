using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MetaManagerTests
{
	[Fact]
	public void ParseMetaFillsEveryModelAndResolvesWaveEnemiesById()
	{
		Host.Run(() => {
			GameDirector director = new GameObject("GameDirector").AddComponent<GameDirector>();
			GameObject network = new GameObject("NetworkManager");
			director.networkManager = network.AddComponent<NetworkManager>();
			MetaManager meta = network.AddComponent<MetaManager>();
			director.networkManager.metaManager = meta;
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "meta"), Resources.Load<TextAsset>("meta").text);

			meta.ParseMeta();

			Assert.Equal(new[] { 0, 1, 2 }, meta.Heroes.Select(h => h.heroId).ToArray());
			Assert.Equal(HeroType.Strength, meta.GetHeroWithHeroId(1).heroType);
			Assert.Equal(3, meta.Enemies.Count);
			Assert.Equal(EnemyType.Strength, meta.GetEnemyWithEnemyId(2.1f).enemyType);
			LevelWaveModel wave = meta.GetLevelWaveWithLevelNumber(2)[0];
			Assert.Equal(new[] { "Goblin", "Orc" }, wave.EnemyModels.Select(e => e.codeName).ToArray());
			Assert.NotSame(meta.GetEnemyWithEnemyId(1.1f), wave.EnemyModels[0]);
			Assert.Contains(meta.Upgrades, u => u.heroId == 0 && u.IsPremium && u.upgradeType == UpgradeType.SwordUpgrade);
			Assert.Equal(new[] { InAppType.Crystals, InAppType.Coins }, meta.InApps.Select(i => i.inAppType).ToArray());
			Assert.Equal(10, meta.BalancingKnobs.HeroReviveTime);
			Assert.Equal(1, meta.stepCompleted);
		});
	}

	[Fact]
	public void AFightStartsBeforeThePremiumTiersUnlockAndOnlyTheirOwnerGetsTheInAppModifier()
	{
		Host.Run(() => {
			MetaManager meta = null;
			// Premium tiers that unlock at level 5: a fight on level 1 starts, and no one gets the modifier.
			GameScene scene = CombatTests.StartLevel(1, u => {
				meta = GameDirector.instance.networkManager.metaManager;
				meta.Upgrades.Where(up => up.IsPremium).ToList().ForEach(up => up.unlockLevel = 5);
			});
			Assert.NotEqual(-99f, BoardOperations.instance.difficultyManager.winningChance);
			Assert.Equal(0f, meta.GetDifficultyIndexModifierInAppUpgrade(1, 1));
			// The win is recorded; with the Steel Sword bought, the knight's locked premium tier counts as
			// not bought, so the inventory opens on his equipped sword.
			CombatTests.Match(scene, 30);
			WinController win = CombatTests.WaitFor("WinPopUp(Clone)", 300).GetComponentInChildren<WinController>();
			Assert.Contains(AnalyticsLog.Events, e => e.name == "LevelCleared 1");
			EngineHost.SceneBuilder = MapScene.Build;
			win.onButtonClick();
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map" && !GameDirector.instance.LoadingScreenInFront, 600));
			GameDirector.instance.userModel.AddPurchasedSwordUpgradeID(102, 1);
			GameObject.Find("InventoryHUDButton").SendMessage("OnPress", true);
			EngineHost.RunFrames(40);
			Assert.Equal("Iron Sword", GameDirector.instance.UpgradeModelToShowInInventory.upgradeName);

			// Unlocked (level 0, as shipped): the knight's default items get none, its premium sword and armour each get theirs.
			meta.Upgrades.Where(up => up.IsPremium).ToList().ForEach(up => up.unlockLevel = 0);
			Assert.Equal(0f, meta.GetDifficultyIndexModifierInAppUpgrade(1, 1));
			GameDirector.instance.userModel.SetEquippedSwordUpgradeID(105, 1);
			GameDirector.instance.userModel.SetEquippedArmorUpgradeID(155, 1);
			Assert.Equal(2 * GameDirector.instance.gameConstants.MAX_IN_APP_UPGRADE_DIFFICULTY_INDEX_MODIFIER, meta.GetDifficultyIndexModifierInAppUpgrade(1, 1));
		});
	}

	[Fact]
	public void WithEveryRegularUpgradeUnlockedTheInventoryOpensOnTheHerosOwnNextOne()
	{
		Host.Run(() => {
			// Level 15 unlocks the last regular tiers; Lina owns her newest armour (Ranger Mail), so her newest sword is next.
			MapTests.OpenMap(15, 15, director => director.userModel.AddPurchasedArmorUpgradeID(52, 0));
			GameObject.Find("InventoryHUDButton").SendMessage("OnPress", true);
			EngineHost.RunFrames(40);
			Assert.Equal("Lina", GameObject.Find("InventoryController").GetComponent<InventoryController>().WarriorName.text);
			Assert.Equal("Hunter Bow", GameDirector.instance.UpgradeModelToShowInInventory.upgradeName);
		});
	}
}
