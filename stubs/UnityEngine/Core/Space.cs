// Stand-in for UnityEngine.Space (Unity engine): the frame Transform.Translate/Rotate work in.
namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}
}
