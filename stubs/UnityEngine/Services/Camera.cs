// Stand-in for UnityEngine.Camera (Unity engine): viewport state plus a plain orthographic mapping between screen pixels
// (Screen.width x Screen.height, through the camera's normalized rect) and world space around the camera's position.
// Rotation is ignored; the camera looks along +z.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float fixedAspect = -1f;

		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; } = true;
		public float depth { get; set; }
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera on an active object tagged "MainCamera", else the first such camera.</summary>
		public static Camera main {
			get {
				Camera first = null;
				foreach (GameObject go in EngineHost.SceneObjects) {
					if (go == null || !go.activeInHierarchy)
						continue;
					Camera cam = go.GetComponent<Camera>();
					if (cam == null || !cam.enabled)
						continue;
					if (go.tag == "MainCamera")
						return cam;
					if (first == null)
						first = cam;
				}
				return first;
			}
		}

		public float pixelWidth {
			get { return Screen.width * rect.width; }
		}

		public float pixelHeight {
			get { return Screen.height * rect.height; }
		}

		/// <summary>Width / height of the viewport in pixels, unless set.</summary>
		public float aspect {
			get {
				if (fixedAspect > 0f)
					return fixedAspect;
				float h = pixelHeight;
				return h > 0f ? pixelWidth / h : 1f;
			}
			set { fixedAspect = value; }
		}

		public void ResetAspect() {
			fixedAspect = -1f;
		}

		/// <summary>Screen pixels (z = distance in front of the camera) to world.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Vector3 eye = transform.position;
			float w = pixelWidth, h = pixelHeight;
			float vx = w > 0f ? (position.x - rect.x * Screen.width) / w : 0.5f;
			float vy = h > 0f ? (position.y - rect.y * Screen.height) / h : 0.5f;
			return new Vector3(
				eye.x + (vx - 0.5f) * 2f * orthographicSize * aspect,
				eye.y + (vy - 0.5f) * 2f * orthographicSize,
				eye.z + position.z);
		}

		/// <summary>World to screen pixels; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 eye = transform.position;
			float halfHeight = orthographicSize;
			float halfWidth = orthographicSize * aspect;
			float vx = halfWidth != 0f ? (position.x - eye.x) / (2f * halfWidth) + 0.5f : 0.5f;
			float vy = halfHeight != 0f ? (position.y - eye.y) / (2f * halfHeight) + 0.5f : 0.5f;
			return new Vector3(
				rect.x * Screen.width + vx * pixelWidth,
				rect.y * Screen.height + vy * pixelHeight,
				position.z - eye.z);
		}

		/// <summary>A ray from the camera's plane at that screen point, pointing along +z.</summary>
		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
			return new Ray(origin, new Vector3(0f, 0f, 1f));
		}
	}
}
