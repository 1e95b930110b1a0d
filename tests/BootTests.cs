using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Parse;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void FirstLaunchRunsEveryStageInOrderWritesTheFilesAndShowsPlay()
	{
		Host.Run(() => {
			BootScene scene = Host.Launch();
			MetaManager meta = scene.network.metaManager;

			Assert.Equal((int)StepCompletionMeta.ContentComplete, meta.stepCompleted);
			Assert.True(scene.progressBar.GetComponent<UISlider>().value > 0.97f);
			foreach(string file in new[] { "user", "config", "meta", "characterAssetsModels" })
			{
				Assert.True(new FileInfo(Path.Combine(Application.persistentDataPath, file)).Length > 0, file);
			}
			Assert.All(meta.Heroes, h => Assert.NotNull(h.assetBundle));
			Assert.All(meta.Enemies, e => Assert.NotNull(e.assetBundle));
			Assert.False(scene.progressBar.activeSelf);
			Assert.True(scene.connectButton.activeSelf);
		});
	}

	[Fact]
	public void AnOnlineLaunchTakesTheHeroesAndEnemiesUpdatedAfterTheGameVersionFromTheServer()
	{
		Host.Run(() => {
			using ContentServer server = new ContentServer();
			string[] files = { "AgilityHero", "StrengthHero", "MageHero", "Goblin", "Orc", "Shaman" };
			float[] ids = { 0f, 1f, 2f, 1.1f, 2.1f, 3.1f };
			for(int i = 0; i < files.Length; i++)
			{
				server.Files["/" + files[i]] = Resources.Load<TextAsset>(files[i] + "Android.unity3d").bytes;
				ParseStore.Seed("CharacterAssets", new Dictionary<string, object> {
					{ "Id", ids[i] }, { "CharacterType", i < 3 ? "Hero" : "Enemy" }, { "FileName", files[i] }, { "AssetMeta", "{}" },
					{ "GameVersion", "1.25" }, { "Version", "2" }, { "AssetBundleAndroid", new ParseFile(files[i], new Uri(server.Url + files[i])) } });
			}
			// The rows are saved now, after the game version's update time (2015-06-01).
			ParseStore.Offline = false;
			BootScene scene = BootScene.Build();
			Assert.True(ShopTests.Wait(() => scene.playButton.activeSelf));
			Assert.Equal(files.Select(f => "/" + f).OrderBy(f => f), server.Requests.OrderBy(f => f));
			Assert.All(scene.network.metaManager.Heroes, h => Assert.NotNull(h.assetBundle));
			Assert.All(scene.network.metaManager.Enemies, e => Assert.NotNull(e.assetBundle));
		});
	}

	/// <summary>
	/// The content server on a free loopback port: answers each path with its file's bytes and records the paths asked for.
	/// While Open is reset it holds its answers back, as a slow server does; Asked counts the requests it has taken.
	/// </summary>
	sealed class ContentServer : LoopbackServer
	{
		public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
		public readonly ManualResetEventSlim Open = new ManualResetEventSlim(true);
		public volatile int Asked;

		protected override byte[] Answer(Uri url)
		{
			Asked++;
			Open.Wait(10000);
			return Files[url.AbsolutePath];
		}
	}

	[Fact]
	public void NewerGameVersionShowsTheUpdatePopupAndCancelLetsLoadingFinish()
	{
		Host.Run(() => {
			string config = Resources.Load<TextAsset>("config").text.Replace("\"GameVersion\",\"Value\":\"1.25\"", "\"GameVersion\",\"Value\":\"2.0\"");
			File.WriteAllText(Saved("config"), config);
			BootScene scene = BootScene.Build();
			GameObject popup = null;
			Assert.True(EngineHost.RunUntil(() => (popup = GameObject.Find("GenericPopUp(Clone)")) != null, 3000));
			GenericPopupViewController view = popup.GetComponent<GenericPopupViewController>();
			Assert.Equal("NEW UPDATE", view._popupTitle.text);
			Assert.Equal("There is a new update available", view._popupMessage.text);

			EngineHost.RunFrames(100);
			Assert.Equal(4, scene.network.metaManager.stepCompleted);
			Assert.False(scene.playButton.activeSelf);

			popup.SendMessage("OnCloseButtonClick");
			Assert.True(EngineHost.RunUntil(() => scene.playButton.activeSelf, 3000));
			Assert.Null(GameObject.Find("GenericPopUp(Clone)"));
			Assert.Empty(Application.OpenedURLs);
		});
	}

	[Fact]
	public void PlayTakesANewPlayerToTheCutScenesInTrainingAndTheBootObjectsStay()
	{
		Host.Run(() => {
			BootScene scene = Host.Launch();
			scene.splash.LoadLevel();
			EngineHost.Frame();

			Assert.Equal("Cutscenes", EngineHost.LoadedLevelName);
			Assert.Equal(PlayingMode.Training, GameDirector.instance.playingMode);
			Assert.Equal(0, GameDirector.instance.currentLevel);
			Assert.Equal(1, GameDirector.instance.currentHero);
			Assert.True(GameDirector.instance == scene.director);
			Assert.NotNull(GameDirector.instance.networkManager.metaManager);
			Assert.NotNull(SoundFxManager.instance);
			Assert.NotNull(GenericPopupController.instance);
			Assert.NotNull(GameDirector.instance.localNotificationsController);
			Assert.NotNull(GameDirector.instance.apsalarEvents);
		});
	}

	[Fact]
	public void PlayTakesAPlayerWithUnlockedLevelsToTheMap()
	{
		Host.Run(() => {
			Host.Launch().director.userModel.SetLevelsUnlocked(2);
			GameDirector.instance.userModel.SaveJson();
			EngineHost.Reset();

			BootScene scene = Host.Launch();
			Assert.Equal(2, scene.director.userModel.GetLevelsUnlocked());
			scene.splash.LoadLevel();
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map", 300));
		});
	}

	/// <summary>
	/// A file of the save folder.
	/// </summary>
	static string Saved(string name)
	{
		return Path.Combine(Application.persistentDataPath, name);
	}

	/// <summary>
	/// Writes the package list a previous run saved: the built-in one, where each named file's bundle is at the url
	/// after it and that entry was saved in 2016, after the game version's update time (2015-06-01).
	/// </summary>
	static void SaveList(params string[] filesAndUrls)
	{
		string[] lines = Resources.Load<TextAsset>("characterAssetsModels").text.Split('\n');
		for(int i = 0; i < filesAndUrls.Length; i += 2)
		{
			int line = Array.FindIndex(lines, l => l.Contains("\"FileName\":\"" + filesAndUrls[i] + "\""));
			lines[line] = lines[line].Replace("\"AssetUrl\":\"\"", "\"AssetUrl\":\"" + filesAndUrls[i + 1] + "\"").Replace("2015-01-01", "2016-01-01");
		}
		File.WriteAllText(Saved("characterAssetsModels"), string.Join("\n", lines));
	}

	/// <summary>
	/// A built-in bundle copied to a file of the save folder, as a file:// url.
	/// </summary>
	static string BundleFile(string name)
	{
		File.WriteAllBytes(Saved(name), Resources.Load<TextAsset>(name + "Android.unity3d").bytes);
		return new Uri(Saved(name)).AbsoluteUri;
	}

	/// <summary>
	/// Puts the built-in package list on the server, its rows saved before the game version's update time but
	/// <paramref name="file"/>'s, saved now with its bundle at <paramref name="url"/>; its enemies only when asked.
	/// </summary>
	static void SeedList(string file, string url, bool enemies = true)
	{
		foreach(JSONObject row in new JSONObject(Resources.Load<TextAsset>("characterAssetsModels").text)["CharacterAssetsModels"].list)
		{
			string name = row["FileName"].str;
			if(!enemies && row["CharacterType"].str == "Enemy")
			{
				continue;
			}
			ParseStore.Clock = () => name == file ? DateTime.UtcNow : new DateTime(2015, 1, 1);
			ParseStore.Seed("CharacterAssets", new Dictionary<string, object> {
				{ "Id", float.Parse(row["Id"].str, CultureInfo.InvariantCulture) }, { "CharacterType", row["CharacterType"].str }, { "FileName", name }, { "AssetMeta", row["AssetMeta"].str },
				{ "GameVersion", "1.25" }, { "Version", "1" }, { "AssetBundleAndroid", new ParseFile(name, new Uri(name == file ? url : "file:///" + name)) } });
		}
	}

	/// <summary>
	/// Sixty frames, 5 ms of real time apart, so that downloads in the background are answered meanwhile.
	/// </summary>
	static void RunFramesAsTimePasses()
	{
		for(int i = 0; i < 60; i++)
		{
			EngineHost.Frame();
			Thread.Sleep(5);
		}
	}

	/// <summary>
	/// Once the background downloads have had their time, Play shows, no popup is left and the content step counted once.
	/// </summary>
	static void AssertLoadedOnce(BootScene scene)
	{
		RunFramesAsTimePasses();
		Assert.True(scene.playButton.activeSelf);
		Assert.Null(GameObject.Find("GenericPopUp(Clone)"));
		Assert.Equal((int)StepCompletionMeta.ContentComplete, scene.network.metaManager.stepCompleted);
	}

	/// <summary>
	/// Runs a test on a device whose culture writes decimals with a comma and groups with a dot, as de-DE's does.
	/// </summary>
	static void OnACommaDecimalDevice(Action run)
	{
		Host.Run(() => {
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			comma.NumberFormat.NumberDecimalSeparator = ",";
			comma.NumberFormat.NumberGroupSeparator = ".";
			CultureInfo.CurrentCulture = comma;
			try
			{
				run();
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		});
	}

	/// <summary>
	/// The CONNECTION REQUIRED popup, once it shows.
	/// </summary>
	static GenericPopupViewController Popup()
	{
		GameObject popup = null;
		Assert.True(ShopTests.Wait(() => (popup = GameObject.Find("GenericPopUp(Clone)")) != null));
		Assert.Equal("CONNECTION REQUIRED", popup.GetComponent<GenericPopupViewController>()._popupTitle.text);
		return popup.GetComponent<GenericPopupViewController>();
	}

	[Fact]
	public void AnOldEnemyWithAWholeNumberIdIsDownloadedLikeAnyEnemyWithoutABuiltInCopy()
	{
		Host.Run(() => {
			File.WriteAllText(Saved("meta"), Resources.Load<TextAsset>("meta").text.Replace("\"3.1\"", "\"4\""));
			File.WriteAllText(Saved("characterAssetsModels"), Resources.Load<TextAsset>("characterAssetsModels").text.Replace(
				"{\"Id\":\"3.1\",\"CharacterType\":\"Enemy\",\"FileName\":\"Shaman\",\"AssetUrl\":\"\"",
				"{\"Id\":\"4\",\"CharacterType\":\"Enemy\",\"FileName\":\"Shaman\",\"AssetUrl\":\"" + BundleFile("Shaman") + "\""));
			BootScene scene = Host.Launch();
			Assert.NotNull(scene.network.metaManager.GetEnemyWithEnemyId(4f).assetBundle);
		});
	}

	[Fact]
	public void RetryTakesTheListTheServerSendsAfterAFailedListQuery()
	{
		Host.Run(() => {
			SaveList("Background0Green", new Uri(Saved("gone")).AbsoluteUri);
			SeedList("Background0Green", BundleFile("Background0Green"));
			BootScene scene = BootScene.Build();
			// Offline, the saved list's background cannot be had.
			GenericPopupViewController popup = Popup();
			Assert.False(scene.playButton.activeSelf);

			// The connection is back for the check, but the list query then fails: the saved list is used again.
			ParseStore.Offline = false;
			popup.OnOkButtonClick();
			ParseStore.Offline = true;
			popup = Popup();

			ParseStore.Offline = false;
			popup.OnOkButtonClick();
			Assert.True(ShopTests.Wait(() => scene.playButton.activeSelf));
			Assert.Null(GameObject.Find("GenericPopUp(Clone)"));
			Assert.All(scene.network.metaManager.Heroes, h => Assert.NotNull(h.assetBundle));
			Assert.True(scene.network.contentManager.backgroundBundles[0].Contains("Green01"));
		});
	}

	[Fact]
	public void RetryStopsTheEarlierPassAndTheStepCountsOnceAndAFailedBackgroundDownloadIsPassed()
	{
		Host.Run(() => {
			using ContentServer server = new ContentServer();
			server.Files["/Background1Dark"] = Resources.Load<TextAsset>("Background1DarkAndroid.unity3d").bytes;
			server.Open.Reset();
			// Map1Dark, from level 4 on, is left to the download in the background, which fails.
			SaveList("Background0Green", new Uri(Saved("Background0Green")).AbsoluteUri, "Background1Dark", server.Url + "Background1Dark", "Map1Dark", new Uri(Saved("gone")).AbsoluteUri);
			PlayerPrefs.SetInt("contentVersion", 1);
			ParseStore.Offline = false;
			BootScene scene = BootScene.Build();
			// A development build, which logs each download in the background.
			scene.director.gameConstants.DEBUG = true;
			GenericPopupViewController popup = Popup();

			// Retry while the first pass still waits for the slow server.
			Assert.True(ShopTests.Wait(() => server.Asked == 1));
			BundleFile("Background0Green");
			popup.OnOkButtonClick();
			ContentManager content = scene.network.contentManager;
			Assert.True(ShopTests.Wait(() => content.GetCharacterAssetWithIdAndType(20000f, "Background").assetBundle != null));
			server.Open.Set();
			Assert.True(ShopTests.Wait(() => content.GetCharacterAssetWithIdAndType(20000.1f, "Background").assetBundle != null && server.Asked == 2));
			AssertLoadedOnce(scene);
			Assert.True(content.backgroundBundles[1].Contains("Dark01"));
		});
	}

	/// <summary>
	/// A player 37 levels into a game of 40, which is past the levels shipped with the app: the packages come from the
	/// saved list's urls, here each bundle's file (Background0Green's may be given), but Map1Dark's, which is not there
	/// yet.
	/// </summary>
	static BootScene LaunchFarIn(string background0 = null)
	{
		Host.Launch().director.userModel.SetLevelsUnlocked(37);
		File.WriteAllText(Saved("config"), File.ReadAllText(Saved("config")).Replace("\"TotalLevels\",\"Value\":\"31\"", "\"TotalLevels\",\"Value\":\"40\""));
		EngineHost.Reset();
		string[] files = { "AgilityHero", "StrengthHero", "MageHero", "Goblin", "Orc", "Shaman", "Map0Green", "Background1Dark" };
		SaveList(files.SelectMany(f => new[] { f, BundleFile(f) }).Concat(new[] { "MapMeta", BundleFile("Maps"),
			"Background0Green", background0 ?? BundleFile("Background0Green"), "Map1Dark", new Uri(Saved("Map1Dark")).AbsoluteUri }).ToArray());
		PlayerPrefs.SetInt("contentVersion", 1);
		ParseStore.Offline = false;
		return BootScene.Build();
	}

	[Fact]
	public void FarInAFailedMapDownloadAsksToRetryAndRetryLoadsIt()
	{
		Host.Run(() => {
			BootScene scene = LaunchFarIn();
			scene.director.gameConstants.DEBUG = true;
			GenericPopupViewController popup = Popup();
			// On Wi-Fi the map is asked for once more in the background, and fails again.
			RunFramesAsTimePasses();
			Assert.Equal(7, scene.network.metaManager.stepCompleted);
			Assert.False(scene.playButton.activeSelf);

			BundleFile("Map1Dark");
			popup.OnOkButtonClick();
			Assert.True(ShopTests.Wait(() => scene.playButton.activeSelf));
			Assert.Null(GameObject.Find("GenericPopUp(Clone)"));
			Assert.True(scene.network.contentManager.mapBundles[1].Contains("3"));
			Assert.All(scene.network.metaManager.Heroes, h => Assert.NotNull(h.assetBundle));
		});
	}

	[Fact]
	public void FarInARetryOfflineStopsTheEarlierPassAndTheStepCountsOnce()
	{
		Host.Run(() => {
			using ContentServer server = new ContentServer();
			server.Files["/Background0Green"] = Resources.Load<TextAsset>("Background0GreenAndroid.unity3d").bytes;
			server.Open.Reset();
			BootScene scene = LaunchFarIn(server.Url + "Background0Green");
			GenericPopupViewController popup = Popup();
			Assert.True(ShopTests.Wait(() => server.Asked == 1));

			// The connection is lost while the first pass waits for the slow server; the map's file is there now.
			ParseStore.Offline = true;
			BundleFile("Map1Dark");
			popup.OnOkButtonClick();
			ContentManager content = scene.network.contentManager;
			Assert.True(ShopTests.Wait(() => content.GetCharacterAssetWithIdAndType(10000.1f, "Map").assetBundle != null));
			server.Open.Set();
			Assert.True(ShopTests.Wait(() => content.GetCharacterAssetWithIdAndType(20000f, "Background").assetBundle != null && server.Asked == 2));
			AssertLoadedOnce(scene);
		});
	}

	[Fact]
	public void OnADeviceWithACommaDecimalCultureTheSavedMapsAndBackgroundsTakeTheirSlots()
	{
		OnACommaDecimalDevice(() => {
			// The server's list, which the device saves with its ids as the server wrote them.
			SeedList(null, null);
			ParseStore.Offline = false;
			BootScene scene = BootScene.Build();
			Assert.True(EngineHost.RunUntil(() => scene.playButton.activeSelf, 3000));
			Assert.Contains("\"Id\":\"10000.1\"", File.ReadAllText(Saved("characterAssetsModels")));
			Assert.All(scene.network.metaManager.Heroes, h => Assert.NotNull(h.assetBundle));
			Assert.All(scene.network.metaManager.Enemies, e => Assert.NotNull(e.assetBundle));
			Assert.True(scene.network.contentManager.mapBundles[1].Contains("3"));
			Assert.True(scene.network.contentManager.backgroundBundles[1].Contains("Dark01"));
		});
	}

	/// <summary>
	/// A device whose culture writes decimals with a comma (de-DE's number format) reads the dotted numbers
	/// of the config (a rate-us time of 1.5 here), the meta's balancing knobs and the content list as written.
	/// </summary>
	[Fact]
	public void ACommaDecimalDeviceReadsTheDottedNumbersOfTheConfigMetaAndContentAndShowsPlay()
	{
		OnACommaDecimalDevice(() => {
			string config = Resources.Load<TextAsset>("config").text.Replace("\"RateusPopupTime\",\"Value\":\"15\"", "\"RateusPopupTime\",\"Value\":\"1.5\"");
			File.WriteAllText(Saved("config"), config);
			BootScene scene = Host.Launch();
			Assert.Equal(new[] { 1.25f, 1.5f }, new[] { scene.director.configurations.GameVersion, scene.director.configurations.RateusPopupTime });
			BalancingKnobs knobs = scene.network.metaManager.BalancingKnobs;
			Assert.Equal(new[] { 0.3f, 1.5f, 1.5f, 0.02f, 0.03f, 0.15f, 0.42f, 0.5f }, new[] { knobs.MissChance, knobs.BoarsDamage, knobs.EarthenSpiritsDamage,
				knobs.InvalidMovePenaltyFactor, knobs.BadComboPenaltyFactor, knobs.BadHeroSelectionPenaltyFactor, knobs.ONoDifficultyIndex, knobs.HardLevelThreshold });
			Assert.All(scene.network.contentManager.characterAssetsModels, asset => Assert.Equal(1.25f, asset.gameVersion));
			// The meta's own numbers: an enemy's id, which its bundle and the waves name it by, and a level's difficulty.
			Assert.NotNull(scene.network.metaManager.GetEnemyWithEnemyId(1.1f).assetBundle);
			Assert.Equal(0.6f, scene.network.metaManager.LevelWaves[0].LevelDifficulty);
		});
	}
}
