/*
 * Runs the boot scene until its Play button shows, printing each stage as MetaManager's
 * stepCompleted count rises, then presses Play and waits for another scene to load. Main sets the
 * persistent data path and turns logging off before Run executes through InlineTaskScheduler. The
 * exit code is 0 only when a scene other than the boot scene was reached.
 */
using System;
using System.IO;
using Parse;
using UnityEngine;

/// <summary>
/// The start: runs the boot scene until the Play button shows, presses Play and prints the
/// stages it went through and the scene it reached.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Application.persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
			?? Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N"));
		Debug.logEnabled = false;
		// Starts at 1 so that the process reports failure if Run never assigns a result.
		int result = 1;
		InlineTaskScheduler.Run(() => result = Run());
		return result;
	}

	static int Run()
	{
		EngineHost.Reset();
		BootScene scene = BootScene.Build();
		MetaManager meta = scene.network.GetComponent<MetaManager>();
		int reported = 0;
		bool shown = EngineHost.RunUntil(() => {
			// Prints every stage after the last one printed, up to stepCompleted. For example,
			// with reported 2 and stepCompleted 4 it prints stages 3 and 4. A stage gets a name
			// only where StepCompletionMeta defines that number.
			for(; reported < meta.stepCompleted; reported++)
			{
				Console.WriteLine("stage " + (reported + 1) + (Enum.IsDefined(typeof(StepCompletionMeta), reported + 1) ? " " + (StepCompletionMeta)(reported + 1) : ""));
			}
			return scene.playButton.activeSelf;
		}, 3000);
		if(!shown)
		{
			Console.WriteLine("the Play button did not show");
			return 1;
		}
		Console.WriteLine("Play shown; levels unlocked: " + scene.director.userModel.GetLevelsUnlocked());
		scene.splash.LoadLevel();
		EngineHost.RunUntil(() => EngineHost.LoadedLevelName != BootScene.Name, 600);
		Console.WriteLine("scene: " + EngineHost.LoadedLevelName + ", mode " + scene.director.playingMode + ", level " + scene.director.currentLevel + ", hero " + scene.director.currentHero);
		return EngineHost.LoadedLevelName != BootScene.Name ? 0 : 1;
	}
}
