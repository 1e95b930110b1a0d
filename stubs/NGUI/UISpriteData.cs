// Stand-in for UISpriteData (NGUI 3.0.x): one named sprite of an atlas, with its pixel size.
public class UISpriteData
{
	public string name = "Sprite";
	public int width;
	public int height;
}
