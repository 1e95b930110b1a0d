// Stand-in for UnityEngine.AndroidJavaClass (Unity engine, Android bridge): a Java class handle; see AndroidJavaObject.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) {
		}
	}
}
