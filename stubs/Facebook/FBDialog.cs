// Stand-in for the Facebook SDK's plugin object (the persistent "UnityFacebookSDKPlugin" that the native dialogs answer through).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dialog's answer reaches its callback on a later frame, after the call that opened it has returned, as the SDK
/// delivers it from the native side. Created on first use and kept across scene loads.
/// </summary>
public class FBDialog : MonoBehaviour
{
	private static FBDialog plugin;
	private readonly List<KeyValuePair<int, Action>> answers = new List<KeyValuePair<int, Action>>();

	internal static void Answer(Action answer) {
		if (plugin == null) {
			GameObject go = new GameObject("UnityFacebookSDKPlugin");
			DontDestroyOnLoad(go);
			plugin = go.AddComponent<FBDialog>();
		}
		plugin.answers.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
	}

	void Update() {
		List<KeyValuePair<int, Action>> due = answers.FindAll(a => a.Key < Time.frameCount);
		answers.RemoveAll(a => a.Key < Time.frameCount);
		foreach (KeyValuePair<int, Action> a in due)
			a.Value();
	}
}
