/*
 * Extends an NGUI image button so that pressing it while enabled shows the pressed sprite and
 * broadcasts methodName to targetScript and its children.
 */
using UnityEngine;

public class ButtonListener : UIImageButton {
	public GameObject targetScript;
	public string methodName;
		
	public void OnPress (bool pressed) {
		if (enabled && target != null) {
			if(pressed)
			{
				target.spriteName = pressed ?  pressedSprite : normalSprite;
				target.MakePixelPerfect();
			
				if(targetScript==null)
					return;
				targetScript.BroadcastMessage(methodName);
			}
		}
	}	
}
