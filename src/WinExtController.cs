/*
 * Shows the popup listing one to three newly unlocked upgrades, or a hero when the first entry's
 * upgradeId is negative. FillItemsSprites must run before any button press: it stores the list,
 * lays out one, two or three item slots and hands one upgrade to GameDirector for the inventory,
 * picked by the lowest hero selection rank. The inventory button either just closes, in the hero
 * case, or flags GameDirector to open the inventory for new upgrades and spawns the inventory
 * screen; closing tweens the popup shut and clears the map's stopAvatar flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;

public class WinExtController : MonoBehaviour
{

	public GameObject PopupAnimation;
	public GameObject Popup;


	public GameObject Item1;
	public GameObject Item2;
	public GameObject Item3;

	public UISprite ItemUnlocked1;
	public UISprite ItemUnlocked2;
	public UISprite ItemUnlocked3;

	public UISprite Item1Hero;
	public UISprite Item2Hero;
	public UISprite Item3Hero;

	public UILabel Item1Name;
	public UILabel Item2Name;
	public UILabel Item3Name;

	public UILabel Title;
	public UILabel MessageText;
	public UILabel ButtonLabel;

	/// <summary>
	/// Set by FillItemsSprites; InventoryButtonPressed reads its first element, so a press before
	/// filling throws.
	/// </summary>
	private List< UpgradeModel > UpgradesList;

	// Use this for initialization
	void Start ()
	{
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgamePopupWindow);
	}

	public void onClose ()
	{
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameButtonClick);
		iTween.Defaults.easeType = iTween.EaseType.easeInSine;
		float time = 0.182f;
		iTween.ScaleTo (PopupAnimation, iTween.Hash (
			"scale", new Vector3 (PopupAnimation.transform.localScale.x, 0.0f, PopupAnimation.transform.localScale.z),
			"time", time,
			"easeType", iTween.EaseType.easeInBack,
			"looptype", iTween.LoopType.none,
			"islocal", true,
			"oncompletetarget", gameObject,
			"oncomplete", "DestroyScreen"
		));
	}

	public void FillItemsSprites (List< UpgradeModel > listOfUpgrades)
	{
		UpgradesList = listOfUpgrades;
		// A negative first upgradeId marks a hero unlock and retitles the popup; otherwise the
		// texts are left unchanged.
		if (UpgradesList [0].upgradeId < 0) {
			Title.text = "HERO UNLOCKED";
			MessageText.text = "You have unlocked following hero:";
			ButtonLabel.text = "OK";
		}
		// One entry shows only the middle slot. Two hide the middle slot and move Item1 right by
		// 90 and Item3 left by 78 in local x. Three or more fill all slots and ignore entries past
		// the third. An empty list throws on the first index.
		if (listOfUpgrades.Count < 2) {
			ItemUnlocked2.spriteName = listOfUpgrades [0].upgradeId.ToString ();
			Item1.SetActive (false);
			Item3.SetActive (false);
			// The portrait sprite name is "fullCircle" followed by the heroId, e.g. fullCircle3.
			Item2Hero.spriteName = "fullCircle" + listOfUpgrades [0].heroId;
			Item2Name.text = listOfUpgrades [0].upgradeName;
			GameDirector.instance.SetInventoryInitializtionParameters (listOfUpgrades [0]);
		} else if (listOfUpgrades.Count < 3) {
			ItemUnlocked1.spriteName = listOfUpgrades [0].upgradeId.ToString ();
			ItemUnlocked3.spriteName = listOfUpgrades [1].upgradeId.ToString ();
			Item2.SetActive (false);
			Item1.gameObject.transform.localPosition = new Vector3 (Item1.gameObject.transform.localPosition.x + 90, Item1.gameObject.transform.localPosition.y, Item1.gameObject.transform.localPosition.z);
			Item3.gameObject.transform.localPosition = new Vector3 (Item3.gameObject.transform.localPosition.x - 78, Item3.gameObject.transform.localPosition.y, Item3.gameObject.transform.localPosition.z);
			Item1Hero.spriteName = "fullCircle" + listOfUpgrades [0].heroId;
			Item3Hero.spriteName = "fullCircle" + listOfUpgrades [1].heroId;
			Item1Name.text = listOfUpgrades [0].upgradeName;
			Item3Name.text = listOfUpgrades [1].upgradeName;
			GameDirector.instance.SetInventoryInitializtionParameters (listOfUpgrades [GetUpgradeIndexToShowInInventory (listOfUpgrades)]);
		} else {
			ItemUnlocked1.spriteName = listOfUpgrades [0].upgradeId.ToString ();
			ItemUnlocked2.spriteName = listOfUpgrades [1].upgradeId.ToString ();
			ItemUnlocked3.spriteName = listOfUpgrades [2].upgradeId.ToString ();
			Item1Hero.spriteName = "fullCircle" + listOfUpgrades [0].heroId;
			Item2Hero.spriteName = "fullCircle" + listOfUpgrades [1].heroId;
			Item3Hero.spriteName = "fullCircle" + listOfUpgrades [2].heroId;
			Item1Name.text = listOfUpgrades [0].upgradeName;
			Item2Name.text = listOfUpgrades [1].upgradeName;
			Item3Name.text = listOfUpgrades [2].upgradeName;
			GameDirector.instance.SetInventoryInitializtionParameters (listOfUpgrades [GetUpgradeIndexToShowInInventory (listOfUpgrades)]);
		}
	}

	/// <summary>
	/// Returns the index, among the first three entries, whose hero has the lowest selection rank
	/// for the player's unlocked levels; the strict comparison keeps the earlier index on ties, so
	/// ranks 4, 2, 2 give index 1.
	/// </summary>
	int GetUpgradeIndexToShowInInventory (List< UpgradeModel > UpgradesList)
	{
		int rank = 0;
		int minRank = GameDirector.instance.networkManager.metaManager.CalculateHeroSelectionRankForHero (UpgradesList [0].heroId, GameDirector.instance.userModel.GetLevelsUnlocked ());
		int lastminRankIndex = 0;
		for (int i = 1; i < Mathf.Min (UpgradesList.Count, 3); i++) {
			rank = GameDirector.instance.networkManager.metaManager.CalculateHeroSelectionRankForHero (UpgradesList [i].heroId, GameDirector.instance.userModel.GetLevelsUnlocked ());
			Debug.Log ("Temp rank is = " + rank + " ::::: Min Rank is = " + minRank + " ::::: for heroID = " + UpgradesList [i].heroId);
			if (rank < minRank) {
				minRank = rank;
				lastminRankIndex = i;
			}
		}
		return lastminRankIndex;
	}

	void DestroyScreen ()
	{
		// Finds the object named Main and clears its MapController's stopAvatar flag; this throws
		// if Main or its MapController is missing.
		GameObject.Find ("Main").GetComponent<MapController> ().stopAvatar = false;
		Destroy (Popup);
	}

	public void InventoryButtonPressed ()
	{
		// An upgradeId of exactly 0 matches neither branch, so the press does nothing.
		if (UpgradesList [0].upgradeId < 0) {
			onClose ();
		} else if (UpgradesList [0].upgradeId > 0) {
			GameDirector.instance.OpenInventoryForNewUpgrades = true;
			SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameButtonClick);
			SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgamePopupWindow);
			// Spawns the inventory screen at the origin and destroys this popup directly, without
			// the close tween and without clearing stopAvatar.
			GameObject GiftingScreen = (GameObject)Instantiate (MapScenePrefabs.instance.InventoryScreen, new Vector3 (0.0f, 0.0f, 0), Quaternion.Euler (0, 0, 0));
			Destroy (Popup);
		}
	}

}
