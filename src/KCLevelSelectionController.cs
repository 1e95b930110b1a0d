/*
 * Runs the level-briefing screen. Start fills the wave list and auto-scrolls it one cell at a time
 * until the last wave is in view, or until a touch stops it. The player picks a warrior, whose
 * name and stats are shown, and then starts the fight. Starting is gated by remaining lives and by
 * how many levels are unlocked. close collapses the panel, plays a sound, destroys the screen
 * after a short delay and restores the map view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KCLevelSelectionController: MonoBehaviour {
	
	public GameObject _listViewController; 
	public UILabel WarriorName;
	public UILabel WarriorHealth;
	public UILabel WarriorDamage;

	public GameObject Offset;
	public GameObject levelOpen;
	
	public GameObject AnimationObj;
	public List<LevelWaveModel> waveModelsList;

	public GameObject MainObject;
	private bool stopdrag = false;

	

	private int selectedWarriorId;
	public GameObject SmokeEffects;
	private int ArraySize;
	/// <summary>
	/// Horizontal distance between neighbouring wave cells. It is used both for the scroll step and
	/// for the stop point.
	/// </summary>
	private int cellWidth = 517;
	private float animationStopPoint;

	public WarriorAnimationController AnimationController;
	private bool fightStarted = false;

	// Use this for initialization
	void Start () {
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgamePopupWindow);

		ArraySize = waveModelsList.Count;
		_listViewController.GetComponent<KCListViewController> ().PopulateListView (waveModelsList);

		// Moves the list forward by one cell for each wave after the first. For example, with 4
		// waves and Offset at x 0, the stop point is 0 + 3 × 517 = 1551.
		animationStopPoint = Offset.transform.localPosition.x + ((ArraySize - 1) * cellWidth);
		StartCoroutine ("CameraMovement");
	}
	
	IEnumerator CameraMovement() {
		yield return new WaitForSeconds(.02f);
		AnimationObj.GetComponent<Animation> ().Play ();
		yield return new WaitForSeconds(1f);
		iTween.Defaults.easeType = iTween.EaseType.easeInSine;

		// Each step tweens Offset right by one cell over 1 s and then waits 3 s, so every move
		// finishes before the loop checks the position again.
		while (Offset.transform.localPosition.x < animationStopPoint && !stopdrag) {
			iTween.MoveTo (Offset , iTween.Hash("position" , Offset.transform.localPosition + new Vector3(cellWidth,0,0) ,"time", 1f,"looptype", iTween.LoopType.none,"islocal",true));
			yield return new WaitForSeconds (3f);
		}
	}

	public void stopDragAnimation() {
		// This stops every running iTween, not just the scroll. The flag makes the loop exit at
		// its next check.
		iTween.Stop ();
		stopdrag = true;
	
	}
	
	public void close() {
		AnimationController.StopCoroutine ("LoadHeroes");
		Destroy (SmokeEffects);
		iTween.Defaults.easeType = iTween.EaseType.easeInSine;
		float time = .182f;

		iTween.ScaleTo (levelOpen, iTween.Hash ("scale", new Vector3(levelOpen.transform.localScale.x, 0, levelOpen.transform.localScale.z), "time", time, "easeType", iTween.EaseType.easeInBack,"looptype", iTween.LoopType.none,"islocal",true));
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameClosePopup);
		// The 0.4 s delay lets the 0.182 s collapse tween finish before MainObject is destroyed.
		Invoke ("DestroyScreen", 0.4f);
		GameObject gameObj = GameObject.Find ("Main");
		MapController mapController = (MapController)gameObj.GetComponent(typeof(MapController));
		mapController.ShowAvatar();
		mapController.ChangeButtonToOriginal ();
	}
	

	public void DestroyScreen () {
                Destroy(MainObject); 
    }
	
	public void updateHeroStats(GameObject selectedWarrior) {
		// The hero id is the last character of the warrior's tag, read as a digit. For example, a
		// tag ending in "1" gives id 1. The id also indexes the equipped-upgrade arrays below.
		selectedWarriorId = int.Parse(selectedWarrior.tag [selectedWarrior.tag.Length - 1] + "");
		Debug.Log ("selectedWarriorId"+selectedWarriorId);
		
		HeroModel heroModel =  GameDirector.instance.networkManager.metaManager.GetNewHeroWithHeroId(selectedWarriorId);
		
		WarriorName.text = heroModel.heroName;
		int UpgradedDamage;
		int UpgradedHealth; 

		// Stat = base + gain × levels unlocked + the value of the equipped upgrade, rounded. For
		// example, base 10, gain 1.5, 4 levels and upgrade 3 give 10 + 6 + 3 = 19.
		UpgradedDamage = Mathf.RoundToInt (heroModel.baseDamage + (heroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked ()) + GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId (GameDirector.instance.userModel.GetEquippedSwordUpgradeID () [selectedWarriorId]));  

		UpgradedHealth = Mathf.RoundToInt (heroModel.totalHealth + (heroModel.healthGain * GameDirector.instance.userModel.GetLevelsUnlocked ()) + GameDirector.instance.networkManager.metaManager.GetUpgradeValueForUpgradeId (GameDirector.instance.userModel.GetEquippedArmorUpgradeID () [selectedWarriorId]));
		 
		WarriorDamage.text = (UpgradedDamage + ""); 
		WarriorHealth.text = (UpgradedHealth  + "");
		
		
		
		
	}

        

   

	public void startFight() {
		// The hero is clamped to the range 0–2 here and set again before the level loads.
		GameDirector.instance.currentHero = Mathf.Clamp(selectedWarriorId, 0, 2);
		// With zero lives, the lives popup is shown and fightStarted is left unchanged, so the
		// player can try again later.
		if(GameDirector.instance.userModel.GetLivesRemaining() == 0)
        {
            GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject, "ShowLivesPopup", "ClosePopup", "ClosePopup"), "You don't have enough lives. Do you want to buy or request lives?", "NOT ENOUGH LIVES", "Yes", "No",2); 
        }
		else
		if (!fightStarted)
		{
			// Fewer than 11 levels unlocked locks heroes 0 and 2, and 11 to 30 locks hero 2. From
			// 31 levels on, every hero can fight.
			if (GameDirector.instance.userModel.GetLevelsUnlocked() < 11)
			{
				if (selectedWarriorId == 0 || selectedWarriorId == 2)
				{
					if (selectedWarriorId == 0) {
						GenericPopupController.instance.ShowSingleButtonPopup (new PopupCallback (this.gameObject, "heroLockedOk", "heroLockedOk", "heroLockedOk"), "This hero has not joined your party yet.", "HERO LOCKED", "Ok",false,2);
					} else {
					   GenericPopupController.instance.ShowSingleButtonPopup (new PopupCallback (this.gameObject, "heroLockedOk", "heroLockedOk", "heroLockedOk"), "This hero has not joined your party yet.", "HERO LOCKED", "Ok",false,2);
					}
					
				
				}
				else
				{
					// fightStarted blocks repeated taps from starting the level a second time.
					// Invoke with zero delay runs startFightDelayed on a later frame, not inside
					// this call.
					Invoke("startFightDelayed", 0f);
					fightStarted = true;
				}
			}
			else if (GameDirector.instance.userModel.GetLevelsUnlocked() < 31 )
			{
				if (selectedWarriorId == 2)
				{
                    GenericPopupController.instance.ShowSingleButtonPopup(new PopupCallback(this.gameObject, "heroLockedOk", "heroLockedOk", "heroLockedOk"), "This hero has not joined your party yet.", "HERO LOCKED", "Ok", false, 2);
				}
				else
				{
					Invoke("startFightDelayed", 0f);
					fightStarted = true;
				}
			}
			else
			{
				Invoke("startFightDelayed", 0f);
				fightStarted = true;
			}
		}
	}


	public void ShowLivesPopup()
	{
		GameObject addLives = (GameObject)Instantiate(MapScenePrefabs.instance.AddLivesScreen, Vector3.zero, Quaternion.identity);
		UIPanel addLivesPanel = addLives.GetComponent<UIPanel>();
		// Raises the new screen's panel depth so that it draws above the panels already open.
		addLivesPanel.depth += 4;

		GenericPopupController.instance.PopupComplete();
	} 


	public void ClosePopup()
	{
		GenericPopupController.instance.PopupComplete();
	}

	public void startFightDelayed() {
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameButtonClick);
        GameDirector.instance.currentHero = Mathf.Clamp(selectedWarriorId, 0, 2);
        GameDirector.instance.LoadLevel("Game");
	}


	public void heroLockedOk()
	{
		GenericPopupController.instance.PopupComplete(); 
	}
} 
