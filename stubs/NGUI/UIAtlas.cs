// Stand-in for UIAtlas (NGUI 3.0.x): a sprite atlas; the host fills spriteList with the sprite names it holds.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	/// <summary>The sprite with this name, or null when the atlas has none.</summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData s in spriteList) {
			if (s != null && s.name == name) return s;
		}
		return null;
	}
}
