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
}
