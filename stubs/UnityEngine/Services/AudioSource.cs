// Stand-in for UnityEngine.AudioSource (Unity engine): playback state only; isPlaying is true from Play until Stop.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }

		/// <summary>How many times Play was called (host reads it).</summary>
		public int playCount { get; private set; }

		public void Play() {
			isPlaying = true;
			playCount++;
		}

		public void Stop() {
			isPlaying = false;
		}
	}
}
