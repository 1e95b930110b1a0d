// Stand-in for UnityEngine.Sprite (Unity engine): a texture region with pivot and pixels-per-unit; nothing is drawn.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;

		public Sprite() {
			Resources.Track(this);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return Create(texture, rect, pivot, 100f);
		}

		/// <summary>Null (with an error line) for a null texture. The new sprite has an empty name, as in Unity.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
			if (texture == null) {
				Debug.LogError("Sprite.Create: texture is null");
				return null;
			}
			Sprite sprite = new Sprite();
			sprite.name = "";
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = pivot;
			sprite.pixelsPerUnit = pixelsPerUnit;
			return sprite;
		}

		/// <summary>Size in world units (rect size / pixelsPerUnit).</summary>
		internal Vector2 worldSize {
			get {
				float ppu = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
				return new Vector2(rect.width / ppu, rect.height / ppu);
			}
		}
	}
}
