// Stand-in helper for the Parse SDK's task dispatch: lets a host run game code so that Task continuations run inline, at once.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	/// <summary>
	/// The Parse stand-in returns tasks that are already finished, but <c>task.ContinueWith(...)</c> (used by
	/// NetworkManager, MapHUDController, KCMetaPost, FacebookController) still queues its continuation on the
	/// current TaskScheduler, which is the thread pool unless code runs inside a task of another scheduler.
	/// A host that wants those continuations to run at once, on its own thread, wraps its frame calls:
	/// <c>InlineTaskScheduler.Run(() => EngineHost.Frame());</c>. Exceptions thrown by the action are rethrown.
	/// </summary>
	public sealed class InlineTaskScheduler : TaskScheduler
	{
		public static readonly InlineTaskScheduler Instance = new InlineTaskScheduler();

		/// <summary>Runs action on this thread with this scheduler as TaskScheduler.Current.</summary>
		public static void Run(Action action) {
			Task task = new Task(action);
			task.RunSynchronously(Instance);
			if (task.IsFaulted && task.Exception != null) {
				Exception inner = task.Exception.InnerExceptions.Count == 1 ? task.Exception.InnerException : task.Exception;
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(inner).Throw();
			}
		}

		protected override void QueueTask(Task task) {
			TryExecuteTask(task);
		}

		protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) {
			return TryExecuteTask(task);
		}

		protected override IEnumerable<Task> GetScheduledTasks() {
			return new Task[0];
		}
	}
}
