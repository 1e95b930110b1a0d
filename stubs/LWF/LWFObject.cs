// Stand-in for LWFObject (LWF renderer, the project's customised build: Load takes an AssetBundle and 18 arguments, AddEventHandler 3).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Nothing is drawn. Load always succeeds and sets <see cref="lwf"/>. GotoAndPlayMovie records the clip and plays
/// it in Update with game time (Time.deltaTime) at lwf's frame rate:
/// - a clip lasts ClipFrames[label] frames, or DefaultClipFrames;
/// - ClipEvents raise their events at their frame (handlers added with AddEventHandler get (root movie, null));
/// - a clip played without loop ends by raising "finished" and stays on its last frame, unless its label is in
///   LoopingClips (clips whose timeline loops by itself, e.g. Idle), which never end.
/// The static settings are the stand-in for the animation data; ResetSettings restores the defaults.
/// </summary>
public class LWFObject : MonoBehaviour
{
	public LWF.LWF lwf;

	// ---- what the host/test can read ----
	public string loadedName;
	public AssetBundle loadedBundle;
	public Camera renderCamera;
	public float fitHeight;
	public LWF.ColorTransform colorTransform;
	/// <summary>Label of the clip playing (or stopped on its last frame); null before any.</summary>
	public string currentLabel;
	public bool isPlaying;
	public bool isLooping;
	/// <summary>Frames played of the current clip.</summary>
	public float currentFrame;
	/// <summary>Every label played by this object, in order.</summary>
	public List<string> playedClips = new List<string>();
	/// <summary>Every event raised on this object, in order.</summary>
	public List<string> raisedEvents = new List<string>();

	// ---- animation data stand-in (static, shared) ----
	public static float DefaultClipFrames = 20f;
	public static Dictionary<string, float> ClipFrames = new Dictionary<string, float>();
	public static HashSet<string> LoopingClips = new HashSet<string>();
	public static List<LWF.ClipEvent> ClipEvents = new List<LWF.ClipEvent>();
	/// <summary>"&lt;object name&gt;: &lt;label&gt;" for every clip played by any LWFObject.</summary>
	public static List<string> PlayLog = new List<string>();

	private readonly Dictionary<string, List<Action<LWF.Movie, LWF.Button>>> handlers = new Dictionary<string, List<Action<LWF.Movie, LWF.Button>>>();
	private readonly HashSet<LWF.ClipEvent> firedThisCycle = new HashSet<LWF.ClipEvent>();
	private int playSerial;

	static LWFObject() {
		ResetSettings();
	}

	/// <summary>
	/// Default data: Idle, IdleHurt1, IdleHurt2, Walk and Run loop; other clips last 20 frames. Heroes' attack clips
	/// raise their hit event at frame 10: "projectileFired" (Agility: Attack, PowerAttack, MegaAttack, MegaStrike),
	/// "lightStrikes" (Mage: Attack, PowerAttack, MegaAttack), "impactPoint" (Strength: Attack, PowerAttack, MegaAttack).
	/// Also clears PlayLog.
	/// </summary>
	public static void ResetSettings() {
		DefaultClipFrames = 20f;
		ClipFrames = new Dictionary<string, float>();
		LoopingClips = new HashSet<string>(new string[] { "Idle", "IdleHurt1", "IdleHurt2", "Walk", "Run" });
		ClipEvents = new List<LWF.ClipEvent>();
		foreach (string clip in new string[] { "Attack", "PowerAttack", "MegaAttack", "MegaStrike" })
			ClipEvents.Add(new LWF.ClipEvent("Agility", clip, 10f, "projectileFired"));
		foreach (string clip in new string[] { "Attack", "PowerAttack", "MegaAttack" }) {
			ClipEvents.Add(new LWF.ClipEvent("Mage", clip, 10f, "lightStrikes"));
			ClipEvents.Add(new LWF.ClipEvent("Strength", clip, 10f, "impactPoint"));
		}
		PlayLog = new List<string>();
	}

	/// <summary>The project's customised loader; only the bundle, name, camera and the defaults matter here. Always true.</summary>
	public bool Load(AssetBundle bundle, string path, string texturePrefix, string fontPrefix, float zOffset, float zRate,
			int renderQueueOffset, Camera camera, object cameraFollow, bool autoUpdate, bool useAdditionalColor,
			object lwfDataCallback, object lwfLoadCallback, object lwfDestroyCallback, object lwfDataLoader,
			object textureLoader, object textureUnloader, string shaderName) {
		loadedBundle = bundle;
		loadedName = path;
		renderCamera = camera;
		lwf = new LWF.LWF(path);
		currentLabel = null;
		isPlaying = false;
		return true;
	}

	public void FitForHeight(float stageHeight) {
		fitHeight = stageHeight;
	}

	public void SetColorTransform(LWF.ColorTransform colorTransformValue) {
		colorTransform = colorTransformValue;
	}

	/// <summary>Plays clip label from its first frame (instanceName is recorded only; everything plays on the root).</summary>
	public void GotoAndPlayMovie(string instanceName, string label, bool loop) {
		playSerial++;
		currentLabel = label;
		currentFrame = 0f;
		isPlaying = true;
		isLooping = loop || (label != null && LoopingClips.Contains(label));
		firedThisCycle.Clear();
		playedClips.Add(label);
		PlayLog.Add(name + ": " + label);
	}

	/// <summary>Adds a handler for an event name ("finished" or a ClipEvents name). The third argument is unused (src passes null).</summary>
	public void AddEventHandler(string eventName, Action<LWF.Movie, LWF.Button> handler, object userData) {
		if (eventName == null || handler == null)
			return;
		List<Action<LWF.Movie, LWF.Button>> list;
		if (!handlers.TryGetValue(eventName, out list)) {
			list = new List<Action<LWF.Movie, LWF.Button>>();
			handlers[eventName] = list;
		}
		list.Add(handler);
	}

	/// <summary>Host/test: raises an event on this object as the animation would.</summary>
	public void RaiseEvent(string eventName) {
		raisedEvents.Add(eventName);
		List<Action<LWF.Movie, LWF.Button>> list;
		if (!handlers.TryGetValue(eventName, out list))
			return;
		LWF.Movie root = lwf != null ? lwf.rootMovie : null;
		foreach (Action<LWF.Movie, LWF.Button> h in list.ToArray())
			h(root, null);
	}

	public void Update() {
		if (lwf == null || !isPlaying || currentLabel == null)
			return;
		int serial = playSerial;
		currentFrame += Time.deltaTime * lwf.frameRate;
		float length = ClipLength(currentLabel);

		foreach (LWF.ClipEvent e in ClipEvents.ToArray()) {
			if (e.clip != currentLabel || firedThisCycle.Contains(e) || e.frame > currentFrame || !Matches(e.nameContains))
				continue;
			firedThisCycle.Add(e);
			RaiseEvent(e.eventName);
			if (serial != playSerial)
				return;
		}

		if (currentFrame < length)
			return;
		if (isLooping) {
			currentFrame = length > 0 ? currentFrame % length : 0f;
			firedThisCycle.Clear();
			return;
		}
		currentFrame = length;
		isPlaying = false;
		RaiseEvent("finished");
	}

	private static float ClipLength(string label) {
		float frames;
		return ClipFrames.TryGetValue(label, out frames) ? frames : DefaultClipFrames;
	}

	private bool Matches(string nameContains) {
		if (string.IsNullOrEmpty(nameContains))
			return true;
		if (loadedName != null && loadedName.Contains(nameContains))
			return true;
		for (Transform t = transform; t != null; t = t.parent) {
			if (t.name != null && t.name.Contains(nameContains))
				return true;
		}
		return false;
	}
}
