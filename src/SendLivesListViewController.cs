/*
 * Builds one friend cell per JSON entry under this object, fills each through
 * CellFriend.populateCell, then asks the attached UITable or UIGrid to lay the cells out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SendLivesListViewController : MonoBehaviour
{
    public GameObject _cellPrefab;
    public int _count;

    void Start ()
    {
    }

    void Update ()
    {
    }

    /// <summary>
    /// Existing children are not removed here, so a second call adds its cells after the first set.
    /// </summary>
    public void PopulateListView (List<JSONObject> array)
    {
        Debug.Log("PopulateListViewShop");

        _count = array.Count;

        Debug.Log("inAppsListcount = " + array.Count);

        for (int i = 0; i < _count; i++)
        {
            GameObject cellContainer = (GameObject)Instantiate(_cellPrefab, new Vector3(0, 0, 0), Quaternion.identity);
            cellContainer.transform.parent = gameObject.transform;
            // Assigning the parent keeps the world transform, so scale and position are reset to
            // local values afterwards.
            cellContainer.transform.localScale = Vector3.one;
            cellContainer.transform.localPosition = Vector3.zero;

            cellContainer.GetComponent<CellFriend>().populateCell(array[i]);

        }

        RepositionCells();
    }

    private void RepositionCells ()
    {
        UITable table = GetComponent<UITable>();

        if (table)
        {
            table.repositionNow = true;

            // The table repositions again after 0.1 seconds; Reposition needs the UITable still
            // attached then.
            Invoke("Reposition", 0.1f);
        }
        else
        {
            // A UIGrid must be present when there is no UITable.
            GetComponent<UIGrid>().repositionNow = true;
        }
    }

    private void Reposition ()
    {
        UITable table = GetComponent<UITable>();
        table.Reposition();
    }
}
