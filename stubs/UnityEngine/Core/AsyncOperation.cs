// Stand-in for UnityEngine.AsyncOperation (Unity engine): a coroutine yielding it resumes once isDone is true.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>Subclasses set it (or override the getter) when their work is finished.</summary>
		public virtual bool isDone { get; protected set; }

		public virtual float progress { get; protected set; }

		public int priority { get; set; }
	}
}
