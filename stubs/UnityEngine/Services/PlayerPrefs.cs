// Stand-in for UnityEngine.PlayerPrefs (Unity engine): an in-memory key/value store (nothing is written to disk).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>How many times Save was called (host reads it).</summary>
		public static int SaveCount;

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

		public static void SetFloat(string key, float value) {
			values[key] = value;
		}

		public static float GetFloat(string key, float defaultValue) {
			object v;
			return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static float GetFloat(string key) {
			return GetFloat(key, 0f);
		}

		public static void SetString(string key, string value) {
			values[key] = value;
		}

		public static string GetString(string key, string defaultValue) {
			object v;
			return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static string GetString(string key) {
			return GetString(key, "");
		}

		public static bool HasKey(string key) {
			return values.ContainsKey(key);
		}

		public static void DeleteKey(string key) {
			values.Remove(key);
		}

		public static void DeleteAll() {
			values.Clear();
			SaveCount = 0;
		}

		public static void Save() {
			SaveCount++;
		}
	}
}
