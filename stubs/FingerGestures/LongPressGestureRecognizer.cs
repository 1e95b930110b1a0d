// Stand-in for LongPressGestureRecognizer (FingerGestures v2): long-press settings (kept only).
public class LongPressGestureRecognizer : GestureRecognizer
{
	/// <summary>Seconds a finger must stay down for a long press.</summary>
	public float Duration = 1f;
}
