// Stand-in for UIWidgetContainer (NGUI 3.0.x): the common base of layout containers (UITable, UIGrid, UIProgressBar).
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
	/// <summary>The children a layout places, in sibling order.</summary>
	protected List<Transform> Children(bool hideInactive)
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			if (hideInactive && !child.gameObject.activeSelf) continue;
			children.Add(child);
		}
		return children;
	}
}
