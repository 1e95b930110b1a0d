using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
	/// </summary>
	sealed class ContentServer : LoopbackServer
	{
		public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

		protected override byte[] Answer(Uri url)
		{
			return Files[url.AbsolutePath];
		}
	}

	[Fact]
	public void NewerGameVersionShowsTheUpdatePopupAndCancelLetsLoadingFinish()
	{
		Host.Run(() => {
			string config = Resources.Load<TextAsset>("config").text.Replace("\"GameVersion\",\"Value\":\"1.25\"", "\"GameVersion\",\"Value\":\"2.0\"");
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "config"), config);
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
	/// Writes the package list a previous run saved: the built-in list with each (entry, replacement) swapped in.
	/// </summary>
	static void SaveList(params string[] swaps)
	{
		string list = Resources.Load<TextAsset>("characterAssetsModels").text;
		for(int i = 0; i < swaps.Length; i += 2)
		{
			Assert.Contains(swaps[i], list);
			list = list.Replace(swaps[i], swaps[i + 1]);
		}
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "characterAssetsModels"), list);
	}

	/// <summary>
	/// A built-in bundle copied to a file of the save folder, as a file:// url.
	/// </summary>
	static string BundleFile(string name)
	{
		string path = Path.Combine(Application.persistentDataPath, name);
		File.WriteAllBytes(path, Resources.Load<TextAsset>(name + "Android.unity3d").bytes);
		return new Uri(path).AbsoluteUri;
	}

	[Fact]
	public void AnOldEnemyWithAWholeNumberIdIsDownloadedLikeAnyEnemyWithoutABuiltInCopy()
	{
		Host.Run(() => {
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "meta"), Resources.Load<TextAsset>("meta").text.Replace("\"3.1\"", "\"4\""));
			SaveList("\"Id\":\"3.1\",\"CharacterType\":\"Enemy\",\"FileName\":\"Shaman\",\"AssetUrl\":\"\"",
				"\"Id\":\"4\",\"CharacterType\":\"Enemy\",\"FileName\":\"Shaman\",\"AssetUrl\":\"" + BundleFile("Shaman") + "\"");
			BootScene scene = Host.Launch();
			Assert.NotNull(scene.network.metaManager.GetEnemyWithEnemyId(4f).assetBundle);
		});
	}
}
