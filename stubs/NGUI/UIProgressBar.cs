// Stand-in for UIProgressBar (NGUI 3.0.x): a bar with a value from 0 to 1; keeps the value, nothing is drawn.
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
