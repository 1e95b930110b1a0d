// Stand-in for UIDraggableCamera (NGUI 3.0.x): a camera that UIDragCamera cells scroll; keeps the drag axes
// (scale) and the current momentum, which a host may set to simulate a fling and which fades out frame by frame.
using UnityEngine;

public class UIDraggableCamera : MonoBehaviour
{
	/// <summary>Axes the camera may move along (0 blocks an axis). A field, so callers can set scale.y.</summary>
	public Vector2 scale = new Vector2(1f, 1f);

	Vector2 mMomentum = new Vector2(0f, 0f);

	public Vector2 currentMomentum
	{
		get { return mMomentum; }
		set { mMomentum = value; }
	}

	void Update()
	{
		if (mMomentum.x == 0f && mMomentum.y == 0f) return;
		// The momentum fades out; once tiny it is cut to zero so the list counts as resting.
		float keep = Mathf.Clamp01(1f - Time.deltaTime * 9f);
		mMomentum = new Vector2(mMomentum.x * keep, mMomentum.y * keep);
		if (Mathf.Abs(mMomentum.x) < 0.0001f && Mathf.Abs(mMomentum.y) < 0.0001f) {
			mMomentum = new Vector2(0f, 0f);
		}
	}
}
