// Stand-in for UITexture (NGUI 3.0.x): a widget that shows a whole texture; keeps the texture.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
