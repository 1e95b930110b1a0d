/*
 * Drives an inventory screen that shows the player's coin and crystal totals, a weapon list and an
 * armour list for one selected hero, that hero's stats, and three hero previews. Start picks the
 * upgrade to open on, or takes the one already set on GameDirector, then fills the matching list,
 * scrolls its camera and starts the LoadHeroes coroutine. Tab switches and hero changes slide the
 * list offsets with iTween. The completion callbacks then re-centre the cameras and slide the
 * lists back to initialPosition. selectedWarriorId, the two Active flags and disableClick are the
 * shared state these handlers read and change. Before a tab change or close, any item still being
 * previewed triggers a purchase popup, and the action stops there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inventory controller.
/// </summary>
public class InventoryController : MonoBehaviour 
{
	public GameObject WeaponButton;
	public GameObject ArmorButton;
	/// <summary>
	/// Cached in Start from the tab buttons. Their normalSprite is swapped to the pressed or
	/// disabled sprite to show which tab is active.
	/// </summary>
	private UIButton weapon;
	private UIButton armor;
	public GameObject InventoryArmor;
	public GameObject InventoryWeapon;
	private Animation scrollView;
	/// <summary>
	/// Start records WeaponOffset's local position as initialPosition and ArmorOffset's as
	/// finalPosition. Every list slide starts from or ends at one of these two points.
	/// </summary>
	public GameObject WeaponOffset;
	public GameObject ArmorOffset;
	private Vector3 initialPosition;
	private Vector3 finalPosition;
	/// <summary>
	/// Which list is showing. The tab handlers always set one true and the other false, so
	/// nextHeroItems and GetPreviewedItem act on a single list.
	/// </summary>
	private bool ActiveWeapon;
	private bool ActiveArmor;
	public GameObject ArmorCamera;
	public GameObject WeaponCamera;
	private int offset;
	/// <summary>
	/// Width used in distanceToMove = (childs + 1) / 2 * cellSize, which is integer division before
	/// the multiply. For example, 4 children give 2 * 209 = 418, and 5 children give 3 * 209 = 627.
	/// </summary>
	private int cellSize = 209;
	/// <summary>
	/// Duration of every list slide, and also the delay before EnableClick. onClose uses its own
	/// local 0.182 instead.
	/// </summary>
	private float time = 0.15f;
	/// <summary>
	/// Captured from WeaponCamera in Start. Both list cameras are reset to this local position
	/// before their scroll shift is added, so the shifts do not add up over time.
	/// </summary>
	private Vector3 OffsetCameraPosition;
	public GameObject InventoryAnimation;
	/// <summary>
	/// Set by the two tab click handlers and cleared only by EnableClick. This blocks a second tab
	/// click while a switch is still animating.
	/// </summary>
	private bool disableClick;
	public UILabel WarriorName;
    public UILabel WarriorDamage;
    public UILabel WarriorHealth;
	public GameObject ParentObject;
	/// <summary>
	/// The hero whose lists and stats are shown, kept in 0..2 by nextHeroItemAnimationControl. It
	/// indexes the equipped-upgrade arrays and picks the list contents.
	/// </summary>
	public int selectedWarriorId;
	/// <summary>
	/// Spring components created in Start at each drag camera's current world position and left
	/// disabled.
	/// </summary>
	private SpringPosition spArmor;
	private SpringPosition spWeapon;
	public UIDraggableCamera dragCameraArmor;
	public UIDraggableCamera dragCameraWeapon;
	public UILabel TotalCoins;
	public UILabel TotalCrystals;

	/// <summary>
	/// Heroes whose upgrade search returned null during start-up. GetHeroIdToShowInInventory skips
	/// them, and Start replaces the list before use.
	/// </summary>
	public List<int> HeroesTriedForInitialization;
	public GameObject AnimationObj;
	public GameObject HeroAnimationGameObject;
	
	void Start () 
	{
        TotalCoins.text = GameDirector.instance.userModel.GetCoins().ToString();
        TotalCrystals.text = GameDirector.instance.userModel.GetCrystals().ToString();
        // Registers this object with the user model. UserModelUpdated repeats the two total
        // refreshes above.
        GameDirector.instance.userModel.AddSubscribers(gameObject);

        // Begin targets the camera's current world position with strength 13, so worldSpace is set
        // to match. The spring is then disabled so it does not move the camera yet.
        spArmor = SpringPosition.Begin(dragCameraArmor.gameObject, dragCameraArmor.gameObject.transform.position, 13f);
        spArmor.ignoreTimeScale = true;
        spArmor.worldSpace = true;
        spArmor.enabled = false;

        spWeapon = SpringPosition.Begin(dragCameraWeapon.gameObject, dragCameraWeapon.gameObject.transform.position, 13f);
        spWeapon.ignoreTimeScale = true;
        spWeapon.worldSpace = true;
        spWeapon.enabled = false;
		
		weapon = WeaponButton.GetComponent<UIButton>();
		armor = ArmorButton.GetComponent<UIButton>();
		// These are read before any tween moves the offsets, so they hold the scene's resting
		// positions.
		initialPosition = WeaponOffset.transform.localPosition;
		finalPosition = ArmorOffset.transform.localPosition;

		// When the screen is not opened for new upgrades, an upgrade is chosen here and handed to
		// GameDirector. In both cases the hero comes from
		// GameDirector.UpgradeModelToShowInInventory.
		if(!GameDirector.instance.OpenInventoryForNewUpgrades)
		{
			GameDirector.instance.SetInventoryInitializtionParameters(GetUpgradeModelToShowInInventory());
            selectedWarriorId = GameDirector.instance.UpgradeModelToShowInInventory.heroId;
		}
        else
        {
            selectedWarriorId = GameDirector.instance.UpgradeModelToShowInInventory.heroId;
        }

        // offset is fixed here from the starting hero and never changed later. LoadHeroForPreview
        // and DestroyAndLoadHeroAgain add it to the current id to find the hero slot tag. For
        // example, starting on hero 2 gives offset -1, and later, on hero 0, (0 - 1 + 3) % 3 = 2.
        offset = 1 - selectedWarriorId;
        HeroModel tempHeroModel = GameDirector.instance.networkManager.metaManager.GetNewHeroWithHeroId(selectedWarriorId);
        WarriorName.text = tempHeroModel.heroName;
        
		OffsetCameraPosition = WeaponCamera.transform.localPosition;
		
		// The sword branch keeps the scene's tab setup and only fills and scrolls the weapon list.
		// The armour branch also flips the flags, sprites and panels, and swaps the two offsets.
		if (GameDirector.instance.UpgradeModelToShowInInventory.upgradeType == UpgradeType.SwordUpgrade) 
		{
			ActiveWeapon = true;
			WeaponOffset.GetComponent<ListViewControllerInventory>().indexToTraverse =  0;
			WeaponOffset.GetComponent<ListViewControllerInventory>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetSwordUpgradesForHeroId(selectedWarriorId), GameDirector.instance.networkManager.metaManager.GetPremiumSwordUpgradeForHeroId(selectedWarriorId), UpgradeType.SwordUpgrade ,selectedWarriorId);
			// Shifts the camera by Min(_count - 2.2, indexToTraverse) * 0.4 in world x. For
			// example, if the list holds 5 items and indexToTraverse is 1, Min(2.8, 1) moves it
			// 0.4. With 3 items and index 2, Min(0.8, 2) moves it 0.32.
			WeaponCamera.transform.position = new Vector3(WeaponCamera.transform.position.x + Mathf.Min(WeaponOffset.GetComponent<ListViewControllerInventory>()._count - 2.2f,WeaponOffset.GetComponent<ListViewControllerInventory>().indexToTraverse) * 0.4f, WeaponCamera.transform.position.y, WeaponCamera.transform.position.z);
		} 
		else 
		{
			ActiveArmor = true;
			ActiveWeapon = false;
			weapon.normalSprite = weapon.disabledSprite;
			armor.normalSprite = armor.pressedSprite;
			InventoryArmor.SetActive(true);
			InventoryWeapon.SetActive(false);
			ArmorOffset.GetComponent<ListViewControllerInventory>().indexToTraverse =  0;
			ArmorOffset.GetComponent<ListViewControllerInventory>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetArmorUpgradesForHeroId(selectedWarriorId), GameDirector.instance.networkManager.metaManager.GetPremiumArmorUpgradeForHeroId(selectedWarriorId), UpgradeType.ArmorUpgrade,selectedWarriorId);
			// The weapon list is parked at finalPosition and the armour list is placed at
			// initialPosition. This mirrors the state a completed armour-tab switch leaves.
			WeaponOffset.transform.localPosition = finalPosition;
			ArmorCamera.transform.localPosition = OffsetCameraPosition;
			// Same shift as the weapon camera, but with 2.1675 and 0.41 in place of 2.2 and 0.4.
			ArmorCamera.transform.position = new Vector3(ArmorCamera.transform.position.x + Mathf.Min(ArmorOffset.GetComponent<ListViewControllerInventory>()._count - 2.1675f, ArmorOffset.GetComponent<ListViewControllerInventory>().indexToTraverse) * .41f, ArmorCamera.transform.position.y, ArmorCamera.transform.position.z);
			ArmorOffset.transform.localPosition = initialPosition;

		}

        // Damage is baseDamage + damageGain * levels unlocked + the value of this hero's equipped
        // sword upgrade, rounded. For example, 10 + 2 * 5 + 7 gives 27. Health follows the same
        // pattern with the equipped armour upgrade.
        WarriorDamage.text = Mathf.RoundToInt(tempHeroModel.baseDamage + tempHeroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked() + GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId(GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[selectedWarriorId])).ToString();
        WarriorHealth.text = Mathf.RoundToInt(tempHeroModel.totalHealth + tempHeroModel.healthGain * GameDirector.instance.userModel.GetLevelsUnlocked() + GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId(GameDirector.instance.userModel.GetEquippedArmorUpgradeID()[selectedWarriorId])).ToString();
        
		// This sets iTween's global default ease, so it affects every later tween that gives no
		// easeType. onClose changes it again.
		iTween.Defaults.easeType = iTween.EaseType.easeOutQuad;
		Camera lwfCamera = GameObject.Find ("LWF Camera").camera;
		// Narrows the viewport of the camera named "LWF Camera" to a band from 0.48 to 0.77 of the
		// screen height, keeping its x and width.
		lwfCamera.rect = new Rect (lwfCamera.rect.x,0.48f,lwfCamera.rect.width,0.29f);
		
		StartCoroutine (LoadHeroes ());
    }

	/// <summary>
	/// Returns the next hero to try, or -1 when the tries allowed for the player's progress are
	/// used up. At 10 or fewer levels unlocked, one try is allowed and it is always hero 1. Up to
	/// 30 levels, two tries are allowed; beyond that, three. For example, at 20 levels with hero 1
	/// already tried, the loop below ranks heroes 0 and 2.
	/// </summary>
	private int GetHeroIdToShowInInventory()
	{
		if(HeroesTriedForInitialization.Count >= 3)
		{
			return -1;
		}
		else
		{
			if(GameDirector.instance.userModel.GetLevelsUnlocked() <= 10)
			{
				if(HeroesTriedForInitialization.Count >= 1)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
			else if(GameDirector.instance.userModel.GetLevelsUnlocked() <= 30 )
			{
				if(HeroesTriedForInitialization.Count >= 2)
				{
					return -1;
				}
			}

			// Only a hero whose rank is below 999 can be chosen. Because the comparison is strict,
			// a tie keeps the lower id; ranks 5, 3, 3 for heroes 0, 1, 2 pick hero 1.
			int tempRank = 999;
			int minRank = 999;
			int heroId = -1;
			for(int i =0; i< 3; i++)
			{
				if(!HeroesTriedForInitialization.Contains(i))
				{
					tempRank = GameDirector.instance.networkManager.metaManager.CalculateHeroSelectionRankForHero(i,GameDirector.instance.userModel.GetLevelsUnlocked());
					Debug.Log ("Temp rank is = " + tempRank + " ::::: Min Rank is = " + minRank + " ::::: for heroID = " + i);
					if(tempRank < minRank)
					{
						minRank = tempRank;
						heroId = i;
					}
				}
			}
			return heroId;
		}
	}

	/// <summary>
	/// Fills the meta scene's three wave enemy-id arrays from the player's current level, capped at
	/// TotalLevels, and then searches the heroes for an unbought upgrade. Wave 1 always reads entry
	/// 0. Waves 2 and 3 stay all zero when the level has fewer waves.
	/// </summary>
	private UpgradeModel GetUpgradeModelToShowInInventory()
	{
		List<LevelWaveModel> tempLevelWaveModel = new List<LevelWaveModel> ();

		tempLevelWaveModel = GameDirector.instance.networkManager.metaManager.GetLevelWaveWithLevelNumber (Mathf.Min (GameDirector.instance.configurations.TotalLevels, GameDirector.instance.userModel.GetLevelsUnlocked ()));
		GameDirector.instance.metaSceneScript.wave1EnemyIds = new float[3];
		GameDirector.instance.metaSceneScript.wave1EnemyIds[0]=tempLevelWaveModel[0].Enemy1;
		GameDirector.instance.metaSceneScript.wave1EnemyIds[1]=tempLevelWaveModel[0].Enemy2;
		GameDirector.instance.metaSceneScript.wave1EnemyIds[2]=tempLevelWaveModel[0].Enemy3;
		
		GameDirector.instance.metaSceneScript.wave2EnemyIds = new float[3];
		if(tempLevelWaveModel.Count > 1)
		{
			GameDirector.instance.metaSceneScript.wave2EnemyIds[0]=tempLevelWaveModel[1].Enemy1;
			GameDirector.instance.metaSceneScript.wave2EnemyIds[1]=tempLevelWaveModel[1].Enemy2;
			GameDirector.instance.metaSceneScript.wave2EnemyIds[2]=tempLevelWaveModel[1].Enemy3;
		}
		
		GameDirector.instance.metaSceneScript.wave3EnemyIds = new float[3];
		if(tempLevelWaveModel.Count > 2)
		{
			GameDirector.instance.metaSceneScript.wave3EnemyIds[0]=tempLevelWaveModel[2].Enemy1;
			GameDirector.instance.metaSceneScript.wave3EnemyIds[1]=tempLevelWaveModel[2].Enemy2;
			GameDirector.instance.metaSceneScript.wave3EnemyIds[2]=tempLevelWaveModel[2].Enemy3;
		}

		HeroesTriedForInitialization = new List<int>();
		UpgradeModel tempUpgradeModel = null;
		// Each pass asks for the next hero, tries its upgrade chain, and either returns the result
		// or marks that hero as tried. For example, at 5 levels with hero 1 fully upgraded, the
		// first pass adds 1 and the second call returns -1, which ends the loop.
		for(int k=0; k < 3; k++)
		{
			if(GetHeroIdToShowInInventory() ==-1)
			{
				break;
			}
			tempUpgradeModel = GetUpgradeModelToShowInInventoryForHeroId(GetHeroIdToShowInInventory ());
			if(tempUpgradeModel!=null)
			{
				Debug.Log ("Returning Upgrade Model having id = " + tempUpgradeModel.upgradeId);
				// The list is emptied on success, so a later search starts with no heroes marked
				// as tried.
				HeroesTriedForInitialization.Clear();
				return tempUpgradeModel;
			}
			else
			{
				HeroesTriedForInitialization.Add (GetHeroIdToShowInInventory());
			}
		}

		// Fallback when no hero has anything left to buy: the sword upgrade equipped on the first
		// hero tried.
		return GameDirector.instance.networkManager.metaManager.GetUpgradeModelForUpgradeId(GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[HeroesTriedForInitialization[0]]);
	}

	/// <summary>
	/// The search chain starts from whichever type the latest upgrade is. Sword-first order is
	/// latest sword, latest armour, premium sword, premium armour. Armour-first order mirrors it.
	/// The first unbought item is returned, and null means all four are bought, or that the premium
	/// one reached is not unlocked yet (a locked premium tier counts as not bought).
	/// </summary>
	private UpgradeModel GetUpgradeModelToShowInInventoryForHeroId(int heroId)
	{
		UpgradeModel tempUpgradeModel = GameDirector.instance.networkManager.metaManager.GetLatestUpgradeForHeroId(heroId);
		if(tempUpgradeModel.upgradeType == UpgradeType.SwordUpgrade)
		{
			Debug.Log ("FindingNormalUnboughtSwordforHero #" + heroId);
			if(IsSwordUpgradePurchased(tempUpgradeModel))
			{
				Debug.Log ("Sword AlreadyPurchased. FindingNormalUnboughtArmorforHero #" + heroId);
				tempUpgradeModel = GameDirector.instance.networkManager.metaManager.GetLatestUpgradeForHeroId(heroId,UpgradeType.ArmorUpgrade);
				if(IsArmorUpgradePurchased(tempUpgradeModel))
				{
					Debug.Log ("Armor AlreadyPurchased. FindingPremiumUnboughtSwordforHero #" + heroId);
					tempUpgradeModel = GameDirector.instance.networkManager.metaManager.GetPremiumSwordUpgradeForHeroId(heroId);
					if(IsSwordUpgradePurchased(tempUpgradeModel))
					{
						Debug.Log ("PremiumSword AlreadyPurchased. FindingPremiumUnboughtArmorforHero #" + heroId);
						tempUpgradeModel = GameDirector.instance.networkManager.metaManager.GetPremiumArmorUpgradeForHeroId(heroId);
						if(IsArmorUpgradePurchased(tempUpgradeModel))
						{
							Debug.Log ("PremiumArmor AlreadyPurchased. FullyUpgradedforHero #" + heroId);
							return null;
						}
						else
						{
							Debug.Log ("PremiumArmor SelectedforHero #" + heroId);
							return tempUpgradeModel;
						}
					}
					else
					{
						Debug.Log ("PremiumSword SelectedforHero #" + heroId);
						return tempUpgradeModel;
					}
				}
				else
				{
					Debug.Log ("LatestArmor SelectedforHero #" + heroId);
					return tempUpgradeModel;
				}
			}
			else
			{
				Debug.Log ("LatestSword SelectedforHero #" + heroId);
				return tempUpgradeModel;
			}
		}
		else
		{
			Debug.Log ("FindingNormalUnboughtArmorforHero #" + heroId);
			if(IsArmorUpgradePurchased(tempUpgradeModel))
			{
				Debug.Log ("Armor AlreadyPurchased. FindingNormalUnboughtSwordforHero #" + heroId);
				tempUpgradeModel = GameDirector.instance.networkManager.metaManager.GetLatestUpgradeForHeroId(heroId,UpgradeType.SwordUpgrade);
				if(IsSwordUpgradePurchased(tempUpgradeModel))
				{
					Debug.Log ("Sword AlreadyPurchased. FindingPremiumUnboughtArmorforHero #" + heroId);
					tempUpgradeModel = GameDirector.instance.networkManager.metaManager.GetPremiumArmorUpgradeForHeroId(heroId);
					if(IsArmorUpgradePurchased(tempUpgradeModel))
					{
						Debug.Log ("PremiumArmor AlreadyPurchased. FindingPremiumUnboughtSwordforHero #" + heroId);
						tempUpgradeModel = GameDirector.instance.networkManager.metaManager.GetPremiumSwordUpgradeForHeroId(heroId);
						if(IsSwordUpgradePurchased(tempUpgradeModel))
						{
							Debug.Log ("PremiumSword AlreadyPurchased. FullyUpgradedforHero #" + heroId);
							return null;
						}
						else
						{
							Debug.Log ("PremiumSword SelectedforHero #" + heroId);
							return tempUpgradeModel;
						}
					}
					else
					{
						Debug.Log ("PremiumArmor SelectedforHero #" + heroId);
						return tempUpgradeModel;
					}
				}
				else
				{
					Debug.Log ("LatestSword SelectedforHero #" + heroId);
					return tempUpgradeModel;
				}
			}
			else
			{
				Debug.Log ("LatestArmor SelectedforHero #" + heroId);
				return tempUpgradeModel;
			}

		}
	}

	private bool IsSwordUpgradePurchased(UpgradeModel model)
	{
		// A premium tier not unlocked yet (null) counts as not bought.
		if(model == null)
			return false;
		// The purchased-id table has one row per hero id and one column per slot. Only the row for
		// model.heroId is scanned, across all its columns.
		int[,] purchasedSwordUpgrades = GameDirector.instance.userModel.GetPurchasedSwordUpgradeID();
		for(int i =0; i < purchasedSwordUpgrades.GetLength(1); i++)
		{
			if( purchasedSwordUpgrades[model.heroId,i] == model.upgradeId)
				return true;
		}
		return false;
	}

	private bool IsArmorUpgradePurchased(UpgradeModel model)
	{
		if(model == null)
			return false;
		int[,] purchasedArmorUpgrades = GameDirector.instance.userModel.GetPurchasedArmorUpgradeID();
		for(int i =0; i < purchasedArmorUpgrades.GetLength(1); i++)
		{
			Debug.Log("upgrades[model.heroId,i] = " + purchasedArmorUpgrades[model.heroId,i] + " model.upgradeId " + model.upgradeId);
			if( purchasedArmorUpgrades[model.heroId,i] == model.upgradeId)
				return true;
		}
		return false;
	}

	public void OnEnable()
	{
		// Unity also calls this before Start on first activation. Here it refreshes the totals
		// each time the screen is re-enabled.
		TotalCoins.text = GameDirector.instance.userModel.GetCoins().ToString();
		TotalCrystals.text = GameDirector.instance.userModel.GetCrystals().ToString();
	}

    /// <summary>
    /// Plays the intro animation, then loads three heroes 0.1 s apart in the order previous,
    /// current, next. For example, with selectedWarriorId 1 it loads ids 0, 1, 2; with 0 it loads
    /// 2, 0, 1.
    /// </summary>
    IEnumerator LoadHeroes() 
	{
		yield return new WaitForSeconds(0.02f);
		AnimationObj.GetComponent<Animation>().Play();
		yield return new WaitForSeconds(0.8f);
		LoadHero((selectedWarriorId + 2)%3);
		yield return new WaitForSeconds(0.1f);
		LoadHero((selectedWarriorId + 3)%3);
		yield return new WaitForSeconds(0.1f);
		LoadHero((selectedWarriorId + 4)%3);
		yield return null;
	}
	
	public void UserModelUpdated()
	{
		TotalCoins.text = GameDirector.instance.userModel.GetCoins().ToString();
		TotalCrystals.text = GameDirector.instance.userModel.GetCrystals().ToString();
	}
	
	void Update () 
	{
	}
	
	public void onWeaponClick()
	{
		// If an armour item is still being previewed, the purchase popup is shown in place of the
		// switch.
		if(!GetPreviewedArmor())
		{
			if(!disableClick && !ActiveWeapon)
			{
				// Both drag cameras must be nearly still, with absolute x momentum below 0.01, so
				// a switch never starts while a list is still scrolling.
				if( Mathf.Abs(dragCameraArmor.currentMomentum.x) < 0.01f)
				{
					if( Mathf.Abs(dragCameraWeapon.currentMomentum.x) < 0.01f)
					{
						SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
						Debug.Log ("1");
						disableClick = true;
						ActiveWeapon = true ;
						ActiveArmor =false ;

						weapon.normalSprite = weapon.pressedSprite;
						armor.normalSprite = armor.disabledSprite;
						InventoryWeapon.SetActive(true);
						RemoveItems(WeaponOffset);
						// The distance comes from the armour list's child count, because it is the
						// armour list that slides out.
						int childs = ArmorOffset.gameObject.transform.childCount;
						float distanceToMove = (childs +1)/2 * cellSize;

						WeaponOffset.GetComponent<ListViewControllerInventory>().indexToTraverse =  0;
						WeaponOffset.GetComponent<ListViewControllerInventory>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetSwordUpgradesForHeroId(selectedWarriorId), GameDirector.instance.networkManager.metaManager.GetPremiumSwordUpgradeForHeroId(selectedWarriorId), UpgradeType.SwordUpgrade,selectedWarriorId);

						// A relative slide to the left from the armour list's current local
						// position. OnAnimEndWeaponClick runs when it ends.
						iTween.MoveTo(ArmorOffset , iTween.Hash( "position",ArmorOffset.transform.localPosition - new Vector3(distanceToMove,0,0), "time" ,time ,
							"looptype" , iTween.LoopType.none,
							"islocal" , true,
							"oncompletetarget" , gameObject,
							"oncomplete" , "OnAnimEndWeaponClick"));
					}
				}
			}
		}
	}

	public void onArmorClick()
	{
		if(!GetPreviewedWeapon())
		{
			if(!disableClick && !ActiveArmor)
			{
				if( Mathf.Abs(dragCameraArmor.currentMomentum.x) < 0.01f)
				{
					if( Mathf.Abs(dragCameraWeapon.currentMomentum.x) < 0.01f)
					{
						SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
						disableClick = true;
						ActiveArmor = true ;
						ActiveWeapon =false ;
						weapon.normalSprite = weapon.disabledSprite;
						armor.normalSprite = armor.pressedSprite;
						InventoryArmor.SetActive(true);
						RemoveItems(ArmorOffset);
						ArmorOffset.GetComponent<ListViewControllerInventory>().indexToTraverse =  0;
						ArmorOffset.GetComponent<ListViewControllerInventory>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetArmorUpgradesForHeroId(selectedWarriorId), GameDirector.instance.networkManager.metaManager.GetPremiumArmorUpgradeForHeroId(selectedWarriorId), UpgradeType.ArmorUpgrade,selectedWarriorId);

						// Unlike the weapon switch, the weapon list slides straight to
						// finalPosition, with no distance based on child count.
						iTween.MoveTo(WeaponOffset , iTween.Hash( "position", finalPosition , "time" ,time ,
							"looptype" , iTween.LoopType.none,
							"islocal" , true,
							"oncompletetarget" , gameObject,
							"oncomplete" , "OnAnimEndArmorClick"));
					}
				}
			}
		}
	}
	
	void OnAnimEndWeaponClick()
	{
		Debug.Log ("2");
		// Resets the camera before adding the scroll shift, so the new list is framed from the
		// same base every time.
		WeaponCamera.transform.localPosition = OffsetCameraPosition;
		WeaponCamera.transform.position = new Vector3(WeaponCamera.transform.position.x + Mathf.Min(WeaponOffset.GetComponent<ListViewControllerInventory>()._count - 2.2f,WeaponOffset.GetComponent<ListViewControllerInventory>().indexToTraverse) * .4f , WeaponCamera.transform.position.y, WeaponCamera.transform.position.z);
		
		iTween.MoveTo(WeaponOffset , iTween.Hash( "position", initialPosition , "time" ,time ,
							"looptype" , iTween.LoopType.none,
							"islocal" , true,
							"oncompletetarget" , gameObject));
		InventoryArmor.SetActive(false);
		// The slide above has no completion callback, so clicks are re-enabled by a timer of the
		// same length.
		Invoke("EnableClick" , time);

	}
	
	void OnAnimEndArmorClick()
	{
		ArmorCamera.transform.localPosition = OffsetCameraPosition;
		ArmorCamera.transform.position = new Vector3(ArmorCamera.transform.position.x + Mathf.Min(ArmorOffset.GetComponent<ListViewControllerInventory>()._count - 2.1675f, ArmorOffset.GetComponent<ListViewControllerInventory>().indexToTraverse) * .41f, ArmorCamera.transform.position.y, ArmorCamera.transform.position.z);
		
		iTween.MoveTo(ArmorOffset , iTween.Hash( "position", initialPosition , "time" ,time ,
		                                        "looptype" , iTween.LoopType.none,
		                                        "islocal" , true,
		                                        "oncompletetarget" , gameObject));
		InventoryWeapon.SetActive(false);
		Invoke("EnableClick" , time);

	}
	
	/// <summary>
	/// The only place disableClick is cleared. It is scheduled by the two tab animation-end
	/// handlers.
	/// </summary>
	void EnableClick()
	{
		Debug.Log ("3");
		disableClick = false;
	}
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, so the children stay in place and GetChild(i)
	/// stays valid for the whole loop. A childCount read in the same frame still includes the
	/// destroyed children.
	/// </summary>
	void RemoveItems(GameObject Item)
	{
		int childs = Item.gameObject.transform.childCount;
		for(int i=0;i<childs;i++)
		{
			Destroy(Item.gameObject.transform.GetChild(i).gameObject);
		}
		
	}
	
	public void nextHeroItems( string direction, int count)
	{
		// The tab handlers keep exactly one of the two flags set, so only one list moves.
		if(ActiveArmor)
		{
			nextHeroItemAnimationControl(direction,ArmorOffset, count);
		}
		if(ActiveWeapon)
		{
			nextHeroItemAnimationControl(direction,WeaponOffset , count);
		}
	}
	
	public void nextHeroItemAnimationControl(string direction, GameObject Item, int count)
	{
		if( direction == "left")
		{
			// Wraps forward; for example, with count 3, hero 2 becomes 0.
			selectedWarriorId =  (selectedWarriorId + 1) % count ;
			Debug.Log ("selectedWarriorId with left" + selectedWarriorId);
			int childs = Item.gameObject.transform.childCount;
			// Measured before RemoveItems runs, from the outgoing hero's items.
			float distanceToMove = (childs +1)/2 * cellSize;
			iTween.MoveTo(Item , iTween.Hash( "position",Item.transform.localPosition - new Vector3(distanceToMove,0,0), "time" ,time ,
				"looptype" , iTween.LoopType.none,
				"islocal" , true,
				"oncompletetarget" , gameObject,
				"oncomplete" , "OnAnimEndHeroLeft",
				"oncompleteparams" , Item));
			// The list is emptied and refilled while the tween is still running. The completion
			// handler then sees the new hero's item count.
			RemoveItems(Item);
			if(ActiveWeapon)
			{
				Item.GetComponent<ListViewControllerInventory>().indexToTraverse =  0;
				Item.GetComponent<ListViewControllerInventory>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetSwordUpgradesForHeroId(selectedWarriorId), GameDirector.instance.networkManager.metaManager.GetPremiumSwordUpgradeForHeroId(selectedWarriorId), UpgradeType.SwordUpgrade,selectedWarriorId);
			}
			else if (ActiveArmor)
			{
				Item.GetComponent<ListViewControllerInventory>().indexToTraverse =  0;
				Item.GetComponent<ListViewControllerInventory>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetArmorUpgradesForHeroId(selectedWarriorId), GameDirector.instance.networkManager.metaManager.GetPremiumArmorUpgradeForHeroId(selectedWarriorId), UpgradeType.ArmorUpgrade,selectedWarriorId);
			}
		}
		else if( direction == "right")
		{
			// C# % keeps the sign, so 0 - 1 gives -1, which is then wrapped to count - 1. For
			// example, with count 3, hero 0 becomes 2.
			selectedWarriorId =  (selectedWarriorId - 1) % count ;
			if(selectedWarriorId == -1)
			{
				selectedWarriorId = count -1;
			}
			Debug.Log ("selectedWarriorId with right" + selectedWarriorId);
			// Any direction other than "left" or "right" changes nothing.
			iTween.MoveTo(Item , iTween.Hash( "position", finalPosition , "time" ,time ,
				"looptype" , iTween.LoopType.none,
				"islocal" , true,
				"oncompletetarget" , gameObject,
				"oncomplete" , "OnAnimEndHeroRight",
				"oncompleteparams" , Item));
			RemoveItems(Item);
			if(ActiveWeapon)
			{
				Item.GetComponent<ListViewControllerInventory>().indexToTraverse =  0;
				Item.GetComponent<ListViewControllerInventory>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetSwordUpgradesForHeroId(selectedWarriorId), GameDirector.instance.networkManager.metaManager.GetPremiumSwordUpgradeForHeroId(selectedWarriorId), UpgradeType.SwordUpgrade,selectedWarriorId);
			}
			else if (ActiveArmor)
			{
				Item.GetComponent<ListViewControllerInventory>().indexToTraverse =  0;
				Item.GetComponent<ListViewControllerInventory>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetArmorUpgradesForHeroId(selectedWarriorId), GameDirector.instance.networkManager.metaManager.GetPremiumArmorUpgradeForHeroId(selectedWarriorId), UpgradeType.ArmorUpgrade,selectedWarriorId);
			}
		}
	}
	
	public void OnAnimEndHeroLeft(object Item)
	{
		GameObject itemOffset = (GameObject)Item;
		
		// Item is typed as object, so == here compares references to the two offset objects.
		if(Item == ArmorOffset)
		{
			ArmorCamera.transform.localPosition = OffsetCameraPosition;
			ArmorCamera.transform.position = new Vector3(ArmorCamera.transform.position.x + Mathf.Min(ArmorOffset.GetComponent<ListViewControllerInventory>()._count - 2.1675f, ArmorOffset.GetComponent<ListViewControllerInventory>().indexToTraverse) * .41f, ArmorCamera.transform.position.y, ArmorCamera.transform.position.z);
			
		}
		else if(Item == WeaponOffset)
		{
			WeaponCamera.transform.localPosition = OffsetCameraPosition;
			WeaponCamera.transform.position = new Vector3(WeaponCamera.transform.position.x + Mathf.Min(WeaponOffset.GetComponent<ListViewControllerInventory>()._count - 2.2f,WeaponOffset.GetComponent<ListViewControllerInventory>().indexToTraverse) * .4f , WeaponCamera.transform.position.y, WeaponCamera.transform.position.z);
			
		}
		
		// After leaving to the left, the list jumps to finalPosition and slides back into
		// initialPosition from that side.
		itemOffset.transform.localPosition = finalPosition;
		iTween.MoveTo(itemOffset , iTween.Hash( "position", initialPosition , "time" ,time ,
			"looptype" , iTween.LoopType.none,
			"islocal" , true
			));
	}
	
	public void OnAnimEndHeroRight(object Item)
	{
		GameObject itemOffset = (GameObject)Item;
		if(Item == ArmorOffset)
		{
			ArmorCamera.transform.localPosition = OffsetCameraPosition;
			ArmorCamera.transform.position = new Vector3(ArmorCamera.transform.position.x + Mathf.Min(ArmorOffset.GetComponent<ListViewControllerInventory>()._count - 2.1675f, ArmorOffset.GetComponent<ListViewControllerInventory>().indexToTraverse) * .41f, ArmorCamera.transform.position.y, ArmorCamera.transform.position.z);
			
		}
		else if(Item == WeaponOffset)
		{
			WeaponCamera.transform.localPosition = OffsetCameraPosition;
			WeaponCamera.transform.position = new Vector3(WeaponCamera.transform.position.x + Mathf.Min(WeaponOffset.GetComponent<ListViewControllerInventory>()._count - 2.2f,WeaponOffset.GetComponent<ListViewControllerInventory>().indexToTraverse) * .4f , WeaponCamera.transform.position.y, WeaponCamera.transform.position.z);
			
		}
		
		// After leaving toward finalPosition, the list is placed left of initialPosition by the
		// new item count's distance and slides in from there. By then the old items are destroyed,
		// so only the new ones are counted.
		int childs = itemOffset.gameObject.transform.childCount;
		float distanceToMove = (childs +1)/2 * cellSize;
		itemOffset.transform.localPosition = initialPosition - new Vector3(distanceToMove,0,0);
		iTween.MoveTo(itemOffset , iTween.Hash( "position", initialPosition , "time" ,time ,
			"looptype" , iTween.LoopType.none,
			"islocal" , true
			));
	}
	
	public void onClose()
	{
		if(!GetPreviewedItem())
		{
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameClosePopup);
			// Changes the global iTween default. The easeType in the hash below still overrides it
			// for this tween.
			iTween.Defaults.easeType = iTween.EaseType.easeInSine;
			// This local hides the field of the same name, so the closing shrink takes 0.182 s.
			float time = 0.182f;
			iTween.ScaleTo(ParentObject , iTween.Hash( "scale", new Vector3(ParentObject.transform.localScale.x,0,ParentObject.transform.localScale.z) , "time" ,time ,  
				"easeType", iTween.EaseType.easeInBack,
				"looptype" , iTween.LoopType.none,
				"islocal" , true,
			               	"oncompletetarget" , gameObject,
				"oncomplete" , "DestroyScreen"));
		}
	}

	/// <summary>
	/// Walks from this object's parent to the child named "Armor", then down three first-child
	/// levels to the cell container. The first cell still previewing an item triggers a purchase
	/// popup, and the method returns true so the caller stops. "PurchaseItem" is passed for Yes,
	/// and "OpenWeaponTab" for the other two callbacks. Every child there is expected to carry a
	/// CellArmor.
	/// </summary>
	public bool GetPreviewedArmor()
	{
		GameObject scrollingView = gameObject.transform.parent.FindChild("Armor").transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
		int childs = scrollingView.transform.childCount;
		for(int i=0;i<childs;i++)
		{
			CellArmor armorCell = scrollingView.transform.GetChild(i).GetComponent<CellArmor>();
			if(armorCell.previewingArmor)
			{		
				string popupString = "Do you want to purchase equipped armor for " + armorCell.upgradeModel.upgradeCost + " ";

				// Premium upgrades are priced in crystals and the rest in coins, so only the
				// currency word changes.
				if(armorCell.upgradeModel.IsPremium)
					popupString += "Crystals";
				else 
					popupString += "Coins";
				GenericPopupController.instance.ShowTwoButtonPopup (new PopupCallback(armorCell.gameObject,"PurchaseItem" , "OpenWeaponTab" , "OpenWeaponTab"),popupString, "BUY EQUIPPED ARMOR", "Yes", "No", 2, true);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Mirrors GetPreviewedArmor on the "Weapon" branch. Its non-purchase callbacks open the armour
	/// tab.
	/// </summary>
	public bool GetPreviewedWeapon()
	{
		GameObject scrollingView = gameObject.transform.parent.FindChild("Weapon").transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
		int childs = scrollingView.transform.childCount;
		for(int i=0;i<childs;i++)
		{
			CellWeapon weaponCell = scrollingView.transform.GetChild(i).GetComponent<CellWeapon>();
			if(weaponCell.previewingWeapon)
			{		
				string popupString = "Do you want to purchase equipped weapon for " + weaponCell.upgradeModel.upgradeCost + " ";
				
				if(weaponCell.upgradeModel.IsPremium)
					popupString += "Crystals";
				else 
					popupString += "Coins";
				GenericPopupController.instance.ShowTwoButtonPopup (new PopupCallback(weaponCell.gameObject,"PurchaseItem" , "OpenArmorTab" , "OpenArmorTab"),popupString, "BUY EQUIPPED WEAPON", "Yes", "No", 2, true);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks only the list that is active, and passes "CloseInventory" as the non-purchase
	/// callbacks. It returns false when neither flag is set.
	/// </summary>
	public bool GetPreviewedItem()
	{
		if(ActiveArmor)
		{
			GameObject scrollingView = gameObject.transform.parent.FindChild("Armor").transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
			int childs = scrollingView.transform.childCount;
			for(int i=0;i<childs;i++)
			{
				CellArmor armorCell = scrollingView.transform.GetChild(i).GetComponent<CellArmor>();
				if(armorCell.previewingArmor)
				{		
					string popupString = "Do you want to purchase equipped armor for " + armorCell.upgradeModel.upgradeCost + " ";
					
					if(armorCell.upgradeModel.IsPremium)
						popupString += "Crystals";
					else 
						popupString += "Coins";
					GenericPopupController.instance.ShowTwoButtonPopup (new PopupCallback(armorCell.gameObject,"PurchaseItem" , "CloseInventory" , "CloseInventory"),popupString, "BUY EQUIPPED ARMOR", "Yes", "No", 2, true);
					return true;
				}
			}
			return false;
		}
		else if(ActiveWeapon)
		{
			GameObject scrollingView = gameObject.transform.parent.FindChild("Weapon").transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
			int childs = scrollingView.transform.childCount;
			for(int i=0;i<childs;i++)
			{
				CellWeapon weaponCell = scrollingView.transform.GetChild(i).GetComponent<CellWeapon>();
				if(weaponCell.previewingWeapon)
				{		
					string popupString = "Do you want to purchase equipped weapon for " + weaponCell.upgradeModel.upgradeCost + " ";

					if(weaponCell.upgradeModel.IsPremium)
						popupString += "Crystals";
					else 
						popupString += "Coins";
					GenericPopupController.instance.ShowTwoButtonPopup (new PopupCallback(weaponCell.gameObject,"PurchaseItem" ,"CloseInventory" , "CloseInventory"),popupString, "BUY EQUIPPED WEAPON", "Yes", "No", 2, true);
					return true;
				}
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Same scan, but the non-purchase callbacks repeat the hero change. Any direction other than
	/// "left" uses the right-hand callbacks.
	/// </summary>
	public bool GetPreviewedItem(string direction)
	{
		if(ActiveArmor)
		{
			GameObject scrollingView = gameObject.transform.parent.FindChild("Armor").transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
			int childs = scrollingView.transform.childCount;
			for(int i=0;i<childs;i++)
			{
				CellArmor armorCell = scrollingView.transform.GetChild(i).GetComponent<CellArmor>();
				if(armorCell.previewingArmor)
				{		
					string popupString = "Do you want to purchase equipped armor for " + armorCell.upgradeModel.upgradeCost + " ";
					
					if(armorCell.upgradeModel.IsPremium)
						popupString += "Crystals";
					else 
						popupString += "Coins";
					if(direction == "left")
					{
						GenericPopupController.instance.ShowTwoButtonPopup (new PopupCallback(armorCell.gameObject,"PurchaseItem" , "leftClickInventory" , "leftClickInventory"),popupString, "BUY EQUIPPED ARMOR", "Yes", "No", 2, false);
						return true;
					}
					else
					{
						GenericPopupController.instance.ShowTwoButtonPopup (new PopupCallback(armorCell.gameObject,"PurchaseItem" , "rightClickInventory" , "rightClickInventory"),popupString, "BUY EQUIPPED ARMOR", "Yes", "No", 2, false);
						return true;
					}
				}
			}
			return false;
		}
		else if(ActiveWeapon)
		{
			GameObject scrollingView = gameObject.transform.parent.FindChild("Weapon").transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
			int childs = scrollingView.transform.childCount;
			for(int i=0;i<childs;i++)
			{
				CellWeapon weaponCell = scrollingView.transform.GetChild(i).GetComponent<CellWeapon>();
				if(weaponCell.previewingWeapon)
				{		
					string popupString = "Do you want to purchase equipped weapon for " + weaponCell.upgradeModel.upgradeCost + " ";
					
					if(weaponCell.upgradeModel.IsPremium)
						popupString += "Crystals";
					else 
						popupString += "Coins";

					if(direction == "left")
					{
						GenericPopupController.instance.ShowTwoButtonPopup (new PopupCallback(weaponCell.gameObject,"PurchaseItem" ,"leftClickInventory" , "leftClickInventory"),popupString, "BUY EQUIPPED WEAPON", "Yes", "No", 2, false);
						return true;
					}
					else
					{
						GenericPopupController.instance.ShowTwoButtonPopup (new PopupCallback(weaponCell.gameObject,"PurchaseItem" ,"rightClickInventory" , "rightClickInventory"),popupString, "BUY EQUIPPED WEAPON", "Yes", "No", 2, false);
						return true;
					}
				}
			}
			return false;
		}
		return false;
	}


	private void DestroyScreen()
	{
		// Clears the map controller's stopAvatar flag before the whole popup, ParentObject, is
		// destroyed.
		GameObject.Find("Main").GetComponent<MapController>().stopAvatar = false;
		Destroy(ParentObject);
	}
	
	/// <summary>
	/// Refreshes the name and stats for selectedWarriorId with the same formulas as Start.
	/// </summary>
	public void HeroInFront(GameObject selectedWarrior)
	{
        HeroModel tempHeroModel = GameDirector.instance.networkManager.metaManager.GetNewHeroWithHeroId(selectedWarriorId);
        WarriorName.text = tempHeroModel.heroName;

        WarriorDamage.text = Mathf.RoundToInt(tempHeroModel.baseDamage + tempHeroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked() + GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId(GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[selectedWarriorId])).ToString();
        WarriorHealth.text = Mathf.RoundToInt(tempHeroModel.totalHealth + tempHeroModel.healthGain * GameDirector.instance.userModel.GetLevelsUnlocked() + GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId(GameDirector.instance.userModel.GetEquippedArmorUpgradeID()[selectedWarriorId])).ToString();
	}

	public Hero LoadHeroForPreview(int heroId)
	{
		// Slot tag for the current hero. It adds the fixed start-up offset, so this is the slot
		// LoadHero filled with the selected hero.
		int effectiveIdToBeShown = (selectedWarriorId + offset + 3)  % 3;

		Vector3 heroPosition = GameObject.Find ("HeroPosition").transform.position;
		if (heroId != selectedWarriorId) 
		{
			if (heroId > selectedWarriorId) 
			{
				heroPosition.x += 3.5f;
			} 
			else 
			{
				heroPosition.x -= 3.5f;
			}
		}

		GameObject heroInstance = (GameObject)Instantiate (MapScenePrefabs.instance.Hero, heroPosition, Quaternion.Euler (0, 0, 0));
		// Parenting happens first and localPosition is then overwritten, so the placement is
		// relative to the slot object.
		heroInstance.transform.parent = GameObject.FindGameObjectWithTag ("hero" + effectiveIdToBeShown.ToString()).transform;
		heroInstance.transform.localPosition = Vector3.zero;
		// Scale, local position and object name follow selectedWarriorId, while the hero model
		// follows heroId. LoadHero() passes selectedWarriorId % 3, so for ids 0..2 the two match.
		if (selectedWarriorId == 0) 
		{
			heroInstance.transform.localPosition = new Vector3 (46.75684f,-120.4858f,0);
			heroInstance.name = "AgilityHero";
			heroInstance.transform.localScale = new Vector3 (3643.565f, 3643.565f, 1f);
		} 
		else if (selectedWarriorId == 1) 
		{
			heroInstance.transform.localPosition = new Vector3 (62.92944f,89.75659f,0);
			heroInstance.transform.localScale = new Vector3 (3464.768f, 3464.768f, 1f);
			heroInstance.name = "StrengthHero";
		} 
		else if (selectedWarriorId == 2) 
		{
			heroInstance.transform.localPosition = new Vector3 (388,469,0);
			heroInstance.transform.localScale = new Vector3 (3000.927f, 3000.927f, 1f);
			heroInstance.name = "MageHero";
		}
		
		LWFSampleObject lwfHero = heroInstance.transform.FindChild("knight1").gameObject.AddComponent<LWFSampleObject>();
		
		Hero script = heroInstance.GetComponent<Hero>();
		script.heroModel = GameDirector.instance.networkManager.metaManager.GetNewHeroWithHeroId(heroId);
		
		heroInstance.transform.FindChild("knight1").gameObject.name = script.heroModel.codeName;
		lwfHero.assetBundle = script.heroModel.assetBundle;
		lwfHero.LoadLWFObject();
		script.lwf = lwfHero;
		script.SetEventHandlers();
		script.currentHealth = script.heroModel.totalHealth;
		
			
		return script;
		
	}

	public Hero LoadHero()
	{
		// For ids 0..2 this equals selectedWarriorId, so the preview gets no ±3.5 spawn shift, and
		// the model and look agree.
		int effectiveIdToBeShown = selectedWarriorId %3;

		return LoadHeroForPreview(effectiveIdToBeShown);
	}

	public Hero LoadHero(int heroId)
	{
		Debug.Log ("hero Id" + heroId);
		// Maps a slot index to the hero shown in it, so slot 1 always gets the selected hero. For
		// example, with selectedWarriorId 0, slots 0, 1, 2 get heroes 2, 0, 1.
		int effectiveIdToBeShown = (heroId + (selectedWarriorId-1) + 3)  % 3;
		Debug.Log ("EffectiveHeroId " + effectiveIdToBeShown);
		Vector3 heroPosition = GameObject.Find ("HeroPosition").transform.position;
		if (heroId != selectedWarriorId) 
		{
			if (heroId > selectedWarriorId) 
			{
				heroPosition.x += 3.5f;
			} 
			else 
			{
				heroPosition.x -= 3.5f;
			}
		}

		GameObject heroInstance = (GameObject)Instantiate (MapScenePrefabs.instance.Hero, heroPosition, Quaternion.Euler (0, 0, 0));
		// Unlike LoadHeroForPreview, the slot tag here is the raw heroId, and the look and model
		// both come from the mapped id.
		heroInstance.transform.parent = GameObject.FindGameObjectWithTag ("hero" + heroId.ToString()).transform;
		heroInstance.transform.localPosition = Vector3.zero;
		if (effectiveIdToBeShown == 0) 
		{
			heroInstance.name = "AgilityHero";
			heroInstance.transform.localScale = new Vector3 (3643.565f, 3643.565f, 1f);
			heroInstance.transform.localPosition = new Vector3 (46.75684f,-120.4858f,0);
		} 
		else if (effectiveIdToBeShown == 1) 
		{
			heroInstance.transform.localScale = new Vector3 (3464.768f, 3464.768f, 1f);
			heroInstance.name = "StrengthHero";
			heroInstance.transform.localPosition = new Vector3 (62.92944f,89.75659f,0);
		} 
		else if (effectiveIdToBeShown == 2) 
        {
			heroInstance.transform.localScale = new Vector3 (3000.927f, 3000.927f, 1f);
			heroInstance.name = "MageHero";
			heroInstance.transform.localPosition = new Vector3 (388,469,0);

        }
		
		LWFSampleObject lwfHero = heroInstance.transform.FindChild("knight1").gameObject.AddComponent<LWFSampleObject>();
		
		Hero script = heroInstance.GetComponent<Hero>();
		script.heroModel = GameDirector.instance.networkManager.metaManager.GetNewHeroWithHeroId(effectiveIdToBeShown);
		
		heroInstance.transform.FindChild("knight1").gameObject.name = script.heroModel.codeName;
		lwfHero.assetBundle = script.heroModel.assetBundle;
		lwfHero.LoadLWFObject();
		script.lwf = lwfHero;
		script.SetEventHandlers();
		script.currentHealth = script.heroModel.totalHealth;
		
		return script;
	}
	
	/// <summary>
	/// Refreshes the stats, then removes the current hero's preview from its slot. The reload is
	/// put off to a later frame, so the deferred Destroy has finished first.
	/// </summary>
	public void DestroyAndLoadHeroAgain()
	{
        HeroModel tempHeroModel = GameDirector.instance.networkManager.metaManager.GetNewHeroWithHeroId(selectedWarriorId);
        WarriorDamage.text = Mathf.RoundToInt(tempHeroModel.baseDamage + tempHeroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked() + GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId(GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[selectedWarriorId])).ToString();
        WarriorHealth.text = Mathf.RoundToInt(tempHeroModel.totalHealth + tempHeroModel.healthGain * GameDirector.instance.userModel.GetLevelsUnlocked() + GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId(GameDirector.instance.userModel.GetEquippedArmorUpgradeID()[selectedWarriorId])).ToString();

		GameObject selectedWarrior = GameObject.FindGameObjectWithTag("hero"+((selectedWarriorId + offset + 3)  % 3).ToString());
		Destroy (selectedWarrior.transform.GetChild(0).gameObject);
		Invoke("LoadHero", 0.00001f);
	}
	
	/// <summary>
	/// Rebuilds the armour list for the current hero without moving its offset or camera.
	/// </summary>
	public void ReloadArmorList()
	{
		RemoveItems(ArmorOffset);
		ArmorOffset.GetComponent<ListViewControllerInventory>().indexToTraverse =  0;
		ArmorOffset.GetComponent<ListViewControllerInventory>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetArmorUpgradesForHeroId(selectedWarriorId), GameDirector.instance.networkManager.metaManager.GetPremiumArmorUpgradeForHeroId(selectedWarriorId), UpgradeType.ArmorUpgrade ,selectedWarriorId);
		
	}
	
	public void ReloadSwordList()
	{
		RemoveItems(WeaponOffset);
		WeaponOffset.GetComponent<ListViewControllerInventory>().indexToTraverse =  0;
		WeaponOffset.GetComponent<ListViewControllerInventory>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetSwordUpgradesForHeroId(selectedWarriorId), GameDirector.instance.networkManager.metaManager.GetPremiumSwordUpgradeForHeroId(selectedWarriorId), UpgradeType.SwordUpgrade ,selectedWarriorId);
	}
	
	public void AddCoins()
	{
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgamePopupWindow);
		
		GameObject shopInstance = (GameObject)Instantiate(MapScenePrefabs.instance.ShopPopup);
		// The shop's coin tab is opened 0.1 s later by looking it up by name, so an object named
		// "ShopController" must exist by then.
		Invoke("HelperOnShopButtonCoinsClick" ,0.1f);
	}
	
	public void HelperOnShopButtonCoinsClick()
	{
		GameObject.Find("ShopController").GetComponent<ShopController>().coinsActive();
	}
	
	/// <summary>
	/// Opens the same shop popup but does not switch it to a tab.
	/// </summary>
	public void AddCrystals()
	{
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgamePopupWindow);
		
		GameObject shopInstance = (GameObject)Instantiate(MapScenePrefabs.instance.ShopPopup);
	}
	

}
