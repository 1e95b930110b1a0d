// Stand-in for UITable (NGUI 3.0.x): lays its active children out in order, `columns` per row (0 = one row);
// each column is as wide and each row as tall as its largest child (the size of the child's widgets, else
// cellSize) plus padding. Reposition() does it at once; repositionNow does it in the next LateUpdate.
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
	public int columns = 0;
	public Vector2 padding = new Vector2(0f, 0f);
	/// <summary>Size used for a child that has no widget.</summary>
	public Vector2 cellSize = new Vector2(100f, 100f);
	public bool hideInactive = true;
	public bool repositionNow = false;

	void Start()
	{
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Places the children (in sibling order) in rows and columns below and right of the table's origin.</summary>
	public void Reposition()
	{
		List<Transform> children = Children(hideInactive);
		if (children.Count == 0) return;

		int cols = columns > 0 ? columns : children.Count;
		int rows = (children.Count + cols - 1) / cols;
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];
		for (int i = 0; i < children.Count; i++) {
			Vector2 size = ChildSize(children[i]);
			int c = i % cols;
			int r = i / cols;
			if (size.x > colWidth[c]) colWidth[c] = size.x;
			if (size.y > rowHeight[r]) rowHeight[r] = size.y;
		}

		for (int i = 0; i < children.Count; i++) {
			int c = i % cols;
			int r = i / cols;
			float x = 0f;
			for (int k = 0; k < c; k++) x += colWidth[k] + padding.x * 2f;
			float y = 0f;
			for (int k = 0; k < r; k++) y += rowHeight[k] + padding.y * 2f;
			Transform child = children[i];
			child.localPosition = new Vector3(x + padding.x, -(y + padding.y), child.localPosition.z);
		}
	}

	Vector2 ChildSize(Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		float w = 0f;
		float h = 0f;
		foreach (UIWidget widget in widgets) {
			if (widget.width > w) w = widget.width;
			if (widget.height > h) h = widget.height;
		}
		if (widgets.Length == 0) return cellSize;
		return new Vector2(w, h);
	}
}
