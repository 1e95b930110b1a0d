// Stand-in for UnityEngine.ParticleEmitter (Unity engine, legacy particles): counts Emit calls; nothing is shown.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;

		/// <summary>How many times Emit was called (host reads it).</summary>
		public int emitCount { get; private set; }

		public void Emit() {
			emitCount++;
		}
	}
}
