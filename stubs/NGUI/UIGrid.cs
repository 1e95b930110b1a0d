// Stand-in for UIGrid (NGUI 3.0.x): lays its active children out in order on a grid of fixed cells
// (left to right, then downwards after maxPerLine; maxPerLine 0 means one line). Reposition() does it at once;
// repositionNow does it in the next Update. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow = false;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Places the children (in sibling order) on the grid, starting at the grid's own origin.</summary>
	public void Reposition()
	{
		List<Transform> children = Children(hideInactive);

		int x = 0;
		int y = 0;
		foreach (Transform child in children) {
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) {
				x = 0;
				y++;
			}
		}
	}
}
