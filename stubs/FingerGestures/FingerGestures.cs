// Stand-in for FingerGestures (v2-style static-event API): the static gesture events the game's handlers subscribe
// to, and the default per-finger recognizers. No touch is recognized here: the host or a test raises the events
// with the Raise* methods (or the Simulate* helpers, which raise the sequence a real finger would).
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public enum SwipeDirection
	{
		Right,
		Left,
		Up,
		Down,
	}

	public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);
	public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos, int tapCount);
	public delegate void FingerLongPressEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerSwipeEventHandler(int fingerIndex, Vector2 startPos, SwipeDirection direction, float velocity);
	public delegate void FingerDragBeginEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 startPos);
	public delegate void FingerDragMoveEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 delta);
	public delegate void FingerDragEndEventHandler(int fingerIndex, Vector2 fingerPos);

	public static event FingerDownEventHandler OnFingerDown;
	public static event FingerUpEventHandler OnFingerUp;
	public static event FingerTapEventHandler OnFingerTap;
	public static event FingerLongPressEventHandler OnFingerLongPress;
	public static event FingerSwipeEventHandler OnFingerSwipe;
	public static event FingerDragBeginEventHandler OnFingerDragBegin;
	public static event FingerDragMoveEventHandler OnFingerDragMove;
	public static event FingerDragEndEventHandler OnFingerDragEnd;

	public const int MaxFingers = 5;

	/// <summary>The default recognizers, one set per finger (Fingers[0..MaxFingers-1]).</summary>
	public static FingerGestureDefaults Defaults = new FingerGestureDefaults(MaxFingers);

	// ---------------------------------------------------------------- host entry: raise one event

	public static void RaiseFingerDown(int fingerIndex, Vector2 fingerPos)
	{
		if (OnFingerDown != null) OnFingerDown(fingerIndex, fingerPos);
	}

	public static void RaiseFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		if (OnFingerUp != null) OnFingerUp(fingerIndex, fingerPos, timeHeldDown);
	}

	public static void RaiseFingerTap(int fingerIndex, Vector2 fingerPos, int tapCount)
	{
		if (OnFingerTap != null) OnFingerTap(fingerIndex, fingerPos, tapCount);
	}

	public static void RaiseFingerLongPress(int fingerIndex, Vector2 fingerPos)
	{
		if (OnFingerLongPress != null) OnFingerLongPress(fingerIndex, fingerPos);
	}

	public static void RaiseFingerSwipe(int fingerIndex, Vector2 startPos, SwipeDirection direction, float velocity)
	{
		if (OnFingerSwipe != null) OnFingerSwipe(fingerIndex, startPos, direction, velocity);
	}

	public static void RaiseFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		if (OnFingerDragBegin != null) OnFingerDragBegin(fingerIndex, fingerPos, startPos);
	}

	public static void RaiseFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if (OnFingerDragMove != null) OnFingerDragMove(fingerIndex, fingerPos, delta);
	}

	public static void RaiseFingerDragEnd(int fingerIndex, Vector2 fingerPos)
	{
		if (OnFingerDragEnd != null) OnFingerDragEnd(fingerIndex, fingerPos);
	}

	// ---------------------------------------------------------------- host helpers: whole gestures

	/// <summary>A quick tap: finger down, finger up (held 0.1 s), then the tap (tap count 1).</summary>
	public static void SimulateTap(Vector2 pos, int fingerIndex = 0)
	{
		RaiseFingerDown(fingerIndex, pos);
		RaiseFingerUp(fingerIndex, pos, 0.1f);
		RaiseFingerTap(fingerIndex, pos, 1);
	}

	/// <summary>A drag from `from` to `to` in `steps` moves: down, drag begin, drag moves, drag end, up.</summary>
	public static void SimulateDrag(Vector2 from, Vector2 to, int steps = 5, int fingerIndex = 0)
	{
		if (steps < 1) steps = 1;
		RaiseFingerDown(fingerIndex, from);
		Vector2 previous = from;
		for (int i = 1; i <= steps; i++) {
			float t = (float)i / steps;
			Vector2 pos = new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t);
			if (i == 1) RaiseFingerDragBegin(fingerIndex, pos, from);
			RaiseFingerDragMove(fingerIndex, pos, new Vector2(pos.x - previous.x, pos.y - previous.y));
			previous = pos;
		}
		RaiseFingerDragEnd(fingerIndex, to);
		RaiseFingerUp(fingerIndex, to, 0.3f);
	}

	/// <summary>Removes every handler and restores the default recognizers (between tests).</summary>
	public static void ResetAll()
	{
		OnFingerDown = null;
		OnFingerUp = null;
		OnFingerTap = null;
		OnFingerLongPress = null;
		OnFingerSwipe = null;
		OnFingerDragBegin = null;
		OnFingerDragMove = null;
		OnFingerDragEnd = null;
		Defaults = new FingerGestureDefaults(MaxFingers);
	}
}
