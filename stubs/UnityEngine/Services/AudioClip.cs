// Stand-in for UnityEngine.AudioClip (Unity engine): a named clip with a length; no sound data.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Length in seconds; the host may set it (placeholders default to 1 s).</summary>
		public float length { get; set; } = 1f;

		public AudioClip() {
			Resources.Track(this);
		}
	}
}
