// Stand-in for UnityEngine.Caching (Unity engine): an in-memory cache of bundle downloads by url and version, filled
// by WWW.LoadFromCacheOrDownload (or by the host).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Caching
	{
		static readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();

		static string Key(string url, int version) {
			return version + "|" + url;
		}

		public static bool IsVersionCached(string url, int version) {
			lock (cache) {
				return url != null && cache.ContainsKey(Key(url, version));
			}
		}

		public static bool CleanCache() {
			lock (cache) {
				cache.Clear();
			}
			return true;
		}

		// ---- host side (WWW uses these too) ----

		/// <summary>Puts bytes in the cache as if this url and version had been downloaded.</summary>
		public static void Store(string url, int version, byte[] bytes) {
			lock (cache) {
				cache[Key(url, version)] = bytes;
			}
		}

		internal static byte[] Lookup(string url, int version) {
			lock (cache) {
				byte[] bytes;
				return url != null && cache.TryGetValue(Key(url, version), out bytes) ? bytes : null;
			}
		}

		public static void ResetState() {
			CleanCache();
		}
	}
}
