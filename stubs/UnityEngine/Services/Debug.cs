// Stand-in for UnityEngine.Debug (Unity engine): log lines go to the console.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		/// <summary>Host switch: false silences Log (warnings and errors still print, to stderr).</summary>
		public static bool logEnabled = true;

		public static void Log(object message) {
			if (logEnabled)
				Console.WriteLine(message);
		}

		public static void Log(object message, Object context) {
			Log(message);
		}

		public static void LogWarning(object message) {
			Console.Error.WriteLine("Warning: " + message);
		}

		public static void LogWarning(object message, Object context) {
			LogWarning(message);
		}

		public static void LogError(object message) {
			Console.Error.WriteLine("Error: " + message);
		}

		public static void LogError(object message, Object context) {
			LogError(message);
		}

		public static void LogException(Exception exception) {
			Console.Error.WriteLine("Exception: " + exception);
		}
	}
}
