// Stand-in for UnityEngine.YieldInstruction (Unity engine): base of the things a coroutine may yield to wait.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
