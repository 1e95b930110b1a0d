// Stand-in for UnityEngine.TextAsset (Unity engine): a text or binary file's content (text and bytes).
using System;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data;
		string decoded;

		public TextAsset() : this(new byte[0]) {
		}

		public TextAsset(string text) {
			decoded = text ?? "";
			data = Encoding.UTF8.GetBytes(decoded);
			Resources.Track(this);
		}

		public TextAsset(byte[] bytes) {
			data = bytes ?? new byte[0];
			Resources.Track(this);
		}

		/// <summary>The content decoded as UTF-8 (a leading byte-order mark is dropped).</summary>
		public string text {
			get {
				if (decoded == null) {
					int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
					decoded = Encoding.UTF8.GetString(data, skip, data.Length - skip);
				}
				return decoded;
			}
		}

		public byte[] bytes {
			get { return data; }
		}

		public override string ToString() {
			return text;
		}
	}
}
