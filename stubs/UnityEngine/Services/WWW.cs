// Stand-in for UnityEngine.WWW (Unity engine): http(s) urls are fetched for real with HttpClient in the background (GET,
// or POST when there is post data) and the object becomes isDone; file:// urls read the file. The host can set
// WWW.Fetch to answer requests itself. With Application.internetReachability NotReachable, http(s) requests fail at once.
// The coroutine runner waits on the public isDone property.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		/// <summary>
		/// Host hook: when set, called (on a worker thread) instead of the network with (url, postData or null); return
		/// the response bytes, or throw to make the request fail with the exception's message as error.
		/// </summary>
		public static Func<string, byte[], byte[]> Fetch;

		readonly object gate = new object();
		volatile bool done;
		byte[] responseBytes;
		string responseError;
		AssetBundle bundle;
		bool bundleMade;

		public string url { get; private set; }

		public WWW(string url) : this(url, (byte[])null, null) {
		}

		public WWW(string url, byte[] postData) : this(url, postData, null) {
		}

		public WWW(string url, byte[] postData, Hashtable headers) {
			this.url = url;
			Start(postData, headers, -1);
		}

		WWW(string url, int version) {
			this.url = url;
			byte[] cached = Caching.Lookup(url, version);
			if (cached != null)
				Finish(cached, null);
			else
				Start(null, null, version);
		}

		/// <summary>Served from Caching when this url and version were fetched before; else downloaded and cached.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) {
			return new WWW(url, version);
		}

		public bool isDone {
			get { return done; }
		}

		public float progress {
			get { return done ? 1f : 0f; }
		}

		/// <summary>Null on success, else a message (also for a non-2xx reply). Null while not done.</summary>
		public string error {
			get { lock (gate) return responseError; }
		}

		public byte[] bytes {
			get { lock (gate) return responseBytes ?? new byte[0]; }
		}

		public string text {
			get {
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		/// <summary>The bundle in the downloaded bytes (a zip archive); null while not done, on error, or when not a bundle.</summary>
		public AssetBundle assetBundle {
			get {
				if (!done || error != null)
					return null;
				if (!bundleMade) {
					bundleMade = true;
					bundle = AssetBundle.FromZipBytes(bytes);
				}
				return bundle;
			}
		}

		public static string EscapeURL(string s) {
			return System.Web.HttpUtility.UrlEncode(s ?? "", Encoding.UTF8);
		}

		public static string UnEscapeURL(string s) {
			return System.Web.HttpUtility.UrlDecode(s ?? "", Encoding.UTF8);
		}

		/// <summary>Nothing to release; a request still running just finishes unseen.</summary>
		public void Dispose() {
		}

		void Finish(byte[] data, string failure) {
			lock (gate) {
				responseBytes = data;
				responseError = failure;
			}
			done = true;
		}

		void Start(byte[] postData, Hashtable headers, int cacheVersion) {
			string target = url ?? "";
			Func<string, byte[], byte[]> fetch = Fetch;
			bool http = target.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
				|| target.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
			if (fetch == null && http && Application.internetReachability == NetworkReachability.NotReachable) {
				Finish(null, "Could not resolve host: no internet connection");
				return;
			}
			if (fetch == null && !http && !target.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) {
				Finish(null, "Unsupported URL: " + target);
				return;
			}
			Task.Run(async () => {
				try {
					byte[] data;
					if (fetch != null)
						data = fetch(target, postData);
					else if (!http)
						data = File.ReadAllBytes(new Uri(target).LocalPath);
					else
						data = await Download(target, postData, headers);
					if (cacheVersion >= 0 && data != null)
						Caching.Store(target, cacheVersion, data);
					Finish(data, null);
				} catch (Exception e) {
					Exception inner = e is AggregateException && e.InnerException != null ? e.InnerException : e;
					Finish(null, string.IsNullOrEmpty(inner.Message) ? inner.GetType().Name : inner.Message);
				}
			});
		}

		static async Task<byte[]> Download(string target, byte[] postData, Hashtable headers) {
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
			string contentType = null;
			if (headers != null) {
				foreach (DictionaryEntry header in headers) {
					string key = Convert.ToString(header.Key);
					string value = Convert.ToString(header.Value);
					if (string.Equals(key, "Content-Type", StringComparison.OrdinalIgnoreCase))
						contentType = value;
					else
						request.Headers.TryAddWithoutValidation(key, value);
				}
			}
			if (postData != null) {
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
			}
			using (HttpResponseMessage response = await client.SendAsync(request)) {
				byte[] data = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode)
					throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
				return data;
			}
		}
	}
}
