// Stand-in for UnityEngine.NetworkReachability (Unity engine): the values Application.internetReachability can take.
namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}
}
