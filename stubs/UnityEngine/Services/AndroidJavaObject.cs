// Stand-in for UnityEngine.AndroidJavaObject (Unity engine, Android bridge): no Java runs. Calls answer from
// AndroidJavaObject.Results (keyed by member name, host-settable); otherwise a call typed as a Java object gives a new
// stand-in object (so chains like currentActivity.Call(...) keep going), a string "getString" call asking for
// "android_id" gives AndroidJavaObject.AndroidId, and anything else default(T).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>What Settings.Secure.getString(resolver, "android_id") answers (host-settable).</summary>
		public static string AndroidId = "standin-android-id";

		/// <summary>Host-set answers by member name (method or static field), tried first.</summary>
		public static readonly Dictionary<string, object> Results = new Dictionary<string, object>();

		public string className { get; private set; }

		public AndroidJavaObject(string className, params object[] args) {
			this.className = className;
		}

		public T Call<T>(string methodName, params object[] args) {
			return Answer<T>(methodName, args);
		}

		public void Call(string methodName, params object[] args) {
		}

		public T CallStatic<T>(string methodName, params object[] args) {
			return Answer<T>(methodName, args);
		}

		public void CallStatic(string methodName, params object[] args) {
		}

		public T GetStatic<T>(string fieldName) {
			return Answer<T>(fieldName, null);
		}

		public T Get<T>(string fieldName) {
			return Answer<T>(fieldName, null);
		}

		public void Dispose() {
		}

		static T Answer<T>(string member, object[] args) {
			object value;
			if (member != null && Results.TryGetValue(member, out value) && value is T)
				return (T)value;
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
				return (T)(object)new AndroidJavaObject(member);
			if (typeof(T) == typeof(string) && member == "getString" && args != null && Array.IndexOf(args, "android_id") >= 0)
				return (T)(object)AndroidId;
			return default(T);
		}
	}
}
