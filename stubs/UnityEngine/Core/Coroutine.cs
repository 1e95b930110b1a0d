// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine of a MonoBehaviour. It steps its IEnumerator
// (a yielded IEnumerator runs nested to its end first) and waits on what was yielded: null (a frame), WaitForSeconds
// (game time), another Coroutine (its end), or anything with a bool isDone property (AsyncOperation, WWW, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool done;

		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;
		float resumeAt;
		internal int lastStepFrame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal bool Contains(IEnumerator e) {
			return stack.Contains(e);
		}

		internal void Stop() {
			done = true;
			stack.Clear();
			waitingOn = null;
		}

		/// <summary>True when what the coroutine last yielded lets it go on.</summary>
		internal bool IsReady() {
			object w = waitingOn;
			if (w == null)
				return true;
			WaitForSeconds seconds = w as WaitForSeconds;
			if (seconds != null)
				return Time.time >= resumeAt;
			Coroutine other = w as Coroutine;
			if (other != null)
				return other.done;
			AsyncOperation operation = w as AsyncOperation;
			if (operation != null)
				return operation.isDone;
			PropertyInfo isDone = ScriptMethods.IsDoneProperty(w.GetType());
			if (isDone != null)
				return (bool)isDone.GetValue(w);
			return true;
		}

		/// <summary>Runs the coroutine up to its next wait (or its end).</summary>
		internal void Step() {
			lastStepFrame = Time.frameCount;
			waitingOn = null;
			while (!done) {
				if (stack.Count == 0) {
					done = true;
					return;
				}
				IEnumerator top = stack.Peek();
				bool moved;
				try {
					moved = top.MoveNext();
				} catch (Exception e) {
					Stop();
					EngineHost.ReportException(e, owner, methodName ?? "coroutine");
					return;
				}
				if (done)
					return;
				if (!moved) {
					// a nested routine ended: its caller resumes at once
					if (stack.Count > 0 && ReferenceEquals(stack.Peek(), top))
						stack.Pop();
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null) {
					stack.Push(nested);
					continue;
				}
				Coroutine other = y as Coroutine;
				if (other != null && (other.done || ReferenceEquals(other, this)))
					continue;
				WaitForSeconds seconds = y as WaitForSeconds;
				if (seconds != null)
					resumeAt = Time.time + seconds.seconds;
				waitingOn = y;
				return;
			}
		}
	}
}
