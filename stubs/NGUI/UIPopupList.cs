// Stand-in for UIPopupList (NGUI 3.0.x): a drop-down list; keeps its items and the chosen one (`selection`).
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();

	string mSelection;

	/// <summary>The chosen item; the first item until something is chosen.</summary>
	public string selection
	{
		get
		{
			if (mSelection == null && items.Count > 0) return items[0];
			return mSelection;
		}
		set { mSelection = value; }
	}
}
