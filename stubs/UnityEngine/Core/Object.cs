// Stand-in for UnityEngine.Object (Unity engine): base of engine objects, with Unity's "destroyed == null" semantics,
// Destroy/Instantiate/DontDestroyOnLoad and the Find*OfType queries over live scene objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId = 1;

		string objectName;
		internal bool destroyed;
		internal int instanceId;

		public Object() {
			instanceId = nextInstanceId++;
		}

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID() {
			return instanceId;
		}

		/// <summary>Destroys at the end of this frame, or once t seconds of game time have passed.</summary>
		public static void Destroy(Object obj, float t) {
			if (ReferenceEquals(obj, null))
				return;
			EngineHost.QueueDestroy(obj, t);
		}

		public static void Destroy(Object obj) {
			Destroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj) {
			if (ReferenceEquals(obj, null))
				return;
			EngineHost.DestroyNow(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) {
			DestroyImmediate(obj);
		}

		/// <summary>A GameObject (or a Component's GameObject) is copied with its children as a live scene object;
		/// other objects are copied field by field.</summary>
		public static Object Instantiate(Object original) {
			if (ReferenceEquals(original, null) || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			return ObjectCloner.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			if (ReferenceEquals(original, null) || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			return ObjectCloner.Clone(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Instantiate((Object)original);
		}

		internal Object ShallowCopy() {
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = nextInstanceId++;
			copy.destroyed = false;
			return copy;
		}

		/// <summary>Keeps the object's whole hierarchy (from its root) alive across LoadLevel.</summary>
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject;
			if (ReferenceEquals(go, null)) {
				Component c = target as Component;
				if (!ReferenceEquals(c, null))
					go = c.gameObject;
			}
			if (ReferenceEquals(go, null))
				return;
			go.transform.root.gameObject.keptOnLoad = true;
		}

		/// <summary>The first component of that type on an active live scene object (creation order).</summary>
		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type) {
			foreach (Object o in EngineHost.FindOfType(type))
				return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type) {
			return new List<Object>(EngineHost.FindOfType(type)).ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> result = new List<T>();
			foreach (Object o in EngineHost.FindOfType(typeof(T)))
				result.Add((T)o);
			return result.ToArray();
		}

		static bool IsNull(Object o) {
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static implicit operator bool(Object exists) {
			return !IsNull(exists);
		}

		/// <summary>As Unity: a destroyed object compares equal to null.</summary>
		public static bool operator ==(Object a, Object b) {
			bool aRefNull = ReferenceEquals(a, null);
			bool bRefNull = ReferenceEquals(b, null);
			if (aRefNull && bRefNull)
				return true;
			if (bRefNull)
				return a.destroyed;
			if (aRefNull)
				return b.destroyed;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			if (other == null)
				return destroyed;
			Object o = other as Object;
			return !ReferenceEquals(o, null) && this == o;
		}

		public override int GetHashCode() {
			return instanceId;
		}

		public override string ToString() {
			return (name ?? "") + " (" + GetType().FullName + ")";
		}
	}
}
