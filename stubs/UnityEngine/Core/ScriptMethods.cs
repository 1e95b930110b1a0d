// Part of the UnityEngine stand-in (Unity engine internals): finds script methods by name through reflection
// (private ones and base types included, most derived first), cached per type, and calls them with
// Unity's error handling (exceptions are printed unless EngineHost.ThrowOnError; an IEnumerator result runs as a coroutine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	internal static class ScriptMethods
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<(Type, string), MethodInfo> noArgsCache = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<Type, PropertyInfo> isDoneCache = new Dictionary<Type, PropertyInfo>();

		/// <summary>Non-generic instance methods of that name with at most one parameter, most derived first
		/// (an override hides the base declaration it overrides).</summary>
		internal static MethodInfo[] Named(Type type, string name) {
			MethodInfo[] found;
			if (cache.TryGetValue((type, name), out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(Flags)) {
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
						continue;
					bool hidden = false;
					foreach (MethodInfo taken in list)
						if (SameParameters(taken, m)) {
							hidden = true;
							break;
						}
					if (!hidden)
						list.Add(m);
				}
			}
			found = list.ToArray();
			cache[(type, name)] = found;
			return found;
		}

		static bool SameParameters(MethodInfo a, MethodInfo b) {
			ParameterInfo[] pa = a.GetParameters();
			ParameterInfo[] pb = b.GetParameters();
			if (pa.Length != pb.Length)
				return false;
			for (int i = 0; i < pa.Length; i++)
				if (pa[i].ParameterType != pb[i].ParameterType)
					return false;
			return true;
		}

		/// <summary>The parameterless method of that name, or null.</summary>
		internal static MethodInfo NoArgs(Type type, string name) {
			MethodInfo found;
			if (noArgsCache.TryGetValue((type, name), out found))
				return found;
			foreach (MethodInfo m in Named(type, name))
				if (m.GetParameters().Length == 0) {
					found = m;
					break;
				}
			noArgsCache[(type, name)] = found;
			return found;
		}

		/// <summary>Picks the method a message with (or without) an argument calls: with an argument, a one-parameter
		/// method that accepts it, else the parameterless one; without, the parameterless one, else a one-parameter
		/// method (given its default). Returns null when none fits; args is what to pass.</summary>
		internal static MethodInfo ForMessage(Type type, string name, bool hasArg, object arg, out object[] args) {
			MethodInfo[] all = Named(type, name);
			args = null;
			if (all.Length == 0)
				return null;
			if (hasArg) {
				foreach (MethodInfo m in all) {
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && Accepts(ps[0].ParameterType, arg)) {
						args = new object[] { arg };
						return m;
					}
				}
			}
			foreach (MethodInfo m in all)
				if (m.GetParameters().Length == 0) {
					args = new object[0];
					return m;
				}
			if (!hasArg) {
				foreach (MethodInfo m in all) {
					ParameterInfo[] ps = m.GetParameters();
					Type pt = ps[0].ParameterType;
					object value = ps[0].HasDefaultValue ? ps[0].DefaultValue : (pt.IsValueType ? Activator.CreateInstance(pt) : null);
					args = new object[] { value };
					return m;
				}
			}
			return null;
		}

		static bool Accepts(Type parameterType, object arg) {
			if (arg == null)
				return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
			return parameterType.IsInstanceOfType(arg);
		}

		/// <summary>Calls a script method the way the engine does: exceptions are reported (see EngineHost.ThrowOnError),
		/// and an IEnumerator returned by a MonoBehaviour method is started as a coroutine.</summary>
		internal static void Call(MethodInfo method, Component target, object[] args) {
			object result;
			try {
				result = method.Invoke(target, args ?? Array.Empty<object>());
			} catch (TargetInvocationException e) {
				EngineHost.ReportException(e.InnerException ?? e, target, method.Name);
				return;
			}
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour behaviour = target as MonoBehaviour;
			if (routine != null && !ReferenceEquals(behaviour, null))
				behaviour.StartCoroutine(routine);
		}

		/// <summary>Calls the parameterless method of that name when the component has one.</summary>
		internal static bool CallIfPresent(Component target, string name) {
			MethodInfo m = NoArgs(target.GetType(), name);
			if (m == null)
				return false;
			Call(m, target, null);
			return true;
		}

		/// <summary>Reads a public bool isDone property of a yielded object; null when it has none.</summary>
		internal static PropertyInfo IsDoneProperty(Type type) {
			PropertyInfo p;
			if (!isDoneCache.TryGetValue(type, out p)) {
				p = type.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
				if (p != null && (p.PropertyType != typeof(bool) || !p.CanRead))
					p = null;
				isDoneCache[type] = p;
			}
			return p;
		}

		internal static void Rethrow(Exception e) {
			ExceptionDispatchInfo.Capture(e).Throw();
		}
	}
}
