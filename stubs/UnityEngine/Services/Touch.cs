// Stand-in for UnityEngine.Touch (Unity engine): one finger's state for a frame; the host builds these for Input.
namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }

		public Touch(int fingerId, Vector2 position, TouchPhase phase) {
			this.fingerId = fingerId;
			this.position = position;
			this.phase = phase;
			deltaPosition = new Vector2(0f, 0f);
			deltaTime = 0f;
			tapCount = phase == TouchPhase.Began ? 1 : 0;
		}
	}
}
