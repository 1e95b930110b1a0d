// Stand-in for UnityEngine.AssetBundleCreateRequest (Unity engine): the result of AssetBundle.CreateFromMemory,
// done at once.
namespace UnityEngine
{
	public class AssetBundleCreateRequest : AsyncOperation
	{
		/// <summary>The bundle; null when the bytes were not a readable bundle (a zip archive).</summary>
		public AssetBundle assetBundle { get; private set; }

		internal AssetBundleCreateRequest(AssetBundle bundle) {
			assetBundle = bundle;
		}

		public override bool isDone {
			get { return true; }
		}
	}
}
