// Stand-in for UnityEngine.GUI (Unity engine immediate-mode GUI): draws nothing. Button answers false unless the host
// pressed a button with that caption; Label and Button captions are recorded; TextField echoes its text unless the
// host typed some.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUI
	{
		static readonly List<string> pendingPresses = new List<string>();

		/// <summary>The captions of every Label drawn since the last ClearRecorded/ResetState (host reads it).</summary>
		public static readonly List<string> Labels = new List<string>();

		/// <summary>The captions of every Button drawn since the last ResetState (host reads it).</summary>
		public static readonly List<string> Buttons = new List<string>();

		/// <summary>Text the next TextField call returns instead of its own (null: echo).</summary>
		public static string typedText;

		public static bool Button(Rect position, string text) {
			Buttons.Add(text);
			if (Buttons.Count > 1000)
				Buttons.RemoveAt(0);
			for (int i = 0; i < pendingPresses.Count; i++) {
				if (text != null && text.StartsWith(pendingPresses[i], StringComparison.Ordinal)) {
					pendingPresses.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		public static void Label(Rect position, string text) {
			Labels.Add(text);
			if (Labels.Count > 1000)
				Labels.RemoveAt(0);
		}

		public static string TextField(Rect position, string text) {
			if (typedText != null) {
				string typed = typedText;
				typedText = null;
				return typed;
			}
			return text;
		}

		// ---- host side ----

		/// <summary>The next Button call whose caption starts with this text returns true (once).</summary>
		public static void PressButton(string captionOrPrefix) {
			pendingPresses.Add(captionOrPrefix ?? "");
		}

		/// <summary>The next TextField call returns this text.</summary>
		public static void TypeText(string text) {
			typedText = text;
		}

		public static void ResetState() {
			pendingPresses.Clear();
			Labels.Clear();
			Buttons.Clear();
			typedText = null;
		}
	}
}
