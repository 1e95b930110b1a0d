// Stand-in for UnityEngine.Collider2D (Unity engine): makes its object pickable by Physics.Raycast. A plain Collider2D
// covers a unit box around the object's position (scaled by the object's world scale).
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }

		/// <summary>The world-space box (center and size, both on x and y) used for picking.</summary>
		internal virtual void GetWorldBox(out Vector2 center, out Vector2 size) {
			Vector3 position = transform.position;
			Vector3 scale = Physics.WorldScale(transform);
			center = new Vector2(position.x, position.y);
			size = new Vector2(System.Math.Abs(scale.x), System.Math.Abs(scale.y));
		}
	}
}
