// Stand-in for UITweener (NGUI 3.0.x): the base of NGUI's small tweens; runs a 0..1 factor over `duration`
// (after `delay`) in Update and disables itself at the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay = 0f;
	public float duration = 1f;

	float mElapsed;

	/// <summary>Progress of the tween, 0..1.</summary>
	public float tweenFactor { get; private set; }

	/// <summary>Restarts the tween from the beginning.</summary>
	protected void Restart()
	{
		mElapsed = -delay;
		tweenFactor = 0f;
		enabled = true;
	}

	protected void Update()
	{
		mElapsed += Time.deltaTime;
		if (mElapsed < 0f) return;
		float f = duration > 0f ? Mathf.Clamp01(mElapsed / duration) : 1f;
		tweenFactor = f;
		OnUpdate(f);
		if (f >= 1f) enabled = false;
	}

	/// <summary>Applies the tween at factor f (0..1).</summary>
	protected abstract void OnUpdate(float factor);
}
