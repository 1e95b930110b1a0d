/*
 * Builds the scrolling list of armor or weapon upgrade cells for one hero. PopulateListView
 * assembles upgradesList from the regular upgrades, an optional premium upgrade and the hero's
 * purchased premium items. It then creates one cell per entry and lays the cells out with the
 * UITable or UIGrid on the same object.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListViewControllerInventory : MonoBehaviour {
	
	public GameObject	 _cellPrefab;
	/// <summary>
	/// Number of cells created by the last PopulateListView call, equal to upgradesList.Count.
	/// </summary>
	public int 			  _count;
	List<UpgradeModel>	  upgradesList;
	public int	 	indexToTraverse;
	
	void Start () {
		upgradesList=new List<UpgradeModel>();
	}
	
	/// <summary>
	/// Populates the list view.
	/// </summary>
	/// <param name="upgradesArray">Upgrades array.</param>
	/// <param name="premiumUpgrade">Premium upgrade.</param>
	/// <param name="upgradeType">Upgrade type.</param>
	/// <param name="selectedWarriorId">Selected warrior id.</param>
	public	void PopulateListView(List<UpgradeModel> upgradesArray,UpgradeModel premiumUpgrade,UpgradeType upgradeType,int selectedWarriorId)
	{

		if(upgradesList!=null)
			upgradesList.RemoveRange(0,upgradesList.Count);
		else
			upgradesList=new List<UpgradeModel>();
				//Add regular upgrades and premium upgrades in order
	
		int indexToPopulatePremium = 0;
		// Finds the first upgrade whose unlockLevel is above the user's unlocked levels. For
		// example, unlock levels 1, 5 and 10 with 6 levels unlocked stop the loop at index 2; if
		// no upgrade is above, the index equals Count.
		for( ; indexToPopulatePremium < upgradesArray.Count; indexToPopulatePremium++)
		{
			if(upgradesArray[indexToPopulatePremium].unlockLevel > GameDirector.instance.userModel.GetLevelsUnlocked())
			{
				break;
			}
		}
		
		//Add normal upgradesArray
		for(int j = 0 ; j < upgradesArray.Count ; j ++ )
		{
			upgradesList.Add( upgradesArray[j] );
		}
		
		//Add premium only when premiumUpgrade is non-null
		if(premiumUpgrade != null)
		{
			// The premium entry goes just before the first locked upgrade, or at the end when all
			// upgrades are unlocked.
			upgradesList.Insert(indexToPopulatePremium , premiumUpgrade);
		}
		
		
		//Add premium cells for all inapps purchased
		AddPurchasedPremiumItems(upgradesList, premiumUpgrade, upgradeType, selectedWarriorId);
		
		_count = upgradesList.Count; 
		
		
		if(GameDirector.instance.gameConstants.DEBUG)
		{
			Debug.Log("Upgradescount = "+ upgradesList.Count +" for type : "+upgradeType);
		}
		
		for (int i = 0; i < _count; i++) {

				GameObject cellObject = (GameObject)GameObject.Instantiate (_cellPrefab, 
			                                                          Vector3.zero, 
			                                                          Quaternion.identity);
				cellObject.transform.parent = gameObject.transform;
				cellObject.transform.localScale = Vector3.one;
				cellObject.transform.localPosition = Vector3.zero;
				


				// ArmorUpgrade cells use CellArmor and every other type uses CellWeapon, so the
				// prefab must carry the matching component.
				if(upgradeType == UpgradeType.ArmorUpgrade)
				{
					cellObject.GetComponent<CellArmor>().populateCell(upgradesList[i],i);
				}
				else
				{
					cellObject.GetComponent<CellWeapon>().populateCell(upgradesList[i],i);
				}
						
		}
			
		
		RepositionCells();
		
		Debug.Log("this.gameObject.transform.parent.parent.name"+this.gameObject.transform.parent.parent.name);
	
	}
	
	
	/// <summary>
	/// Walks row selectedWarriorId of the purchased-ID table and inserts every premium model except
	/// the one PopulateListView already placed.
	/// </summary>
	void AddPurchasedPremiumItems(List<UpgradeModel> upgradesList,UpgradeModel premiumUpgrade,UpgradeType upgradeType,int selectedWarriorId)
	{
		
		UpgradeModel	upgradeModelFromData;
		int[,] purchasedUpgrades;
		if(upgradeType == UpgradeType.ArmorUpgrade)
		{
			 purchasedUpgrades = GameDirector.instance.userModel.GetPurchasedArmorUpgradeID();
		}
		else
		{
			purchasedUpgrades = GameDirector.instance.userModel.GetPurchasedSwordUpgradeID();
		}
		
		for(int i = 0 ; i < purchasedUpgrades.GetLength(1) ; i++)
		{
			// This match only logs; it does not change what is added.
			if(purchasedUpgrades[selectedWarriorId,i] == 105)
			{
				Debug.Log("Premium Purchased Sword Found");
			}
			
			
			upgradeModelFromData = GameDirector.instance.networkManager.metaManager.GetUpgradeModelForUpgradeId(purchasedUpgrades[selectedWarriorId,i]);
			
			if(upgradeModelFromData!=null)
			{
				
				if(upgradeModelFromData.IsPremium == true && (premiumUpgrade == null || upgradeModelFromData.upgradeId!=premiumUpgrade.upgradeId))
				{
					// The item goes before the first entry with a higher upgradeValue. If no entry
					// is higher, it goes at the end.
					for(int j = 0 ; j <= upgradesList.Count ; j ++)
					{
						// For example, with values 10, 20 and 30 and an item of 25, index 2 holds
						// 30, so the item lands between 20 and 30.
						if(j == upgradesList.Count || upgradesList[j].upgradeValue > upgradeModelFromData.upgradeValue)
						{
							upgradesList.Insert(j ,  upgradeModelFromData);
							break;
						}
					}
					
				}
				
			}
			
		}
		
	}
	
	void RepositionCells()
	{
		UITable table = GetComponent<UITable>();
		
		if (table)
	    {
           table.repositionNow = true;
		   // A UITable gets both the flag and a direct Reposition call 0.1 seconds later; a UIGrid
		   // only gets the flag.
		   Invoke("Reposition" , 0.1f);
	     	

		}
		else
		{
			UIGrid grid = GetComponent<UIGrid>();
			grid.repositionNow = true;			
		}	
	}
	
	void Reposition()
	{
		UITable table = GetComponent<UITable>();
		table.Reposition();
	}
}
