// Stand-in for UnityEngine.WaitForSeconds (Unity engine): a coroutine yielding it resumes once that much game time has passed.
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}
}
