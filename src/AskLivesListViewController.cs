/*
 * Builds the friend list. PopulateListView makes one cell from _cellPrefab per entry under this
 * object and fills it through CellFriend.populateCell. RepositionCells then asks the UITable, or
 * the UIGrid if there is no table, to lay the cells out.
 */
using UnityEngine;
using System.Collections;

public class AskLivesListViewController : MonoBehaviour {
	
	public GameObject _cellPrefab;
	public int _count;
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void PopulateListView(ArrayList array) 
	{
		Debug.Log("PopulateListViewShop");
		
		_count = array.Count;
        Debug.Log("inAppsListcount = " + array.Count);
        
		for(int i =0;i < _count; i++) {
			
			GameObject newCell = (GameObject)Instantiate(_cellPrefab, Vector3.zero, Quaternion.identity);
			
			newCell.transform.parent = this.gameObject.transform;
			newCell.transform.localScale = Vector3.one;
			
			newCell.transform.localPosition = Vector3.zero;
			
			// Each element must be a JSONObject; anything else throws InvalidCastException.
			newCell.GetComponent<CellFriend>().populateCell((JSONObject)array[i]);
		}		
		
		this.RepositionCells();
	}
	
	public void RepositionCells() {
		UITable uiTable = this.GetComponent<UITable>();
		if(uiTable) {
			uiTable.repositionNow = true;
			
			// Schedules a second Reposition call 0.1 s later, invoked by name.
			Invoke("Reposition", 0.1f);
		}
		else {
			this.GetComponent<UIGrid>().repositionNow = true;
		}
	}
	
	private void Reposition() {
		UITable uiTable = this.GetComponent<UITable>();
		uiTable.Reposition();
	}
}
