// Stand-in for UIPanel (NGUI 3.0.x): the container that draws widgets; keeps alpha and depth only.
using UnityEngine;

public class UIPanel : UIRect
{
	float mAlpha = 1f;

	public int depth;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}
