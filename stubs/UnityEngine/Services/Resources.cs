// Stand-in for UnityEngine.Resources (Unity engine): Load reads the files under <app folder>/Resources (src/Resources
// copied to the output) by name without extension. Images load as blank Texture2Ds, sounds as AudioClips, anything
// else as a TextAsset with the file's text and bytes; null when there is no such file.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		static string root;
		static readonly Dictionary<string, WeakReference<Object>> loaded = new Dictionary<string, WeakReference<Object>>();
		static readonly List<WeakReference<Object>> assets = new List<WeakReference<Object>>();
		static int trackedSincePrune;

		/// <summary>The Resources folder; host-settable, default AppContext.BaseDirectory/Resources.</summary>
		public static string rootPath {
			get { return root ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { root = value; }
		}

		public static Object Load(string path) {
			return Load(path, null);
		}

		public static T Load<T>(string path) where T : Object {
			return Load(path, typeof(T)) as T;
		}

		/// <summary>
		/// The exact file name is tried first, then any file "&lt;name&gt;.*" (then the same ignoring case). The first
		/// file whose asset fits <paramref name="systemTypeInstance"/> is loaded; null when none does.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance) {
			if (path == null)
				return null;
			foreach (string file in Candidates(path.Replace('\\', '/'))) {
				if (AssetFiles.Fits(file, systemTypeInstance))
					return LoadFile(file, null);
				if (systemTypeInstance == typeof(Sprite) && AssetFiles.IsImage(file))
					return LoadFile(file, typeof(Sprite));
			}
			return null;
		}

		static List<string> Candidates(string path) {
			List<string> found = new List<string>();
			string full = Path.Combine(rootPath, path);
			if (File.Exists(full))
				found.Add(full);
			string dir = Path.GetDirectoryName(full);
			string baseName = Path.GetFileName(full);
			if (baseName.Length == 0 || !Directory.Exists(dir))
				return found;
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files) {
				if (IsMeta(file) || found.Contains(file))
					continue;
				if (Path.GetFileNameWithoutExtension(file) == baseName)
					found.Add(file);
			}
			foreach (string file in files) {
				if (IsMeta(file) || found.Contains(file))
					continue;
				string fileName = Path.GetFileName(file);
				if (string.Equals(fileName, baseName, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(file), baseName, StringComparison.OrdinalIgnoreCase))
					found.Add(file);
			}
			return found;
		}

		static bool IsMeta(string file) {
			return file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase);
		}

		// The same file gives the same object while the game holds on to it, as Unity does.
		static Object LoadFile(string file, Type asked) {
			string key = file + "|" + File.GetLastWriteTimeUtc(file).Ticks + "|" + (asked == null ? "" : asked.Name);
			WeakReference<Object> weak;
			Object asset;
			if (loaded.TryGetValue(key, out weak) && weak.TryGetTarget(out asset) && asset != null)
				return asset;
			byte[] bytes = File.ReadAllBytes(file);
			string assetName = Path.GetFileNameWithoutExtension(file);
			asset = asked == null ? AssetFiles.MakeNatural(assetName, file, bytes) : AssetFiles.MakePlaceholder(assetName, asked, bytes);
			loaded[key] = new WeakReference<Object>(asset);
			return asset;
		}

		/// <summary>Every loaded asset of the type (an array of that very type, so `as T[]` works), plus scene objects.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type) {
			List<Object> found = new List<Object>();
			Prune();
			foreach (WeakReference<Object> weak in assets) {
				Object asset;
				if (weak.TryGetTarget(out asset) && asset != null && type.IsInstanceOfType(asset))
					found.Add(asset);
			}
			if (typeof(Component).IsAssignableFrom(type) || typeof(GameObject).IsAssignableFrom(type)) {
				foreach (Object o in Object.FindObjectsOfType(type)) {
					if (!found.Contains(o))
						found.Add(o);
				}
			}
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				result[i] = found[i];
			return result;
		}

		/// <summary>Forgets the asset: later loads make a fresh object and FindObjectsOfTypeAll no longer lists it.</summary>
		public static void UnloadAsset(Object assetToUnload) {
			if ((object)assetToUnload == null)
				return;
			assets.RemoveAll(w => {
				Object target;
				return !w.TryGetTarget(out target) || ReferenceEquals(target, assetToUnload);
			});
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, WeakReference<Object>> pair in loaded) {
				Object target;
				if (!pair.Value.TryGetTarget(out target) || ReferenceEquals(target, assetToUnload))
					keys.Add(pair.Key);
			}
			foreach (string key in keys)
				loaded.Remove(key);
		}

		/// <summary>Nothing to free here; returns an operation that is already done.</summary>
		public static AsyncOperation UnloadUnusedAssets() {
			Prune();
			return new CompletedAsyncOperation();
		}

		// Called by the asset stand-ins' constructors so FindObjectsOfTypeAll can list them.
		internal static void Track(Object asset) {
			assets.Add(new WeakReference<Object>(asset));
			if (++trackedSincePrune >= 512)
				Prune();
		}

		static void Prune() {
			trackedSincePrune = 0;
			assets.RemoveAll(w => {
				Object target;
				return !w.TryGetTarget(out target);
			});
		}
	}
}
