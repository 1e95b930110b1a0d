/*
 * Builds the scrollable wave list. For each wave model, it creates one cell under this object and
 * fills it with that wave and the total count. It then asks the attached table or grid to lay the
 * cells out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.Linq;  

public class KCListViewController : MonoBehaviour
{
	 public GameObject _cellPrefab; 
	private List<LevelWaveModel> _array;

	public void PopulateListView(List<LevelWaveModel> array)
	{
		_array = array;

		Debug.Log ("WavesCount = " + _array.Count);

		for(int i = 0;i < _array.Count;i++)
		{
			GameObject newCell = (GameObject) Instantiate(_cellPrefab, Vector3.zero, Quaternion.identity);
			newCell.transform.parent = this.gameObject.transform;

			// The scale and position are reset because a new child can inherit odd values. The
			// table or grid then sets the final positions.
			newCell.transform.localScale = Vector3.one;
			newCell.transform.localPosition = Vector3.zero;
			
			newCell.GetComponent<EnemyCell>().Populate(_array[i],_array.Count);
		}

		RepositionCells();
	}

	private void RepositionCells()
	{
		UITable tableComponent = GetComponent<UITable>();
		
		// A UITable is used if present, otherwise a UIGrid. One of the two must be on this object.
		if(tableComponent)
		{
			tableComponent.repositionNow = true;
		}
		else
		{
			GetComponent<UIGrid>().repositionNow = true;
		}
	}
		
}
