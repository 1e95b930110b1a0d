// Stand-in for UIWidget (NGUI 3.0.x): a drawable UI element's state (color, alpha, size, depth); nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	Color mColor = new Color(1f, 1f, 1f, 1f);
	int mWidth = 100;
	int mHeight = 100;

	/// <summary>Drawing order among widgets of a panel (kept only).</summary>
	public int depth;

	/// <summary>How many times MarkAsChanged was called (a host may look at it).</summary>
	public int changeCount;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = Mathf.Clamp01(value); }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value < 2 ? 2 : value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value < 2 ? 2 : value; }
	}

	/// <summary>Resizes the widget to its content's natural size; the base widget has none.</summary>
	public virtual void MakePixelPerfect()
	{
	}

	/// <summary>Asks for the widget to be redrawn; only counted here.</summary>
	public virtual void MarkAsChanged()
	{
		changeCount++;
	}
}
