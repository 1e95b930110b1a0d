/*
 * Checks the analytics events sent at launch and when a level is cleared; each step clears
 * AnalyticsLog first, so the indexes used after it count only that step's events.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AnalyticsTests
{
	/// <summary>
	/// Joins each parameter as key=value with single spaces, in the event's own order, so comparing
	/// the result also checks that order.
	/// </summary>
	static string Parameters(AnalyticsEvent e)
	{
		return string.Join(" ", e.parameters.Select(p => p.Key + "=" + p.Value));
	}

	[Fact]
	public void TheLaunchAndALevelClearReachTheThreeServicesWithTheirValues()
	{
		Host.Run(() => {
			BootScene boot = Host.Launch();
			Assert.Equal(new[] { "GA", "Apsalar", "Mixpanel" }, AnalyticsLog.Events.Where(e => e.name == "Game Launched").Select(e => e.service));
			Assert.Equal("Device ID=" + AndroidJavaObject.AndroidId, Parameters(AnalyticsLog.Of("Mixpanel").Single()));
			AnalyticsLog.Clear();

			// Clearing level 10 (the frontier) unlocks the eleventh, which opens the "Levels 11-15" band.
			boot.director.userModel.SetLevelsUnlocked(11);
			// Traced against the expected text: 3 attempts, 1350 coins in the 1200-1399 band, 47
			// crystals in 40-49, 25 in 20-29 and 60 in 60-69; GA gets the band event before the
			// level event.
			boot.director.apsalarEvents.LevelCleared(3, 1350, 47, true, false, 25, 60);
			Assert.Equal(new[] { "Levels 11-15", "LevelCleared 10" }, AnalyticsLog.Of("GA").Select(e => e.name));
			Assert.Equal(3f, AnalyticsLog.Of("GA")[1].value);
			string values = "Attempts=3 TotalCoins=Coins 1200-1399 TotalCrystals=Crystals 40-49 LatestPremiumBought=True LatestNormalBought=False"
				+ " PremiumItemsPercentage=PremiumItemsPercentage 20-29 NormalItemsPercentage=NormalItemsPercentage 60-69";
			Assert.Equal(values, Parameters(AnalyticsLog.Of("Apsalar")[1]));
			Assert.Equal(values, Parameters(AnalyticsLog.Of("Mixpanel")[1]));

			AnalyticsLog.Clear();
			boot.director.userModel.SetLevelsUnlocked(13);
			// With 13 unlocked the cleared level is 12, which opens no band; 2730 coins fall in a
			// 500-wide band, where 1350 fell in a 200-wide one.
			boot.director.apsalarEvents.LevelCleared(1, 2730, 5, false, false, 0, 0);
			Assert.Equal(new[] { "LevelCleared 12" }, AnalyticsLog.Of("GA").Select(e => e.name));
			Assert.Equal("Coins 2500-2999", AnalyticsLog.Of("Apsalar").Single().parameters[1].Value);
		});
	}
}
