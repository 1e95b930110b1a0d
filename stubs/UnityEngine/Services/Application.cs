// Stand-in for UnityEngine.Application (Unity engine): scene loading goes through EngineHost; OpenURL and Quit are
// only recorded for the host to read; persistentDataPath is a real folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		/// <summary>Environment variable that points persistentDataPath at a folder.</summary>
		public const string PersistentDataPathVariable = "UNITY_PERSISTENT_DATA_PATH";

		static string persistentDataPathOverride;

		/// <summary>Every URL passed to OpenURL, in call order (host reads it).</summary>
		public static readonly List<string> OpenedURLs = new List<string>();

		/// <summary>How many times Quit was called (host reads it). Quit does not stop anything.</summary>
		public static int QuitCount;

		public static bool quitRequested {
			get { return QuitCount > 0; }
		}

		/// <summary>Host-settable; the default is Wi-Fi, as in the editor.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// The folder for saved files. Order: a value the host set here, else the environment variable
		/// UNITY_PERSISTENT_DATA_PATH, else a folder in the temp directory. Created on use.
		/// </summary>
		public static string persistentDataPath {
			get {
				string path = persistentDataPathOverride;
				if (string.IsNullOrEmpty(path))
					path = Environment.GetEnvironmentVariable(PersistentDataPathVariable);
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
				Directory.CreateDirectory(path);
				return path;
			}
			set { persistentDataPathOverride = value; }
		}

		public static string loadedLevelName {
			get { return EngineHost.LoadedLevelName; }
		}

		public static void LoadLevel(string name) {
			EngineHost.LoadLevel(name);
		}

		/// <summary>Maps the build index through EngineHost.SceneNames; an unknown index only logs, as Unity does.</summary>
		public static void LoadLevel(int index) {
			string[] names = EngineHost.SceneNames;
			if (names == null || index < 0 || index >= names.Length) {
				Debug.LogError("Application.LoadLevel: no scene with build index " + index);
				return;
			}
			EngineHost.LoadLevel(names[index]);
		}

		public static void OpenURL(string url) {
			OpenedURLs.Add(url);
		}

		public static void Quit() {
			QuitCount++;
		}

		/// <summary>
		/// Host/test reset (EngineHost.Reset calls it): forgets recorded calls, restores Wi-Fi reachability, and resets
		/// GUI, Caching and Screen too. The persistentDataPath setting, Random's seed and WWW.Fetch are kept.
		/// </summary>
		public static void ResetState() {
			OpenedURLs.Clear();
			QuitCount = 0;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			GUI.ResetState();
			Caching.ResetState();
			Screen.ResetState();
		}
	}
}
