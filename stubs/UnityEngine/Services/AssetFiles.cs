// Helper of the UnityEngine stand-in (no Unity counterpart): turns a file's bytes into the placeholder asset that
// Resources.Load and AssetBundle.Load hand out. Images become blank Texture2Ds, sounds AudioClips, the rest TextAssets.
using System;
using System.IO;

namespace UnityEngine
{
	internal static class AssetFiles
	{
		static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif" };
		static readonly string[] audioExtensions = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };

		public static bool IsImage(string fileName) {
			return HasExtension(fileName, imageExtensions);
		}

		public static bool IsAudio(string fileName) {
			return HasExtension(fileName, audioExtensions);
		}

		static bool HasExtension(string fileName, string[] extensions) {
			string ext = Path.GetExtension(fileName);
			foreach (string e in extensions) {
				if (string.Equals(ext, e, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>The type a file loads as when no type is asked for.</summary>
		public static Type NaturalType(string fileName) {
			if (IsImage(fileName))
				return typeof(Texture2D);
			if (IsAudio(fileName))
				return typeof(AudioClip);
			return typeof(TextAsset);
		}

		/// <summary>True when an asked type can be served by the file's natural type.</summary>
		public static bool Fits(string fileName, Type asked) {
			return asked == null || asked.IsAssignableFrom(NaturalType(fileName));
		}

		/// <summary>The asset as the file's natural type, named <paramref name="assetName"/>.</summary>
		public static Object MakeNatural(string assetName, string fileName, byte[] bytes) {
			Object asset;
			if (IsImage(fileName)) {
				asset = Texture2D.FromImageBytes(assetName, bytes);
			} else if (IsAudio(fileName)) {
				asset = new AudioClip();
			} else {
				asset = new TextAsset(bytes);
			}
			asset.name = assetName;
			return asset;
		}

		/// <summary>
		/// A blank placeholder of the asked type (Texture2D, AudioClip, Sprite, TextAsset with the bytes, GameObject as a
		/// prefab asset); null for any other type.
		/// </summary>
		public static Object MakePlaceholder(string assetName, Type asked, byte[] bytes) {
			Object asset = null;
			if (asked.IsAssignableFrom(typeof(Texture2D))) {
				asset = Texture2D.FromImageBytes(assetName, bytes);
			} else if (asked.IsAssignableFrom(typeof(AudioClip))) {
				asset = new AudioClip();
			} else if (asked.IsAssignableFrom(typeof(Sprite))) {
				Texture2D texture = Texture2D.FromImageBytes(assetName, bytes);
				asset = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			} else if (asked.IsAssignableFrom(typeof(TextAsset))) {
				asset = new TextAsset(bytes);
			} else if (asked.IsAssignableFrom(typeof(GameObject))) {
				asset = EngineHost.CreatePrefab(assetName);
			}
			if (asset != null)
				asset.name = assetName;
			return asset;
		}
	}
}
