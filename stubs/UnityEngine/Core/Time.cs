// Stand-in for UnityEngine.Time (Unity engine): game time advanced by EngineHost.Frame (deltaTime = frame step * timeScale).
namespace UnityEngine
{
	public sealed class Time
	{
		static float frameDelta;
		static float scale = 1f;
		static float fixedStep = 0.02f;

		/// <summary>Game time at the start of this frame (scaled).</summary>
		public static float time { get; internal set; }

		/// <summary>The scaled step of this frame; inside FixedUpdate it is fixedDeltaTime, as in Unity.</summary>
		public static float deltaTime {
			get { return InFixedUpdate ? fixedStep : frameDelta; }
			internal set { frameDelta = value; }
		}

		public static float unscaledDeltaTime { get; internal set; }

		public static float timeScale {
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime {
			get { return fixedStep; }
			set { fixedStep = value > 0f ? value : 0.02f; }
		}

		public static float fixedTime { get; internal set; }

		/// <summary>Unscaled time since the host's last Reset (advances with each frame's step).</summary>
		public static float realtimeSinceStartup { get; internal set; }

		public static float timeSinceLevelLoad {
			get { return time - LevelLoadTime; }
		}

		public static int frameCount { get; internal set; }

		internal static bool InFixedUpdate;
		internal static float LevelLoadTime;

		internal static void ResetClock() {
			time = 0f;
			frameDelta = 0f;
			unscaledDeltaTime = 0f;
			scale = 1f;
			fixedStep = 0.02f;
			fixedTime = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			InFixedUpdate = false;
			LevelLoadTime = 0f;
		}
	}
}
