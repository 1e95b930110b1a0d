// Stand-in for UISprite (NGUI 3.0.x): a widget that shows a named sprite of an atlas; keeps the name, atlas and fill amount.
using UnityEngine;

public class UISprite : UIWidget
{
	string mSpriteName = "";
	float mFillAmount = 1f;

	public UIAtlas atlas;

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			string v = value ?? "";
			if (v != mSpriteName) {
				mSpriteName = v;
				MarkAsChanged();
			}
		}
	}

	/// <summary>Part of the sprite that is shown (filled sprites), 0..1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	/// <summary>Takes the size of the current sprite from the atlas when the atlas knows it.</summary>
	public override void MakePixelPerfect()
	{
		if (atlas == null) return;
		UISpriteData data = atlas.GetSprite(mSpriteName);
		if (data != null && data.width > 0 && data.height > 0) {
			width = data.width;
			height = data.height;
		}
	}
}
