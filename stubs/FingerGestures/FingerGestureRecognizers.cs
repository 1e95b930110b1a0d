// Stand-in for the per-finger default recognizers of FingerGestures v2 (FingerGestures.Defaults.Fingers[i]).
public class FingerGestureRecognizers
{
	public TapGestureRecognizer Tap = new TapGestureRecognizer();
	public LongPressGestureRecognizer LongPress = new LongPressGestureRecognizer();
}
