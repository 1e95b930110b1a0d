// Stand-in for UnityEngine.Input (Unity engine): holds what the host sets for the next frame (touches, key presses).
// EngineHost calls EndFrame() at the end of each frame, which clears the one-frame state.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		static readonly List<Touch> frameTouches = new List<Touch>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

		public static Touch[] touches {
			get { return frameTouches.ToArray(); }
		}

		public static int touchCount {
			get { return frameTouches.Count; }
		}

		public static Touch GetTouch(int index) {
			return frameTouches[index];
		}

		/// <summary>True during the frame in which the host pressed the key.</summary>
		public static bool GetKeyDown(KeyCode key) {
			return keysDown.Contains(key);
		}

		/// <summary>True from the frame of the press until the host releases the key.</summary>
		public static bool GetKey(KeyCode key) {
			return keysHeld.Contains(key);
		}

		// ---- host side ----

		/// <summary>Adds a touch for the next frame.</summary>
		public static void AddTouch(Touch touch) {
			frameTouches.Add(touch);
		}

		/// <summary>Adds a touch for the next frame.</summary>
		public static void AddTouch(int fingerId, Vector2 position, TouchPhase phase) {
			frameTouches.Add(new Touch(fingerId, position, phase));
		}

		/// <summary>Replaces the touches of the next frame.</summary>
		public static void SetTouches(params Touch[] newTouches) {
			frameTouches.Clear();
			if (newTouches != null)
				frameTouches.AddRange(newTouches);
		}

		/// <summary>Presses a key: GetKeyDown is true for the next frame, GetKey until ReleaseKey.</summary>
		public static void PressKey(KeyCode key) {
			keysDown.Add(key);
			keysHeld.Add(key);
		}

		public static void ReleaseKey(KeyCode key) {
			keysHeld.Remove(key);
		}

		/// <summary>End of frame (called by EngineHost): touches and key-down flags are dropped.</summary>
		public static void EndFrame() {
			frameTouches.Clear();
			keysDown.Clear();
		}

		/// <summary>Host/test reset: drops everything, held keys included.</summary>
		public static void ResetState() {
			frameTouches.Clear();
			keysDown.Clear();
			keysHeld.Clear();
		}
	}
}
