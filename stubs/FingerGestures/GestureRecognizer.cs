// Stand-in for GestureRecognizer (FingerGestures v2): the settings shared by gesture recognizers. Nothing is
// recognized here; the host raises the gesture events through FingerGestures.Raise*.
public class GestureRecognizer
{
	public enum GestureResetMode
	{
		DEFAULT,
		END_OF_TOUCH_SEQUENCE,
		AFTER_CONDITIONAL_RESET_TIME,
	}

	public GestureResetMode ResetMode = GestureResetMode.DEFAULT;
	public int RequiredFingerCount = 1;
}
