// Stand-in for UILabel (NGUI 3.0.x): a text widget that keeps its text, font and font size; nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
	string mText = "";

	public UIFont font;
	public int fontSize = 16;

	public string text
	{
		get { return mText; }
		set
		{
			string v = value ?? "";
			if (v != mText) {
				mText = v;
				MarkAsChanged();
			}
		}
	}
}
