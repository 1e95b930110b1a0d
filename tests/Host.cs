using System;
using System.IO;
using Parse;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Does Unity's part for the tests: a clean engine and clean stand-ins, the game code run on the
/// host thread, and the boot scene launched as the example does it.
/// </summary>
public static class Host
{
	public static void Run(Action body)
	{
		InlineTaskScheduler.Run(() => {
			EngineHost.Reset();
			EngineHost.SceneBuilder = null;
			EngineHost.ThrowOnError = true;
			ParseStore.Reset();
			FBGraph.Reset();
			LocalNotification.Clear();
			AnalyticsLog.Clear();
			FingerGestures.ResetAll();
			StoreBilling.Reset();
			// One seed for every test: what a test draws (a level's colour offset) no longer hangs on
			// the tests run before it.
			UnityEngine.Random.seed = 0;
			Application.persistentDataPath = NewFolder();
			body();
		});
	}

	public static string NewFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>
	/// Builds the boot scene and runs frames until the Play button shows.
	/// </summary>
	public static BootScene Launch()
	{
		BootScene scene = BootScene.Build();
		Assert.True(EngineHost.RunUntil(() => scene.playButton.activeSelf, 3000), "the Play button did not show");
		return scene;
	}
}
