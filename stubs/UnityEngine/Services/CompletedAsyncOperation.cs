// Helper of the UnityEngine stand-in (no Unity counterpart of its own): an AsyncOperation that is done at once, as
// returned by Resources.UnloadUnusedAssets.
namespace UnityEngine
{
	internal sealed class CompletedAsyncOperation : AsyncOperation
	{
		public override bool isDone {
			get { return true; }
		}
	}
}
