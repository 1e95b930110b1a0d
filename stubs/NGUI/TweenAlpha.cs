// Stand-in for TweenAlpha (NGUI 3.0.x): fades the alpha of the object's widget or panel (UIRect) from its current
// value to a target over a duration.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;

	public float value
	{
		get { return Rect() != null ? mRect.alpha : to; }
		set { if (Rect() != null) mRect.alpha = value; }
	}

	/// <summary>Starts fading the object's widget from its current alpha to `alpha` over `duration` seconds.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>();
		if (tween == null) tween = go.AddComponent<TweenAlpha>();
		tween.from = tween.value;
		tween.to = alpha;
		tween.duration = duration;
		tween.Restart();
		if (duration <= 0f) {
			tween.value = alpha;
			tween.enabled = false;
		}
		return tween;
	}

	protected override void OnUpdate(float factor)
	{
		value = from + (to - from) * factor;
	}

	UIRect Rect()
	{
		if (mRect == null) mRect = GetComponent<UIRect>();
		return mRect;
	}
}
