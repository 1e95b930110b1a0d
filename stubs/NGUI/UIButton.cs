// Stand-in for UIButton (NGUI 3.0.x): keeps the state sprite names and the enabled state, and shows the matching
// sprite on the target's UISprite. A press is not simulated here: NGUI sends "OnClick" to the button's object,
// so a host presses a button with gameObject.SendMessage("OnClick") (after checking isEnabled).
using UnityEngine;

public class UIButton : UIButtonColor
{
	string mNormalSprite;
	bool mIsEnabled = true;

	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	/// <summary>The sprite shown in the normal state. Setting it shows it at once while the button is enabled.</summary>
	public string normalSprite
	{
		get
		{
			if (mNormalSprite == null) {
				UISprite sprite = TargetSprite();
				if (sprite != null) mNormalSprite = sprite.spriteName;
			}
			return mNormalSprite;
		}
		set
		{
			mNormalSprite = value;
			if (isEnabled) ShowSprite(value);
		}
	}

	/// <summary>Whether the button reacts to touches; a disabled button shows disabledSprite.</summary>
	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			if (mIsEnabled == value) return;
			// Reading normalSprite first keeps the sprite shown now as the normal one.
			string normal = normalSprite;
			mIsEnabled = value;
			ShowSprite(value ? normal : disabledSprite);
		}
	}

	UISprite TargetSprite()
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		if (go == null) return null;
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite == null) sprite = go.GetComponentInChildren<UISprite>();
		return sprite;
	}

	void ShowSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return;
		UISprite sprite = TargetSprite();
		if (sprite != null) sprite.spriteName = name;
	}
}
