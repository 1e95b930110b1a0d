// Stand-in for UnityEngine.MonoBehaviour (Unity engine): base of scripts. Lifecycle methods (Awake, OnEnable, Start,
// Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, ...) are found by name through reflection and called by
// EngineHost; this class adds coroutines, Invoke by method name and print.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

		public static void print(object message) {
			Debug.Log(message);
		}

		/// <summary>Runs the routine at once up to its first yield, then each frame after Update.
		/// Returns null (and logs) when the GameObject is inactive, as Unity does.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			return StartRoutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName) {
			return StartByName(methodName, false, null);
		}

		public Coroutine StartCoroutine(string methodName, object value) {
			return StartByName(methodName, true, value);
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine) {
			return StartRoutine(routine, null);
		}

		Coroutine StartByName(string methodName, bool hasArg, object value) {
			object[] args;
			MethodInfo m = ScriptMethods.ForMessage(GetType(), methodName, hasArg, value, out args);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (!CanRunCoroutines())
				return null;
			IEnumerator routine;
			try {
				routine = (IEnumerator)m.Invoke(this, args);
			} catch (TargetInvocationException e) {
				EngineHost.ReportException(e.InnerException ?? e, this, methodName);
				return null;
			}
			return StartRoutine(routine, methodName);
		}

		bool CanRunCoroutines() {
			if (!ReferenceEquals(owner, null) && !owner.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return false;
			}
			return true;
		}

		Coroutine StartRoutine(IEnumerator routine, string methodName) {
			if (routine == null) {
				Debug.LogError("StartCoroutine: the routine is null");
				return null;
			}
			if (!CanRunCoroutines())
				return null;
			Coroutine c = new Coroutine(this, routine, methodName);
			EngineHost.AddCoroutine(c);
			c.Step();
			return c;
		}

		/// <summary>Stops every coroutine of this behaviour that was started by that method name.</summary>
		public void StopCoroutine(string methodName) {
			EngineHost.StopCoroutines(this, c => c.methodName == methodName);
		}

		public void StopCoroutine(IEnumerator routine) {
			EngineHost.StopCoroutines(this, c => ReferenceEquals(c.routine, routine));
		}

		public void StopCoroutine(Coroutine routine) {
			EngineHost.StopCoroutines(this, c => ReferenceEquals(c, routine));
		}

		public void StopAllCoroutines() {
			EngineHost.StopCoroutines(this, c => true);
		}

		/// <summary>Calls the parameterless method of that name after time seconds of game time.</summary>
		public void Invoke(string methodName, float time) {
			EngineHost.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			EngineHost.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke() {
			EngineHost.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName) {
			EngineHost.CancelInvokes(this, methodName);
		}

		public bool IsInvoking() {
			return EngineHost.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName) {
			return EngineHost.IsInvoking(this, methodName);
		}
	}
}
