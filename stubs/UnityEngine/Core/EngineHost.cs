// Host entry of the UnityEngine stand-in (no Unity counterpart): holds every GameObject in creation order and runs
// the frame loop the real engine would run: Start for new behaviours, FixedUpdate, Update, coroutine steps, due
// Invokes, LateUpdate, then the end of the frame (pending Destroys, a pending LoadLevel, Input.EndFrame()).
// The example and the tests drive the game through Reset/Frame/RunFrames/RunUntil and build scenes via SceneBuilder.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		sealed class PendingInvoke
		{
			public MonoBehaviour owner;
			public string methodName;
			public float due;
			public float repeatRate;
			public bool cancelled;
		}

		sealed class PendingDestroy
		{
			public Object target;
			public float due;
		}

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> startQueue = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<PendingDestroy> destroyQueue = new List<PendingDestroy>();
		static string pendingLevel;
		static float fixedAccumulator;

		/// <summary>When true, an exception thrown by a script (lifecycle method, coroutine, message, Invoke) is rethrown
		/// to the caller of Frame (tests set it); when false it is printed to stderr and the frame goes on.</summary>
		public static bool ThrowOnError;

		/// <summary>Builds the objects of a scene; called with the scene name when a LoadLevel takes effect.</summary>
		public static Action<string> SceneBuilder;

		/// <summary>Scene names by build index (index 0 is the boot scene); Application.LoadLevel(int) maps through it.</summary>
		public static string[] SceneNames = new string[0];

		/// <summary>Name of the current scene (Application.loadedLevelName); the host may set the first one.</summary>
		public static string LoadedLevelName = "";

		/// <summary>Build index of the current scene (its place in SceneNames, or -1).</summary>
		public static int LoadedLevel;

		/// <summary>Live scene objects (not prefabs), active or not, in creation order.</summary>
		public static IEnumerable<GameObject> SceneObjects {
			get {
				List<GameObject> result = new List<GameObject>();
				foreach (GameObject go in objects)
					if (!go.destroyed && !go.isAsset)
						result.Add(go);
				return result;
			}
		}

		/// <summary>A prefab: an asset GameObject that no lifecycle runs on and Find skips; Object.Instantiate makes
		/// live copies of it. Objects parented under it become part of it.</summary>
		public static GameObject CreatePrefab(string name) {
			return GameObject.CreateAsset(name);
		}

		/// <summary>Destroys every object (prefabs too, OnDestroy runs on awoken scripts and its errors are only printed),
		/// drops coroutines, Invokes and pending work, sets the clock to 0 and clears PlayerPrefs, Input and Application
		/// state. SceneBuilder, SceneNames and ThrowOnError are kept.</summary>
		public static void Reset() {
			bool throwSetting = ThrowOnError;
			ThrowOnError = false;
			try {
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && ReferenceEquals(go.transform.parentTransform, null))
						DestroyGameObject(go);
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed)
						DestroyGameObject(go);
			} finally {
				ThrowOnError = throwSetting;
			}
			objects.Clear();
			startQueue.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			pendingLevel = null;
			fixedAccumulator = 0f;
			LoadedLevelName = "";
			LoadedLevel = 0;
			Time.ResetClock();
			PlayerPrefs.DeleteAll();
			Application.ResetState();
			Input.ResetState();
		}

		/// <summary>Runs one frame of deltaTime seconds (scaled by Time.timeScale for game time).</summary>
		public static void Frame(float deltaTime = 1f / 30f) {
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			float scaled = deltaTime * Time.timeScale;
			Time.deltaTime = scaled;
			Time.time += scaled;

			RunStarts();

			fixedAccumulator += scaled;
			while (fixedAccumulator >= Time.fixedDeltaTime) {
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				Time.InFixedUpdate = true;
				try {
					RunPass("FixedUpdate");
				} finally {
					Time.InFixedUpdate = false;
				}
			}

			RunPass("Update");
			RunCoroutines();
			RunInvokes();
			RunPass("LateUpdate");
			EndOfFrame();
		}

		public static void RunFrames(int n, float dt = 1f / 30f) {
			for (int i = 0; i < n; i++)
				Frame(dt);
		}

		/// <summary>Runs frames until cond is true (checked before the first frame and after each); false if it
		/// still is not after maxFrames.</summary>
		public static bool RunUntil(Func<bool> cond, int maxFrames = 10000, float dt = 1f / 30f) {
			if (cond())
				return true;
			for (int i = 0; i < maxFrames; i++) {
				Frame(dt);
				if (cond())
					return true;
			}
			return false;
		}

		/// <summary>Scene change at the end of the current frame (Application.LoadLevel); the last call wins.</summary>
		public static void LoadLevel(string name) {
			pendingLevel = name;
		}

		/// <summary>Host broadcast: calls the method (with arg when not null) on every MonoBehaviour of every active scene
		/// object, e.g. SendToAll("OnApplicationPause", true).</summary>
		public static void SendToAll(string method, object arg = null) {
			foreach (GameObject go in objects.ToArray()) {
				if (go.destroyed || go.isAsset || !go.activeInHierarchy)
					continue;
				foreach (Component c in go.components.ToArray()) {
					if (!(c is MonoBehaviour) || c.destroyed)
						continue;
					object[] args;
					MethodInfo m = ScriptMethods.ForMessage(c.GetType(), method, arg != null, arg, out args);
					if (m != null)
						ScriptMethods.Call(m, c, args);
				}
			}
		}

		/// <summary>Calls OnGUI on every enabled behaviour of the active scene objects (the frame loop does not).</summary>
		public static void CallOnGUI() {
			RunPass("OnGUI");
		}

		// ---- registry and queries ----

		/// <summary>The registry itself (no copy): only for loops that call no script code.</summary>
		internal static List<GameObject> AllObjects {
			get { return objects; }
		}

		internal static void Register(GameObject go) {
			objects.Add(go);
		}

		internal static IEnumerable<GameObject> ActiveSceneObjects() {
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && !go.isAsset && go.activeInHierarchy)
					yield return go;
		}

		internal static IEnumerable<Object> FindOfType(Type type) {
			bool wantObjects = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in ActiveSceneObjects()) {
				if (wantObjects)
					yield return go;
				foreach (Component c in go.components.ToArray())
					if (type.IsInstanceOfType(c))
						yield return c;
			}
		}

		/// <summary>The object and its descendants, depth first; without includeInactive only active ones.</summary>
		internal static List<GameObject> Subtree(GameObject root, bool includeInactive) {
			List<GameObject> result = new List<GameObject>();
			if (!includeInactive && !root.activeInHierarchy)
				return result;
			AddSubtree(root, includeInactive, result);
			return result;
		}

		static void AddSubtree(GameObject go, bool includeInactive, List<GameObject> result) {
			result.Add(go);
			foreach (Transform child in go.transform.children)
				if (includeInactive || child.owner.activeSelf)
					AddSubtree(child.owner, includeInactive, result);
		}

		internal static void MarkAsset(GameObject go) {
			foreach (GameObject g in Subtree(go, true))
				g.isAsset = true;
		}

		static bool IsLive(GameObject go) {
			return !ReferenceEquals(go, null) && !go.destroyed && !go.isAsset;
		}

		static bool IsEnabled(Component c) {
			Behaviour b = c as Behaviour;
			return ReferenceEquals(b, null) || b.enabledFlag;
		}

		// ---- lifecycle ----

		/// <summary>Applies a change that may alter activeInHierarchy below go (SetActive, re-parenting) and runs
		/// Awake/OnEnable or OnDisable on the objects whose state changed.</summary>
		internal static void ChangeHierarchy(GameObject go, Action change) {
			List<GameObject> tree = Subtree(go, true);
			bool[] before = new bool[tree.Count];
			for (int i = 0; i < tree.Count; i++)
				before[i] = tree[i].activeInHierarchy;
			change();
			for (int i = 0; i < tree.Count; i++) {
				GameObject g = tree[i];
				if (!IsLive(g))
					continue;
				bool now = g.activeInHierarchy;
				if (now && !before[i])
					ActivateObject(g);
				else if (!now && before[i])
					DeactivateObject(g);
			}
		}

		internal static void ActivateObject(GameObject go) {
			foreach (Component c in go.components.ToArray())
				if (ReferenceEquals(c.owner, go) && !c.destroyed && go.activeInHierarchy)
					ActivateComponent(c);
		}

		static void DeactivateObject(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				if (c.enableCalled) {
					c.enableCalled = false;
					ScriptMethods.CallIfPresent(c, "OnDisable");
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null))
					StopCoroutines(mb, x => true);
			}
		}

		static void ActivateComponent(Component c) {
			if (!c.awoken) {
				c.awoken = true;
				ScriptMethods.CallIfPresent(c, "Awake");
			}
			if (c.destroyed || !IsLive(c.owner) || !c.owner.activeInHierarchy)
				return;
			if (IsEnabled(c) && !c.enableCalled) {
				c.enableCalled = true;
				ScriptMethods.CallIfPresent(c, "OnEnable");
			}
			if (!c.started)
				startQueue.Add(c);
		}

		internal static void ComponentAdded(Component c) {
			if (IsLive(c.owner) && c.owner.activeInHierarchy)
				ActivateComponent(c);
		}

		internal static void EnabledChanged(Behaviour b) {
			if (b.destroyed || !b.awoken || !IsLive(b.owner) || !b.owner.activeInHierarchy)
				return;
			if (b.enabledFlag && !b.enableCalled) {
				b.enableCalled = true;
				ScriptMethods.CallIfPresent(b, "OnEnable");
				if (!b.started)
					startQueue.Add(b);
			} else if (!b.enabledFlag && b.enableCalled) {
				b.enableCalled = false;
				ScriptMethods.CallIfPresent(b, "OnDisable");
			}
		}

		static bool CanRun(Component c) {
			return !c.destroyed && IsLive(c.owner) && IsEnabled(c) && c.owner.activeInHierarchy;
		}

		static void RunStarts() {
			for (int i = 0; i < startQueue.Count; i++) {
				Component c = startQueue[i];
				if (c.started || !c.awoken || !CanRun(c))
					continue;
				c.started = true;
				ScriptMethods.CallIfPresent(c, "Start");
			}
			startQueue.Clear();
		}

		static void RunPass(string method) {
			foreach (GameObject go in objects.ToArray()) {
				if (go.destroyed || go.isAsset || !go.activeInHierarchy)
					continue;
				foreach (Component c in go.components.ToArray())
					if (c.started && CanRun(c))
						ScriptMethods.CallIfPresent(c, method);
			}
		}

		// ---- coroutines ----

		internal static void AddCoroutine(Coroutine c) {
			coroutines.Add(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which) {
			foreach (Coroutine c in coroutines)
				if (!c.done && ReferenceEquals(c.owner, owner) && which(c))
					c.Stop();
		}

		/// <summary>Resumes every coroutine whose wait is over; sweeps again while some ran, so a coroutine waiting on
		/// one that just ended resumes in the same frame. Each coroutine steps at most once per frame.</summary>
		static void RunCoroutines() {
			bool stepped = true;
			while (stepped) {
				stepped = false;
				foreach (Coroutine c in coroutines.ToArray()) {
					if (c.done)
						continue;
					if (c.owner.destroyed || (!ReferenceEquals(c.owner.owner, null) && c.owner.owner.destroyed)) {
						c.Stop();
						continue;
					}
					if (c.lastStepFrame == Time.frameCount || !c.IsReady())
						continue;
					c.Step();
					stepped = true;
				}
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float repeatRate) {
			invokes.Add(new PendingInvoke { owner = owner, methodName = methodName, due = Time.time + delay, repeatRate = repeatRate });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string methodName) {
			foreach (PendingInvoke p in invokes)
				if (ReferenceEquals(p.owner, owner) && (methodName == null || p.methodName == methodName))
					p.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName) {
			foreach (PendingInvoke p in invokes)
				if (!p.cancelled && ReferenceEquals(p.owner, owner) && (methodName == null || p.methodName == methodName))
					return true;
			return false;
		}

		static void RunInvokes() {
			foreach (PendingInvoke p in invokes.ToArray()) {
				if (p.cancelled)
					continue;
				if (p.owner.destroyed) {
					p.cancelled = true;
					continue;
				}
				if (Time.time < p.due)
					continue;
				if (p.repeatRate > 0f)
					p.due += p.repeatRate;
				else
					p.cancelled = true;
				MethodInfo m = ScriptMethods.NoArgs(p.owner.GetType(), p.methodName);
				if (m == null) {
					Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.methodName + " couldn't be called.");
					continue;
				}
				ScriptMethods.Call(m, p.owner, null);
			}
			invokes.RemoveAll(p => p.cancelled);
		}

		// ---- messages ----

		internal static void SendMessage(GameObject go, string methodName, bool hasArg, object arg, SendMessageOptions options, bool broadcast) {
			if (go.destroyed)
				return;
			List<GameObject> targets = broadcast ? Subtree(go, false) : new List<GameObject> { go };
			if (broadcast && targets.Count == 0)
				targets.Add(go);
			bool received = false;
			foreach (GameObject target in targets) {
				foreach (Component c in target.components.ToArray()) {
					if (!(c is MonoBehaviour) || c.destroyed)
						continue;
					object[] args;
					MethodInfo m = ScriptMethods.ForMessage(c.GetType(), methodName, hasArg, arg, out args);
					if (m == null)
						continue;
					received = true;
					ScriptMethods.Call(m, c, args);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError((broadcast ? "BroadcastMessage " : "SendMessage ") + methodName + " has no receiver! (on '" + go.name + "')");
		}

		internal static void ReportException(Exception e, Object context, string method) {
			if (ThrowOnError)
				ScriptMethods.Rethrow(e);
			string where = ReferenceEquals(context, null) ? method : context.GetType().Name + "." + method;
			Console.Error.WriteLine("Exception in " + where + ": " + e);
		}

		// ---- destruction and scene loading ----

		internal static void QueueDestroy(Object target, float delay) {
			if (target.destroyed)
				return;
			destroyQueue.Add(new PendingDestroy { target = target, due = Time.time + (delay > 0f ? delay : 0f) });
		}

		internal static void DestroyNow(Object target) {
			if (target.destroyed)
				return;
			GameObject go = target as GameObject;
			if (!ReferenceEquals(go, null)) {
				DestroyGameObject(go);
				return;
			}
			if (target is Transform) {
				Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
				return;
			}
			Component c = target as Component;
			if (!ReferenceEquals(c, null)) {
				DestroyComponent(c);
				return;
			}
			target.destroyed = true;
		}

		static void DestroyComponent(Component c) {
			GameObject go = c.owner;
			if (IsLive(go)) {
				if (c.enableCalled) {
					c.enableCalled = false;
					ScriptMethods.CallIfPresent(c, "OnDisable");
				}
				if (c.awoken)
					ScriptMethods.CallIfPresent(c, "OnDestroy");
			}
			if (!ReferenceEquals(go, null))
				go.components.Remove(c);
			c.destroyed = true;
		}

		/// <summary>OnDisable and OnDestroy on the scripts of the object and its children, then all are gone.</summary>
		static void DestroyGameObject(GameObject go) {
			List<GameObject> tree = Subtree(go, true);
			foreach (GameObject g in tree) {
				if (!IsLive(g))
					continue;
				foreach (Component c in g.components.ToArray()) {
					if (c.destroyed)
						continue;
					if (c.enableCalled) {
						c.enableCalled = false;
						ScriptMethods.CallIfPresent(c, "OnDisable");
					}
					if (c.awoken)
						ScriptMethods.CallIfPresent(c, "OnDestroy");
				}
			}
			go.transform.DetachSilently();
			foreach (GameObject g in tree) {
				g.destroyed = true;
				foreach (Component c in g.components)
					c.destroyed = true;
			}
			objects.RemoveAll(g => g.destroyed);
		}

		static void EndOfFrame() {
			for (int guard = 0; guard < 100; guard++) {
				List<PendingDestroy> due = destroyQueue.FindAll(p => p.due <= Time.time);
				if (due.Count == 0)
					break;
				destroyQueue.RemoveAll(p => p.due <= Time.time);
				foreach (PendingDestroy p in due)
					DestroyNow(p.target);
			}
			destroyQueue.RemoveAll(p => p.target.destroyed);
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				DoLoadLevel(level);
			}
			Input.EndFrame();
		}

		static void DoLoadLevel(string name) {
			foreach (GameObject go in objects.ToArray())
				if (IsLive(go) && ReferenceEquals(go.transform.parentTransform, null) && !go.keptOnLoad)
					DestroyGameObject(go);
			destroyQueue.RemoveAll(p => p.target.destroyed);
			LoadedLevelName = name;
			LoadedLevel = SceneNames == null ? -1 : Array.IndexOf(SceneNames, name);
			Time.LevelLoadTime = Time.time;
			if (SceneBuilder != null) {
				try {
					SceneBuilder(name);
				} catch (Exception e) {
					ReportException(e, null, "SceneBuilder(\"" + name + "\")");
				}
			}
			SendToAll("OnLevelWasLoaded", LoadedLevel);
		}
	}
}
