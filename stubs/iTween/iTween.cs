// Stand-in for iTween (the Unity tweening library, Hashtable API): each call adds an iTween component to the target
// that, in its Update (engine frame loop, Time.deltaTime), waits `delay`, then moves/scales/rotates/fades/shakes/
// punches the target over `time` (or from `speed`) with the chosen ease, and on completion sends `oncomplete` to
// `oncompletetarget` (the target by default) with `oncompleteparams`. Loop and ping-pong tweens run until stopped.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInQuint,
		easeOutQuint,
		easeInOutQuint,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeOutExpo,
		easeInBack,
		easeOutBack,
		easeInOutBack,
		spring,
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong,
	}

	/// <summary>Values used when a call's Hashtable leaves them out.</summary>
	public static class Defaults
	{
		public static EaseType easeType = EaseType.easeOutExpo;
	}

	enum Kind
	{
		MoveTo,
		MovePath,
		MoveBy,
		ScaleTo,
		RotateTo,
		FadeTo,
		ShakePosition,
		PunchScale,
		PunchRotation,
	}

	const float DefaultTime = 1f;
	static readonly System.Random shakeRandom = new System.Random(7);

	// What this component does, read from the Hashtable when it is added.
	Kind kind;
	Dictionary<string, object> args;
	float time;
	float delay;
	EaseType easeType;
	LoopType loopType;
	bool isLocal;

	// Run state.
	bool running;
	bool done;
	bool reverse;
	float delayLeft;
	float runningTime;

	// Values captured when the tween starts (after the delay).
	Vector3 startValue;
	Vector3 endValue;
	Vector3[] pathPoints;
	List<UIRect> fadeRects;
	List<float> fadeRectStart;
	List<SpriteRenderer> fadeSprites;
	List<float> fadeSpriteStart;
	float fadeTo;

	// ---------------------------------------------------------------- public API

	/// <summary>Builds a Hashtable from alternating key, value arguments.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		if (args == null) return table;
		if (args.Length % 2 != 0) {
			Debug.Log("iTween.Hash: an odd number of arguments was given; the last one is ignored.");
		}
		for (int i = 0; i + 1 < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	/// <summary>Moves to "position" (or "x"/"y"/"z"), or along "path" (Vector3[] or Transform[]) from where it is.</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Dictionary<string, object> a = Normalize(args);
		Launch(target, a.ContainsKey("path") ? Kind.MovePath : Kind.MoveTo, a);
	}

	public static void MoveBy(GameObject target, Vector3 amount, float time)
	{
		MoveBy(target, Hash("amount", amount, "time", time));
	}

	/// <summary>Moves by "amount" (or "x"/"y"/"z") from where it is.</summary>
	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, Kind.MoveBy, Normalize(args));
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	/// <summary>Scales (localScale) to "scale" (or "x"/"y"/"z").</summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.ScaleTo, Normalize(args));
	}

	/// <summary>Rotates to the Euler angles "rotation" (or "x"/"y"/"z") the short way round.</summary>
	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.RotateTo, Normalize(args));
	}

	/// <summary>Fades the alpha of the sprites and NGUI widgets of the target (and its children) to "amount"/"alpha".</summary>
	public static void FadeTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.FadeTo, Normalize(args));
	}

	/// <summary>Shakes the position by up to "amount" (or "x"/"y"/"z"), dying down, and ends where it started.</summary>
	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, Kind.ShakePosition, Normalize(args));
	}

	/// <summary>Bumps the scale by "amount" (or "x"/"y"/"z") and wobbles back to the start scale.</summary>
	public static void PunchScale(GameObject target, Hashtable args)
	{
		Launch(target, Kind.PunchScale, Normalize(args));
	}

	/// <summary>Bumps the local rotation by "amount" degrees (or "x"/"y"/"z") and wobbles back.</summary>
	public static void PunchRotation(GameObject target, Hashtable args)
	{
		Launch(target, Kind.PunchRotation, Normalize(args));
	}

	/// <summary>Puts the target at `percent` (0..1) along the curve through the path's positions.</summary>
	public static void PutOnPath(GameObject target, Transform[] path, float percent)
	{
		if (target == null || path == null || path.Length == 0) return;
		target.transform.position = PointOnPath(Positions(path, false), Mathf.Clamp01(percent));
	}

	/// <summary>Length of the curve through the path's positions.</summary>
	public static float PathLength(Transform[] path)
	{
		if (path == null || path.Length < 2) return 0f;
		return CurveLength(Positions(path, false));
	}

	/// <summary>Stops every running tween without calling oncomplete.</summary>
	public static void Stop()
	{
		UnityEngine.Object[] all = FindObjectsOfType(typeof(iTween));
		if (all == null) return;
		foreach (UnityEngine.Object o in all) {
			iTween tween = o as iTween;
			if (tween != null) tween.Kill();
		}
	}

	/// <summary>Stops the tweens on this object (not its children) without calling oncomplete.</summary>
	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween tween in target.transform.GetComponents<iTween>()) {
			tween.Kill();
		}
	}

	// ---------------------------------------------------------------- set-up

	static Dictionary<string, object> Normalize(Hashtable args)
	{
		Dictionary<string, object> result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		if (args == null) return result;
		foreach (DictionaryEntry entry in args) {
			if (entry.Key == null) continue;
			result[entry.Key.ToString()] = entry.Value;
		}
		return result;
	}

	static void Launch(GameObject target, Kind kind, Dictionary<string, object> args)
	{
		if (target == null) return;
		iTween tween = target.AddComponent<iTween>();
		tween.Setup(kind, args);
	}

	void Setup(Kind kind, Dictionary<string, object> args)
	{
		this.kind = kind;
		this.args = args;
		time = GetFloat("time", DefaultTime);
		delay = GetFloat("delay", 0f);
		delayLeft = delay;
		easeType = GetEase();
		loopType = GetLoop();
		isLocal = GetBool("islocal", false);
		running = false;
		done = false;
		reverse = false;
		runningTime = 0f;
	}

	object Arg(string key)
	{
		object value;
		if (args != null && args.TryGetValue(key, out value)) return value;
		return null;
	}

	float GetFloat(string key, float fallback)
	{
		object value = Arg(key);
		if (value == null) return fallback;
		try {
			return Convert.ToSingle(value);
		} catch (Exception) {
			return fallback;
		}
	}

	bool GetBool(string key, bool fallback)
	{
		object value = Arg(key);
		if (value is bool) return (bool)value;
		return fallback;
	}

	EaseType GetEase()
	{
		object value = Arg("easetype");
		if (value is EaseType) return (EaseType)value;
		EaseType parsed;
		if (value != null && Enum.TryParse(value.ToString(), true, out parsed)) return parsed;
		return Defaults.easeType;
	}

	LoopType GetLoop()
	{
		object value = Arg("looptype");
		if (value is LoopType) return (LoopType)value;
		LoopType parsed;
		if (value != null && Enum.TryParse(value.ToString(), true, out parsed)) return parsed;
		return LoopType.none;
	}

	/// <summary>A Vector3 argument; a Transform gives its position (local or world), scale or angles.</summary>
	bool TryVector(string key, out Vector3 v)
	{
		object value = Arg(key);
		if (value is Vector3) {
			v = (Vector3)value;
			return true;
		}
		if (value is Vector2) {
			Vector2 v2 = (Vector2)value;
			v = new Vector3(v2.x, v2.y, 0f);
			return true;
		}
		Transform t = value as Transform;
		if (t != null) {
			switch (kind) {
			case Kind.ScaleTo:
				v = t.localScale;
				break;
			case Kind.RotateTo:
				v = isLocal ? t.localEulerAngles : t.eulerAngles;
				break;
			default:
				v = isLocal ? t.localPosition : t.position;
				break;
			}
			return true;
		}
		v = Vector3.zero;
		return false;
	}

	/// <summary>Overrides the components named "x", "y", "z" of v.</summary>
	Vector3 WithAxes(Vector3 v)
	{
		if (Arg("x") != null) v.x = GetFloat("x", v.x);
		if (Arg("y") != null) v.y = GetFloat("y", v.y);
		if (Arg("z") != null) v.z = GetFloat("z", v.z);
		return v;
	}

	// ---------------------------------------------------------------- frame loop

	void Update()
	{
		if (done) return;
		float dt = Time.deltaTime;
		if (!running) {
			delayLeft -= dt;
			if (delayLeft > 0f) return;
			dt = -delayLeft;
			if (!Begin()) return;
		}

		runningTime += dt;
		if (time <= 0f || runningTime >= time) {
			if (loopType == LoopType.none) {
				Complete();
				return;
			}
			Apply(reverse ? 0f : 1f);
			runningTime = time > 0f ? runningTime % time : 0f;
			if (loopType == LoopType.pingPong) {
				reverse = !reverse;
			} else {
				Apply(0f);
			}
			return;
		}
		float percent = runningTime / time;
		Apply(reverse ? 1f - percent : percent);
	}

	/// <summary>Captures the start values, resolves conflicts with other tweens; false when this one gave way.</summary>
	bool Begin()
	{
		// A running tween of the same sort on this object (move-to, move-by, scale, ...) gives way to
		// the new one, unless both were asked with the same arguments (a call repeated every frame):
		// then the new one is dropped and the old one runs on.
		foreach (iTween other in GetComponents<iTween>()) {
			if (other == this || other.done || !other.running || Group(other.kind) != Group(kind)) continue;
			if (SameArgs(other.args, args)) {
				Kill();
				return false;
			}
			other.Kill();
		}

		running = true;
		Transform t = transform;
		switch (kind) {
		case Kind.MoveTo: {
			startValue = isLocal ? t.localPosition : t.position;
			Vector3 target;
			endValue = TryVector("position", out target) ? target : startValue;
			endValue = WithAxes(endValue);
			break;
		}
		case Kind.MovePath: {
			startValue = isLocal ? t.localPosition : t.position;
			Vector3[] supplied = PathArg();
			pathPoints = new Vector3[supplied.Length + 1];
			pathPoints[0] = startValue;
			Array.Copy(supplied, 0, pathPoints, 1, supplied.Length);
			break;
		}
		case Kind.MoveBy: {
			startValue = t.position;
			Vector3 amount;
			if (!TryVector("amount", out amount)) amount = Vector3.zero;
			endValue = startValue + WithAxes(amount);
			break;
		}
		case Kind.ScaleTo: {
			startValue = t.localScale;
			Vector3 target;
			endValue = TryVector("scale", out target) ? target : startValue;
			endValue = WithAxes(endValue);
			break;
		}
		case Kind.RotateTo: {
			startValue = isLocal ? t.localEulerAngles : t.eulerAngles;
			Vector3 target;
			endValue = WithAxes(TryVector("rotation", out target) ? target : startValue);
			endValue = new Vector3(
				startValue.x + ShortAngle(startValue.x, endValue.x),
				startValue.y + ShortAngle(startValue.y, endValue.y),
				startValue.z + ShortAngle(startValue.z, endValue.z));
			break;
		}
		case Kind.FadeTo:
			fadeTo = Arg("alpha") != null ? GetFloat("alpha", 0f) : GetFloat("amount", 0f);
			fadeRects = new List<UIRect>();
			fadeRectStart = new List<float>();
			foreach (UIRect r in GetComponentsInChildren<UIRect>()) {
				fadeRects.Add(r);
				fadeRectStart.Add(r.alpha);
			}
			fadeSprites = new List<SpriteRenderer>();
			fadeSpriteStart = new List<float>();
			foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>()) {
				fadeSprites.Add(s);
				fadeSpriteStart.Add(s.color.a);
			}
			break;
		case Kind.ShakePosition:
		case Kind.PunchScale:
		case Kind.PunchRotation: {
			if (kind == Kind.ShakePosition) startValue = isLocal ? t.localPosition : t.position;
			else if (kind == Kind.PunchScale) startValue = t.localScale;
			else startValue = t.localEulerAngles;
			Vector3 amount;
			if (!TryVector("amount", out amount)) amount = Vector3.zero;
			endValue = WithAxes(amount);
			break;
		}
		}

		if (Arg("speed") != null && Arg("time") == null) {
			float speed = GetFloat("speed", 0f);
			float distance = kind == Kind.MovePath ? CurveLength(pathPoints) : (endValue - startValue).magnitude;
			time = speed > 0f ? distance / speed : 0f;
		}
		return true;
	}

	void Apply(float percent)
	{
		float e = Ease(easeType, percent);
		Transform t = transform;
		switch (kind) {
		case Kind.MoveTo:
			SetPosition(t, Lerp(startValue, endValue, e), isLocal);
			break;
		case Kind.MovePath:
			SetPosition(t, PointOnPath(pathPoints, e), isLocal);
			break;
		case Kind.MoveBy:
			t.position = Lerp(startValue, endValue, e);
			break;
		case Kind.ScaleTo:
			t.localScale = Lerp(startValue, endValue, e);
			break;
		case Kind.RotateTo:
			if (isLocal) t.localEulerAngles = Lerp(startValue, endValue, e);
			else t.eulerAngles = Lerp(startValue, endValue, e);
			break;
		case Kind.FadeTo:
			for (int i = 0; i < fadeRects.Count; i++) {
				if (fadeRects[i] != null) fadeRects[i].alpha = fadeRectStart[i] + (fadeTo - fadeRectStart[i]) * e;
			}
			for (int i = 0; i < fadeSprites.Count; i++) {
				if (fadeSprites[i] == null) continue;
				Color c = fadeSprites[i].color;
				c.a = fadeSpriteStart[i] + (fadeTo - fadeSpriteStart[i]) * e;
				fadeSprites[i].color = c;
			}
			break;
		case Kind.ShakePosition: {
			// Random offsets within +-amount that die down; the last frame puts it back.
			float left = 1f - percent;
			Vector3 offset = new Vector3(
				endValue.x * RandomSigned() * left,
				endValue.y * RandomSigned() * left,
				endValue.z * RandomSigned() * left);
			SetPosition(t, percent >= 1f ? startValue : startValue + offset, isLocal);
			break;
		}
		case Kind.PunchScale:
			t.localScale = startValue + endValue * Punch(percent);
			break;
		case Kind.PunchRotation:
			t.localEulerAngles = startValue + endValue * Punch(percent);
			break;
		}
	}

	void Complete()
	{
		Apply(reverse ? 0f : 1f);
		done = true;
		Destroy(this);

		object name = Arg("oncomplete");
		if (name == null) return;
		object targetArg = Arg("oncompletetarget");
		GameObject target = targetArg as GameObject;
		if (target == null) {
			Component c = targetArg as Component;
			if (c != null) target = c.gameObject;
		}
		if (targetArg == null) target = gameObject;
		if (target == null) return;
		object param = Arg("oncompleteparams");
		// As the library does, a target without such a method is not an error.
		if (param != null) target.SendMessage(name.ToString(), param, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(name.ToString(), SendMessageOptions.DontRequireReceiver);
	}

	void Kill()
	{
		if (done) return;
		done = true;
		Destroy(this);
	}

	// ---------------------------------------------------------------- helpers

	static int Group(Kind k)
	{
		// Moving along a path is a move-to as well; every other kind is its own sort.
		return k == Kind.MovePath ? (int)Kind.MoveTo : (int)k;
	}

	static bool SameArgs(Dictionary<string, object> a, Dictionary<string, object> b)
	{
		if (a == null || b == null) return a == b;
		if (a.Count != b.Count) return false;
		foreach (KeyValuePair<string, object> pair in a) {
			object other;
			if (!b.TryGetValue(pair.Key, out other)) return false;
			if (!Equals(pair.Value, other)) return false;
		}
		return true;
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return a + (b - a) * t;
	}

	static void SetPosition(Transform t, Vector3 p, bool local)
	{
		if (local) t.localPosition = p;
		else t.position = p;
	}

	Vector3[] PathArg()
	{
		object value = Arg("path");
		Vector3[] points = value as Vector3[];
		if (points != null) return (Vector3[])points.Clone();
		Transform[] transforms = value as Transform[];
		if (transforms != null) return Positions(transforms, isLocal);
		return new Vector3[0];
	}

	static Vector3[] Positions(Transform[] path, bool local)
	{
		Vector3[] points = new Vector3[path.Length];
		for (int i = 0; i < path.Length; i++) {
			points[i] = path[i] == null ? Vector3.zero : (local ? path[i].localPosition : path[i].position);
		}
		return points;
	}

	/// <summary>Point at t (0..1) on a Catmull-Rom curve through the points (ends extended by mirroring).</summary>
	static Vector3 PointOnPath(Vector3[] points, float t)
	{
		int n = points.Length;
		if (n == 0) return Vector3.zero;
		if (n == 1) return points[0];
		int sections = n - 1;
		float s = t * sections;
		int i = Mathf.Clamp((int)Math.Floor(s), 0, sections - 1);
		float u = s - i;
		Vector3 p1 = points[i];
		Vector3 p2 = points[i + 1];
		Vector3 p0 = i > 0 ? points[i - 1] : p1 + (p1 - p2);
		Vector3 p3 = i + 2 < n ? points[i + 2] : p2 + (p2 - p1);
		float u2 = u * u;
		float u3 = u2 * u;
		return (p1 * 2f
			+ (p2 - p0) * u
			+ (p0 * 2f - p1 * 5f + p2 * 4f - p3) * u2
			+ (p1 * 3f - p0 - p2 * 3f + p3) * u3) * 0.5f;
	}

	static float CurveLength(Vector3[] points)
	{
		if (points == null || points.Length < 2) return 0f;
		int steps = (points.Length - 1) * 20;
		float length = 0f;
		Vector3 previous = PointOnPath(points, 0f);
		for (int k = 1; k <= steps; k++) {
			Vector3 next = PointOnPath(points, (float)k / steps);
			length += Vector3.Distance(previous, next);
			previous = next;
		}
		return length;
	}

	static float ShortAngle(float from, float to)
	{
		float d = (to - from) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return d;
	}

	static float RandomSigned()
	{
		lock (shakeRandom) {
			return (float)(shakeRandom.NextDouble() * 2.0 - 1.0);
		}
	}

	/// <summary>A bump that starts at 0, overshoots and settles back to 0 at t = 1.</summary>
	static float Punch(float t)
	{
		if (t <= 0f || t >= 1f) return 0f;
		float left = 1f - t;
		return (float)(Math.Sin(t * Math.PI * 5.0) * left * left);
	}

	/// <summary>Eased progress for t in 0..1 (may leave 0..1 for back and spring eases).</summary>
	static float Ease(EaseType type, float t)
	{
		double x = t;
		const double back = 1.70158;
		switch (type) {
		case EaseType.easeInQuad: return (float)(x * x);
		case EaseType.easeOutQuad: return (float)(1 - (1 - x) * (1 - x));
		case EaseType.easeInOutQuad: return (float)(x < 0.5 ? 2 * x * x : 1 - 2 * (1 - x) * (1 - x));
		case EaseType.easeInCubic: return (float)(x * x * x);
		case EaseType.easeOutCubic: return (float)(1 - Math.Pow(1 - x, 3));
		case EaseType.easeInOutCubic: return (float)(x < 0.5 ? 4 * x * x * x : 1 - 4 * Math.Pow(1 - x, 3));
		case EaseType.easeInQuint: return (float)Math.Pow(x, 5);
		case EaseType.easeOutQuint: return (float)(1 - Math.Pow(1 - x, 5));
		case EaseType.easeInOutQuint: return (float)(x < 0.5 ? 16 * Math.Pow(x, 5) : 1 - 16 * Math.Pow(1 - x, 5));
		case EaseType.easeInSine: return (float)(1 - Math.Cos(x * Math.PI / 2));
		case EaseType.easeOutSine: return (float)Math.Sin(x * Math.PI / 2);
		case EaseType.easeInOutSine: return (float)((1 - Math.Cos(x * Math.PI)) / 2);
		case EaseType.easeOutExpo: return x >= 1 ? 1f : (float)(1 - Math.Pow(2, -10 * x));
		case EaseType.easeInBack: return (float)(x * x * ((back + 1) * x - back));
		case EaseType.easeOutBack: {
			double y = 1 - x;
			return (float)(1 - y * y * ((back + 1) * y - back));
		}
		case EaseType.easeInOutBack: {
			double b = back * 1.525;
			return (float)(x < 0.5
				? Math.Pow(2 * x, 2) * ((b + 1) * 2 * x - b) / 2
				: (Math.Pow(2 * x - 2, 2) * ((b + 1) * (2 * x - 2) + b) + 2) / 2);
		}
		case EaseType.spring:
			if (x >= 1) return 1f;
			return (float)(1 - Math.Cos(x * Math.PI * 3.5) * Math.Pow(1 - x, 2));
		default: return t;
		}
	}
}
