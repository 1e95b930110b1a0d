// Stand-in for UnityEngine.BoxCollider2D (Unity engine, 4.3 API with `center`): a box (center/size in local units,
// scaled by the object's world scale) for Physics.Raycast picking. As in Unity, a box never sized by the code takes the
// size of the object's sprite (rect / pixelsPerUnit), else 1x1.
namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		Vector2 boxSize;
		bool sizeSet;

		public Vector2 center { get; set; }

		public Vector2 size {
			get {
				if (sizeSet)
					return boxSize;
				SpriteRenderer spriteRenderer = gameObject != null ? gameObject.GetComponent<SpriteRenderer>() : null;
				if (spriteRenderer != null && spriteRenderer.sprite != null)
					return spriteRenderer.sprite.worldSize;
				return new Vector2(1f, 1f);
			}
			set {
				boxSize = value;
				sizeSet = true;
			}
		}

		internal override void GetWorldBox(out Vector2 worldCenter, out Vector2 worldSize) {
			Vector3 position = transform.position;
			Vector3 scale = Physics.WorldScale(transform);
			Vector2 local = center;
			Vector2 s = size;
			worldCenter = new Vector2(position.x + local.x * scale.x, position.y + local.y * scale.y);
			worldSize = new Vector2(System.Math.Abs(s.x * scale.x), System.Math.Abs(s.y * scale.y));
		}
	}
}
