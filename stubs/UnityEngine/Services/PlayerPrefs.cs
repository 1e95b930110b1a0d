// Stand-in for UnityEngine.PlayerPrefs (Unity engine): an in-memory key/value store (nothing is written to disk).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Save is empty here, where Unity's Save writes pending prefs to disk.
	/// </summary>
	public sealed class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static void SetInt(string key, int value) {
			values[key] = value;
		}

		public static int GetInt(string key, int defaultValue) {
			object v;
			return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static int GetInt(string key) {
			return GetInt(key, 0);
		}

		public static void SetString(string key, string value) {
			values[key] = value;
		}

		public static void DeleteAll() {
			values.Clear();
		}

		public static void Save() {
		}
	}
}
