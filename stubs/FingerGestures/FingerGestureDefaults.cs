// Stand-in for the default gesture set of FingerGestures v2 (FingerGestures.Defaults): one recognizer set per finger.
public class FingerGestureDefaults
{
	public FingerGestureRecognizers[] Fingers;

	public FingerGestureDefaults(int fingerCount)
	{
		Fingers = new FingerGestureRecognizers[fingerCount];
		for (int i = 0; i < fingerCount; i++) {
			Fingers[i] = new FingerGestureRecognizers();
		}
	}
}
