// Stand-in for UnityEngine.Ray (Unity engine): an origin and a normalized direction.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 rayOrigin;
		Vector3 rayDirection;

		public Ray(Vector3 origin, Vector3 direction) {
			rayOrigin = origin;
			rayDirection = direction.normalized;
		}

		public Vector3 origin {
			get { return rayOrigin; }
			set { rayOrigin = value; }
		}

		public Vector3 direction {
			get { return rayDirection; }
			set { rayDirection = value.normalized; }
		}

		public Vector3 GetPoint(float distance) {
			return rayOrigin + rayDirection * distance;
		}
	}
}
