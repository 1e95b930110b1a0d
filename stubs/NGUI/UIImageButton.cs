// Stand-in for UIImageButton (NGUI 3.0.x, the older image button): the sprite it changes and the sprite names per
// state. NGUI sends OnPress(bool)/OnClick to the object; a host does so with SendMessage (subclasses handle them).
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
}
