// Stand-in for UnityEngine.GameObject (Unity engine): a named node of the scene that holds components (a Transform
// first); known to EngineHost in creation order so Find/FindWithTag work. Prefab assets (EngineHost.CreatePrefab) are
// GameObjects too, but no lifecycle runs on them and the Find queries skip them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		readonly Transform transformComponent;
		bool activeSelfFlag = true;
		string tagName = "Untagged";

		/// <summary>A prefab (asset) object, or a child of one: never updated, never found by the Find queries.</summary>
		internal bool isAsset;
		/// <summary>Set on a root by DontDestroyOnLoad.</summary>
		internal bool keptOnLoad;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) : this(false, name) {
		}

		public GameObject(string name, params Type[] components) : this(false, name) {
			if (components != null)
				foreach (Type t in components)
					AddComponent(t);
		}

		GameObject(bool asset, string name) {
			this.name = name;
			isAsset = asset;
			transformComponent = new Transform();
			transformComponent.owner = this;
			components.Add(transformComponent);
			EngineHost.Register(this);
		}

		internal static GameObject CreateAsset(string name) {
			return new GameObject(true, name);
		}

		public GameObject gameObject {
			get { return this; }
		}

		public Transform transform {
			get { return transformComponent; }
		}

		public int layer { get; set; }

		public string tag {
			get { return tagName; }
			set { tagName = value ?? "Untagged"; }
		}

		public bool CompareTag(string tag) {
			return tagName == tag;
		}

		public bool activeSelf {
			get { return activeSelfFlag; }
		}

		/// <summary>Active itself and every parent active.</summary>
		public bool activeInHierarchy {
			get {
				for (Transform t = transformComponent; !ReferenceEquals(t, null); t = t.parentTransform)
					if (!t.owner.activeSelfFlag)
						return false;
				return true;
			}
		}

		/// <summary>Activating runs Awake (first time) and OnEnable on the newly active objects; deactivating runs
		/// OnDisable and stops their coroutines.</summary>
		public void SetActive(bool value) {
			if (activeSelfFlag == value || destroyed)
				return;
			EngineHost.ChangeHierarchy(this, () => activeSelfFlag = value);
		}

		internal void SetActiveSilently(bool value) {
			activeSelfFlag = value;
		}

		/// <summary>Unity 4 shortcut for GetComponent&lt;Camera&gt;().</summary>
		public Camera camera {
			get { return GetComponent<Camera>(); }
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Creates the component (non-public constructors allowed), binds it, and on an active scene object
		/// runs Awake and OnEnable at once; Start runs before its first Update.</summary>
		public Component AddComponent(Type componentType) {
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType))
				throw new ArgumentException("AddComponent: " + componentType + " is not a Component type");
			if (destroyed) {
				Debug.LogError("AddComponent on a destroyed GameObject '" + name + "'");
				return null;
			}
			if (componentType == typeof(Transform))
				return transformComponent;
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.owner = this;
			components.Add(c);
			EngineHost.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		/// <summary>By class name (simple or full).</summary>
		public Component GetComponent(string type) {
			foreach (Component c in components) {
				Type t = c.GetType();
				if (t.Name == type || t.FullName == type)
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>() {
			List<T> result = new List<T>();
			foreach (Component c in components)
				if (c is T)
					result.Add((T)(object)c);
			return result.ToArray();
		}

		public Component[] GetComponents(Type type) {
			List<Component> result = new List<Component>();
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					result.Add(c);
			return result.ToArray();
		}

		/// <summary>This object first, then its children depth first; only active objects.</summary>
		public T GetComponentInChildren<T>() {
			foreach (GameObject go in EngineHost.Subtree(this, false))
				foreach (Component c in go.components)
					if (c is T)
						return (T)(object)c;
			return default(T);
		}

		public Component GetComponentInChildren(Type type) {
			foreach (GameObject go in EngineHost.Subtree(this, false))
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						return c;
			return null;
		}

		public T[] GetComponentsInChildren<T>() {
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> result = new List<T>();
			foreach (GameObject go in EngineHost.Subtree(this, includeInactive))
				foreach (Component c in go.components)
					if (c is T)
						result.Add((T)(object)c);
			return result.ToArray();
		}

		public T GetComponentInParent<T>() {
			for (Transform t = transformComponent; !ReferenceEquals(t, null); t = t.parentTransform) {
				if (!t.owner.activeInHierarchy)
					continue;
				T found = t.owner.GetComponent<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		/// <summary>Calls the method (0 or 1 argument, any visibility) on every MonoBehaviour of this object.</summary>
		public void SendMessage(string methodName) {
			EngineHost.SendMessage(this, methodName, false, null, SendMessageOptions.RequireReceiver, false);
		}

		public void SendMessage(string methodName, object value) {
			EngineHost.SendMessage(this, methodName, true, value, SendMessageOptions.RequireReceiver, false);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			EngineHost.SendMessage(this, methodName, true, value, options, false);
		}

		public void SendMessage(string methodName, SendMessageOptions options) {
			EngineHost.SendMessage(this, methodName, false, null, options, false);
		}

		/// <summary>As SendMessage, on this object and all its active children.</summary>
		public void BroadcastMessage(string methodName) {
			EngineHost.SendMessage(this, methodName, false, null, SendMessageOptions.RequireReceiver, true);
		}

		public void BroadcastMessage(string methodName, object parameter) {
			EngineHost.SendMessage(this, methodName, true, parameter, SendMessageOptions.RequireReceiver, true);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) {
			EngineHost.SendMessage(this, methodName, true, parameter, options, true);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) {
			EngineHost.SendMessage(this, methodName, false, null, options, true);
		}

		/// <summary>The first active scene object (creation order) with that name, or at the end of that "a/b" path.</summary>
		public static GameObject Find(string name) {
			if (name == null)
				return null;
			string[] path = null;
			bool rooted = false;
			if (name.IndexOf('/') >= 0) {
				rooted = name.StartsWith("/");
				path = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				if (path.Length == 0)
					return null;
			}
			string last = path == null ? name : path[path.Length - 1];
			foreach (GameObject go in EngineHost.AllObjects) {
				if (go.name != last || go.destroyed || go.isAsset || !go.activeInHierarchy)
					continue;
				if (path == null || MatchesPath(go, path, rooted))
					return go;
			}
			return null;
		}

		static bool MatchesPath(GameObject go, string[] path, bool rooted) {
			Transform t = go.transform;
			for (int i = path.Length - 1; i >= 0; i--) {
				if (ReferenceEquals(t, null) || t.owner.name != path[i])
					return false;
				t = t.parentTransform;
			}
			return !rooted || ReferenceEquals(t, null);
		}

		public static GameObject FindWithTag(string tag) {
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			foreach (GameObject go in EngineHost.ActiveSceneObjects())
				if (go.tagName == tag)
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in EngineHost.ActiveSceneObjects())
				if (go.tagName == tag)
					result.Add(go);
			return result.ToArray();
		}
	}
}
