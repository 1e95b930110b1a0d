// Stand-in for TapGestureRecognizer (FingerGestures v2): tap settings (kept only).
public class TapGestureRecognizer : GestureRecognizer
{
	public bool RaiseEventOnEachTap = false;
	public float MoveTolerance = 5f;
	public int RequiredTaps = 1;
}
