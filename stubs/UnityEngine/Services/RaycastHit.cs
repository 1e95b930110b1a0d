// Stand-in for UnityEngine.RaycastHit (Unity engine): what Physics.Raycast hit. The collider is the 2D box that was hit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider2D collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }

		public Transform transform {
			get { return collider != null ? collider.transform : null; }
		}
	}
}
