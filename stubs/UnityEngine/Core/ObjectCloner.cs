// Part of the UnityEngine stand-in (Unity engine internals): Instantiate's copy. A GameObject is copied with its whole
// child tree; each component is created afresh and its fields (every level of the class hierarchy, private ones too)
// are copied; references to objects and components inside the copied tree are re-pointed at the copies, in arrays and
// List<T>s too. Arrays, List<T>s and [Serializable] classes are copied rather than shared; delegates and other
// System collections keep the new component's own initial value (Unity does not copy them either).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 8;

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation) {
			GameObject sourceRoot = original as GameObject;
			Component sourceComponent = original as Component;
			if (ReferenceEquals(sourceRoot, null) && !ReferenceEquals(sourceComponent, null))
				sourceRoot = sourceComponent.gameObject;
			if (ReferenceEquals(sourceRoot, null)) {
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> sources = EngineHost.Subtree(sourceRoot, true);
			List<GameObject> copies = new List<GameObject>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();

			foreach (GameObject src in sources) {
				GameObject dst = new GameObject(src.name);
				dst.SetActiveSilently(src.activeSelf);
				dst.tag = src.tag;
				dst.layer = src.layer;
				map[src] = dst;
				map[src.transform] = dst.transform;
				if (!ReferenceEquals(src, sourceRoot))
					dst.transform.AttachSilently((Transform)map[src.transform.parent]);
				dst.transform.CopyLocalFrom(src.transform);
				foreach (Component c in src.components) {
					if (c is Transform)
						continue;
					Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
					nc.owner = dst;
					dst.components.Add(nc);
					Behaviour b = c as Behaviour;
					if (!ReferenceEquals(b, null))
						((Behaviour)nc).enabledFlag = b.enabledFlag;
					map[c] = nc;
					pairs.Add(new KeyValuePair<Component, Component>(c, nc));
				}
				copies.Add(dst);
			}

			GameObject root = copies[0];
			root.name = sourceRoot.name + "(Clone)";
			if (placed) {
				root.transform.localPosition = position;
				root.transform.localRotation = rotation;
			} else {
				root.transform.localPosition = sourceRoot.transform.position;
				root.transform.localRotation = sourceRoot.transform.rotation;
			}

			foreach (KeyValuePair<Component, Component> pair in pairs)
				CopyFields(pair.Key, pair.Value, map, 0);

			foreach (GameObject dst in copies)
				if (!dst.destroyed && dst.activeInHierarchy)
					EngineHost.ActivateObject(dst);

			if (!ReferenceEquals(sourceComponent, null))
				return (Object)map[sourceComponent];
			return root;
		}

		static bool IsEngineBase(Type t) {
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(object);
		}

		static FieldInfo[] FieldsOf(Type type) {
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(FieldFlags))
					if (!f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false))
						list.Add(f);
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, int depth) {
			foreach (FieldInfo f in FieldsOf(source.GetType())) {
				object value;
				if (TryCopy(f.GetValue(source), map, depth, out value))
					f.SetValue(target, value);
			}
		}

		/// <summary>The value the copy gets; false when the copy keeps its own initial value.</summary>
		static bool TryCopy(object value, Dictionary<object, object> map, int depth, out object result) {
			result = value;
			// A null field of a [Serializable] class type stays null in the copy, unlike Unity,
			// whose Instantiate gives such a field a new default instance.
			if (value == null)
				return true;
			Object engineObject = value as Object;
			if (!ReferenceEquals(engineObject, null)) {
				object mapped;
				if (map.TryGetValue(engineObject, out mapped))
					result = mapped;
				return true;
			}
			Type t = value.GetType();
			if (t.IsValueType || value is string || value is Type)
				return true;
			if (value is Delegate)
				return false;
			if (depth >= MaxDepth)
				return true;
			object already;
			if (map.TryGetValue(value, out already)) {
				result = already;
				return true;
			}
			if (t.IsArray && t.GetArrayRank() == 1) {
				Array source = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
				map[value] = copy;
				for (int i = 0; i < source.Length; i++) {
					object element = source.GetValue(i);
					object copied;
					copy.SetValue(TryCopy(element, map, depth + 1, out copied) ? copied : element, i);
				}
				result = copy;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList copy = (IList)Activator.CreateInstance(t);
				map[value] = copy;
				foreach (object element in (IList)value) {
					object copied;
					copy.Add(TryCopy(element, map, depth + 1, out copied) ? copied : element);
				}
				result = copy;
				return true;
			}
			string ns = t.Namespace ?? "";
			if (ns == "System" || ns.StartsWith("System."))
				return false;
			if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsArray) {
				object copy;
				try {
					copy = Activator.CreateInstance(t, true);
				} catch (MissingMethodException) {
					copy = RuntimeHelpers.GetUninitializedObject(t);
				}
				// Through the map, two fields that shared one instance share one copy. Unity
				// stores such classes inline, so there each field gets its own separate copy.
				map[value] = copy;
				CopyFields(value, copy, map, depth + 1);
				result = copy;
				return true;
			}
			// any other class instance is shared, as a plain reference
			return true;
		}
	}
}
