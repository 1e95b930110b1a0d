// Stand-in for UnityEngine.AssetBundle (Unity engine, 4.x API): a bundle placeholder is a zip archive whose entries are
// the bundle's named assets (entry file name without extension). Text entries load as TextAssets, images as blank
// Texture2Ds, sounds as AudioClips; asked for another type, an entry loads as a blank placeholder of that type.
// Load returns null for a missing name, as Unity does.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		sealed class Entry
		{
			public string assetName;
			public string fileName;
			public byte[] bytes;
		}

		readonly List<Entry> entries = new List<Entry>();
		readonly Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();
		bool unloaded;

		/// <summary>An empty bundle (Load gives null, LoadAll an empty array).</summary>
		public AssetBundle() {
		}

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) {
			return new AssetBundleCreateRequest(FromZipBytes(binary));
		}

		/// <summary>The bundle in a zip archive's bytes; null (with an error line) when they are not one.</summary>
		internal static AssetBundle FromZipBytes(byte[] binary) {
			if (binary == null || binary.Length == 0) {
				Debug.LogError("AssetBundle: no data");
				return null;
			}
			try {
				AssetBundle bundle = new AssetBundle();
				using (ZipArchive zip = new ZipArchive(new MemoryStream(binary, false), ZipArchiveMode.Read)) {
					foreach (ZipArchiveEntry zipEntry in zip.Entries) {
						if (zipEntry.Name.Length == 0)
							continue;
						using (Stream stream = zipEntry.Open()) {
							MemoryStream copy = new MemoryStream();
							stream.CopyTo(copy);
							Entry entry = new Entry();
							entry.fileName = zipEntry.Name;
							entry.assetName = Path.GetFileNameWithoutExtension(zipEntry.Name);
							entry.bytes = copy.ToArray();
							bundle.entries.Add(entry);
						}
					}
				}
				return bundle;
			} catch (InvalidDataException) {
				Debug.LogError("AssetBundle: the data is not a bundle (zip archive)");
				return null;
			}
		}

		Entry Find(string name) {
			if (name == null || unloaded)
				return null;
			foreach (Entry e in entries) {
				if (e.assetName == name || e.fileName == name)
					return e;
			}
			foreach (Entry e in entries) {
				if (string.Equals(e.assetName, name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(e.fileName, name, StringComparison.OrdinalIgnoreCase))
					return e;
			}
			return null;
		}

		public bool Contains(string name) {
			return Find(name) != null;
		}

		public Object Load(string name) {
			return Load(name, typeof(Object));
		}

		/// <summary>The named asset as the asked type; the same object on every call until Unload.</summary>
		public Object Load(string name, Type type) {
			Entry entry = Find(name);
			if (entry == null)
				return null;
			if (type == null)
				type = typeof(Object);
			bool natural = AssetFiles.Fits(entry.fileName, type);
			string key = entry.fileName + "|" + (natural ? "" : type.FullName);
			Object asset;
			if (loadedAssets.TryGetValue(key, out asset) && asset != null)
				return asset;
			asset = natural
				? AssetFiles.MakeNatural(entry.assetName, entry.fileName, entry.bytes)
				: AssetFiles.MakePlaceholder(entry.assetName, type, entry.bytes);
			if ((object)asset != null)
				loadedAssets[key] = asset;
			return asset;
		}

		/// <summary>Every entry, in archive order, as its natural type.</summary>
		public Object[] LoadAll() {
			return LoadAll(typeof(Object));
		}

		public Object[] LoadAll(Type type) {
			List<Object> all = new List<Object>();
			if (!unloaded) {
				foreach (Entry e in entries) {
					if (!AssetFiles.Fits(e.fileName, type))
						continue;
					Object asset = Load(e.fileName, type);
					if ((object)asset != null)
						all.Add(asset);
				}
			}
			return all.ToArray();
		}

		/// <summary>Later loads give null; with true, the loaded assets are forgotten too.</summary>
		public void Unload(bool unloadAllLoadedObjects) {
			unloaded = true;
			if (unloadAllLoadedObjects) {
				foreach (Object asset in loadedAssets.Values)
					Resources.UnloadAsset(asset);
			}
			loadedAssets.Clear();
		}
	}
}
