// Stand-in for UnityEngine.Texture2D (Unity engine): a blank texture of a given size. Images loaded from files take
// their size from the PNG or JPEG header; the pixels are not decoded.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}

		/// <summary>A blank texture named <paramref name="name"/> sized from image file bytes (2x2 when unreadable).</summary>
		internal static Texture2D FromImageBytes(string name, byte[] bytes) {
			int w, h;
			if (!ReadPngSize(bytes, out w, out h) && !ReadJpegSize(bytes, out w, out h)) {
				w = 2;
				h = 2;
			}
			Texture2D texture = new Texture2D(w, h);
			texture.name = name;
			return texture;
		}

		static bool ReadPngSize(byte[] b, out int w, out int h) {
			w = h = 0;
			if (b == null || b.Length < 24 || b[0] != 0x89 || b[1] != (byte)'P' || b[2] != (byte)'N' || b[3] != (byte)'G')
				return false;
			w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
			h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
			return w > 0 && h > 0;
		}

		static bool ReadJpegSize(byte[] b, out int w, out int h) {
			w = h = 0;
			if (b == null || b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8)
				return false;
			int i = 2;
			while (i + 9 < b.Length) {
				if (b[i] != 0xFF) {
					i++;
					continue;
				}
				int marker = b[i + 1];
				if (marker == 0xFF) {
					i++;
					continue;
				}
				int length = (b[i + 2] << 8) | b[i + 3];
				bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (startOfFrame) {
					h = (b[i + 5] << 8) | b[i + 6];
					w = (b[i + 7] << 8) | b[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + length;
			}
			return false;
		}
	}
}
