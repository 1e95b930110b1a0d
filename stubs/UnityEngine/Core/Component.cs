// Stand-in for UnityEngine.Component (Unity engine): something attached to a GameObject; forwards the GameObject's
// component queries and messages, plus the Unity-4 shortcut properties src uses.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		// Lifecycle bookkeeping, driven by EngineHost.
		internal bool awoken;
		internal bool started;
		internal bool enableCalled;

		public GameObject gameObject {
			get { return owner; }
		}

		public Transform transform {
			get { return ReferenceEquals(owner, null) ? null : owner.transform; }
		}

		/// <summary>A component's name is its GameObject's name.</summary>
		public override string name {
			// In Unity a component always belongs to a GameObject. This stub also allows a
			// component with no owner, and that component keeps its own name.
			get { return ReferenceEquals(owner, null) ? base.name : owner.name; }
			set {
				if (ReferenceEquals(owner, null))
					base.name = value;
				else
					owner.name = value;
			}
		}

		public string tag {
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool CompareTag(string tag) {
			return owner.CompareTag(tag);
		}

		/// <summary>Unity 4 shortcut for GetComponent&lt;Camera&gt;().</summary>
		public Camera camera {
			get { return GetComponent<Camera>(); }
		}

		public T GetComponent<T>() {
			return owner.GetComponent<T>();
		}

		public Component GetComponent(Type type) {
			return owner.GetComponent(type);
		}

		public Component GetComponent(string type) {
			return owner.GetComponent(type);
		}

		public T[] GetComponents<T>() {
			return owner.GetComponents<T>();
		}

		public Component[] GetComponents(Type type) {
			return owner.GetComponents(type);
		}

		public T GetComponentInChildren<T>() {
			return owner.GetComponentInChildren<T>();
		}

		public Component GetComponentInChildren(Type type) {
			return owner.GetComponentInChildren(type);
		}

		public T[] GetComponentsInChildren<T>() {
			return owner.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			return owner.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>() {
			return owner.GetComponentInParent<T>();
		}

		public void SendMessage(string methodName) {
			owner.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value) {
			owner.SendMessage(methodName, value);
		}

		public void BroadcastMessage(string methodName) {
			owner.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object parameter) {
			owner.BroadcastMessage(methodName, parameter);
		}
	}
}
