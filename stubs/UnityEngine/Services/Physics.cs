// Stand-in for UnityEngine.Physics (Unity engine): Raycast picks, among active scene objects with an enabled Collider2D,
// the nearest one (along z, in front of the ray origin first) whose world box contains the ray origin's x and y.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit();
			Vector3 origin = ray.origin;
			Collider2D best = null;
			float bestDistance = 0f;
			foreach (GameObject go in new List<GameObject>(EngineHost.SceneObjects)) {
				if (go == null || !go.activeInHierarchy)
					continue;
				Collider2D collider = go.GetComponent<Collider2D>();
				if (collider == null || !collider.enabled)
					continue;
				Vector2 center, size;
				collider.GetWorldBox(out center, out size);
				if (origin.x < center.x - size.x / 2f || origin.x > center.x + size.x / 2f
					|| origin.y < center.y - size.y / 2f || origin.y > center.y + size.y / 2f)
					continue;
				float distance = go.transform.position.z - origin.z;
				if (best == null || Closer(distance, bestDistance)) {
					best = collider;
					bestDistance = distance;
				}
			}
			if (best == null)
				return false;
			hitInfo.collider = best;
			hitInfo.distance = bestDistance;
			hitInfo.point = new Vector3(origin.x, origin.y, origin.z + bestDistance);
			return true;
		}

		// Objects in front of the origin beat objects behind it; then the smaller distance wins.
		static bool Closer(float a, float b) {
			if ((a >= 0f) != (b >= 0f))
				return a >= 0f;
			return System.Math.Abs(a) < System.Math.Abs(b);
		}

		/// <summary>The product of the local scales up the parent chain.</summary>
		internal static Vector3 WorldScale(Transform t) {
			float x = 1f, y = 1f, z = 1f;
			for (Transform p = t; p != null; p = p.parent) {
				Vector3 s = p.localScale;
				x *= s.x;
				y *= s.y;
				z *= s.z;
			}
			return new Vector3(x, y, z);
		}
	}
}
