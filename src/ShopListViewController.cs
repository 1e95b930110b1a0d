/*
 * Copies the given offers into inAppsList, sets the table's column count, then creates one cell
 * per offer under this object. Each cell is filled through CellCrystal or CellCoins by type, and
 * the UITable or UIGrid is then told to lay the cells out. Old cells are not removed here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShopListViewController : MonoBehaviour
{
    public GameObject _cellPrefab;
    public int _count;

    private List<InAppModel> inAppsList;

    void Start ()
    {
        inAppsList = new List<InAppModel>();
    }

    void Update ()
    {
    }

    public void PopulateListView (List<InAppModel> inAppsArray, InAppType inAppType)
    {
        Debug.Log("PopulateListViewShop");

        // PopulateListView can be called from another Start before this one has run, so the list
        // may still be null.
        if (inAppsList != null)
        {
            inAppsList.RemoveRange(0, inAppsList.Count);
        }
        else
        {
            inAppsList = new List<InAppModel>();
        }

        for (int i = 0; i < inAppsArray.Count; i++)
        {
            inAppsList.Add(inAppsArray[i]);
        }

        // Columns are the count halved and rounded up, which lays the cells out in two rows. For
        // example, 7 offers give 3 + 1 = 4 columns. A grid keeps its own layout.
        if (GetComponent<UITable>())
        {
            GetComponent<UITable>().columns = (inAppsList.Count / 2) + (inAppsList.Count % 2);
        }

        _count = inAppsList.Count;

        Debug.Log("inAppsListcount = " + inAppsList.Count);

        for (int i = 0; i < _count; i++)
        {
            GameObject cellContainer = (GameObject)Instantiate(_cellPrefab, new Vector3(0, 0, 0), Quaternion.identity);
            cellContainer.transform.parent = gameObject.transform;
            cellContainer.transform.localScale = Vector3.one;
            cellContainer.transform.localPosition = Vector3.zero;

            // Any type other than Crystals is filled as a coin cell.
            if (inAppType == InAppType.Crystals)
            {
                cellContainer.GetComponent<CellCrystal>().populateCell(inAppsList[i]);
            }
            else
            {
                cellContainer.GetComponent<CellCoins>().populateCell(inAppsList[i]);
            }
        }

        RepositionCells();
    }

    private void RepositionCells ()
    {
        UITable table = GetComponent<UITable>();

        if (table)
        {
            table.repositionNow = true;

            // The table repositions again after 0.1 seconds, when the new cells exist; Reposition
            // needs the UITable still attached.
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
