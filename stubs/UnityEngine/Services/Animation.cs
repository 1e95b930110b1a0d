// Stand-in for UnityEngine.Animation (Unity engine, legacy animation): playback state only; nothing moves.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public WrapMode wrapMode { get; set; }
		public bool isPlaying { get; private set; }

		/// <summary>The clip name of the last Play(name) call, null for Play().</summary>
		public string lastPlayed { get; private set; }

		/// <summary>How many times Play was called (host reads it).</summary>
		public int playCount { get; private set; }

		public bool Play() {
			return Play(null);
		}

		public bool Play(string animation) {
			isPlaying = true;
			lastPlayed = animation;
			playCount++;
			return true;
		}

		public void Stop() {
			isPlaying = false;
		}
	}
}
