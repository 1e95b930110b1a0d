/*
 * Runs the lives popup: a countdown to the next free life, plus buttons to buy one life, refill to
 * the cap with crystals, or ask friends. Start hides every Popup-tagged object and starts a
 * once-per-second coroutine that credits lives earned by elapsed time and writes the countdown
 * into the Time label. The buy and refill handlers read that label to tell whether lives are full.
 * They then charge crystals through the user model and open a result popup whose callbacks name
 * private methods here. Closing shrinks the panel, shows the hidden popups again and destroys the
 * panel's parent.
 */
using UnityEngine;
using System;
using System.Collections;

public class LivesController : MonoBehaviour {
	
	public GameObject Lives;

	public UILabel Time;
	public UILabel BuyFor;
	public UILabel RefillFor;
	
	private int lifeRegenTime;
	private int lifeRegenCap;
	
	/// <summary>
	/// Filled in Start and shown again in DestroyScreen, so both work on the same set of objects.
	/// </summary>
	private GameObject[] backgroundPopups;
	
	// Use this for initialization
	void Start ()
	{
		backgroundPopups = GameObject.FindGameObjectsWithTag("Popup");
		
		for(int i = 0; i < backgroundPopups.Length; i++)
		{
			backgroundPopups[i].SetActive(false);
		}
		
		
		lifeRegenTime  = GameDirector.instance.gameConstants.LIFE_REGEN_TIME;
		lifeRegenCap   = GameDirector.instance.gameConstants.LIFE_REGEN_CAP;
		BuyFor.text = GameDirector.instance.gameConstants.LIFE_COST.ToString();
		UpdateRefillCost();
			
		// Started by name, so it keeps running for as long as this object lives.
		StartCoroutine("UpdateTimeCoroutine");
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void OnCLose()
	{
		iTween.Defaults.easeType = iTween.EaseType.easeInSine;
		float scaleDuration = 0.182f;
		
		
		// Shrinks only the y scale to 0 over 0.182 s. The easeType in the hash governs this tween,
		// and DestroyScreen runs once it ends.
		iTween.ScaleTo(Lives, iTween.Hash("scale", new Vector3(Lives.transform.localScale.x, 0, Lives.transform.localScale.z), "time", scaleDuration, "easeType", iTween.EaseType.easeInBack, "looptype", iTween.LoopType.none, "islocal", true,
		                                  "oncompletetarget" , gameObject ,      "oncomplete", "DestroyScreen")); 
		
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameClosePopup);                                
	}
	
	void DestroyScreen()
	{
		for(int i = 0; i < backgroundPopups.Length; i++)
		{
			backgroundPopups[i].SetActive(true);
		}
		
		// Inside the Game scene, closing also leaves for the Map scene.
		if(Application.loadedLevelName == "Game")
		{
			GameDirector.instance.LoadLevel("Map");
		}
		// Destroy takes effect at the end of the frame, so AskFriendsForLife can still create its
		// popup after calling this.
		Destroy(transform.parent.gameObject);
	}
	public void AskFriendsForLife()
	{
		DestroyScreen();
		
	    GameObject askLivesPopup = (GameObject)Instantiate(MapScenePrefabs.instance.AskLivesFacebook, Vector3.zero, Quaternion.identity);
	}
	
	public void RefillAllLives()
	{
		Debug.Log("RefillAllLives");
		
		// For example, a cap of 5 with 2 lives remaining gives 3 lives to fill, costing 3 ×
		// LIFE_COST crystals.
		int livesToFill = GameDirector.instance.gameConstants.LIFE_REGEN_CAP - GameDirector.instance.userModel.GetLivesRemaining();
		
		// Fullness is read from the label that UpdateTimeCoroutine sets, not from the life count.
		if(Time.text.Equals(GameDirector.instance.gameConstants.LIFE_REGEN_FULL))
		{
			GenericPopupController.instance.ShowSingleButtonPopup( new PopupCallback(gameObject, "LifeFullOkButtonPressed", null , "LifeFullOkButtonPressed"),"You already have maximum lives.", "LIVES FULL" , "OK" , true , 2 , true);
		}
		else if(GameDirector.instance.userModel.GetCrystals() < GameDirector.instance.gameConstants.LIFE_COST * livesToFill)
		{
			GenericPopupController.instance.ShowTwoButtonPopup( new PopupCallback(gameObject, "NotEnoughCrystalsOkButtonPressed", "NotEnoughCrystalsCloseButtonPressed" , "NotEnoughCrystalsCloseButtonPressed"),"You do not have enough crystals. Do you want to buy some crystals?", "NOT ENOUGH CRYSTALS" ,  "YES" , "NO" ,  1 , true);
		}
		else
		{
			GameDirector.instance.userModel.UpdateLivesRemaining(livesToFill,true);
			GameDirector.instance.userModel.SetCrystals(GameDirector.instance.userModel.GetCrystals() - GameDirector.instance.gameConstants.LIFE_COST * livesToFill);
			// Recomputed after the change so the refill price shows the new gap.
			UpdateRefillCost();
			GenericPopupController.instance.ShowSingleButtonPopup( new PopupCallback(gameObject, "RefillLifeOkButtonPressed", null, "RefillLifeOkButtonPressed"),"Your lives have been replenished.", "LIVES REPLENISHED" , "OK" , true , 2 , true);
		}
	}

	private void UpdateRefillCost()
	{
		int livesToFill 	 = GameDirector.instance.gameConstants.LIFE_REGEN_CAP - GameDirector.instance.userModel.GetLivesRemaining();
		RefillFor.text 		 = (GameDirector.instance.gameConstants.LIFE_COST * livesToFill).ToString();
	}
	
	public void BuyALife()
	{
		Debug.Log("BuyALife");
		
		if(Time.text.Equals(GameDirector.instance.gameConstants.LIFE_REGEN_FULL))
		{
			GenericPopupController.instance.ShowSingleButtonPopup( new PopupCallback(gameObject, "LifeFullOkButtonPressed", null , "LifeFullOkButtonPressed"),"You already have maximum lives.", "LIVES FULL" , "OK" , true , 2 , true);
		}
		else if(GameDirector.instance.userModel.GetCrystals() < GameDirector.instance.gameConstants.LIFE_COST)
		{
			GenericPopupController.instance.ShowTwoButtonPopup( new PopupCallback(gameObject, "NotEnoughCrystalsOkButtonPressed", "NotEnoughCrystalsCloseButtonPressed" , "NotEnoughCrystalsCloseButtonPressed"),"You do not have enough crystals. Do you want to buy some crystals?", "NOT ENOUGH CRYSTALS" ,  "YES" , "NO" ,  1 , true);
		}
		else
		{
			GameDirector.instance.userModel.UpdateLivesRemaining(1 ,false);
			GameDirector.instance.userModel.SetCrystals(GameDirector.instance.userModel.GetCrystals() - GameDirector.instance.gameConstants.LIFE_COST);
			UpdateRefillCost();
			GenericPopupController.instance.ShowSingleButtonPopup( new PopupCallback(gameObject, "RefillLifeOkButtonPressed", null, "RefillLifeOkButtonPressed"),"A life has been added.", "LIFE ADDED" , "OK" , true , 2 , true);
		}
	}
	
	private void RefillLifeOkButtonPressed()
	{
		Debug.Log("RefillLifeOkButtonPressed");
		GenericPopupController.instance.PopupComplete();
		
		
		// In the Game scene a purchase reloads Game; elsewhere the panel closes.
		if(Application.loadedLevelName == "Game")
		{
			GameDirector.instance.LoadLevel("Game");
		}
		else
		{
			OnCLose();
		}
	}
	
	
	IEnumerator UpdateTimeCoroutine()
	{
		
		while(true)
		{	
			TimeSpan timePassedSinceLastUpdate  = DateTime.Now.Subtract(GameDirector.instance.userModel.GetLastLifeUpdateTime());
			
			// A last-update time in the future is reset to now, so elapsed time starts again from
			// zero.
			if(timePassedSinceLastUpdate.Ticks<0)
			{
				GameDirector.instance.userModel.SetLastLifeUpdateTime (DateTime.Now);
				timePassedSinceLastUpdate  = DateTime.Now.Subtract(GameDirector.instance.userModel.GetLastLifeUpdateTime());
			}
			
			
			double totalSeconds = timePassedSinceLastUpdate.TotalSeconds;
			// Counts whole regen periods only. For example, 1500 s with a 600 s period earns 2
			// lives, which are then capped at the gap to lifeRegenCap.
			int livesEarned 	= (int)(totalSeconds / lifeRegenTime);
			livesEarned			= Mathf.Min (livesEarned , lifeRegenCap - GameDirector.instance.userModel.GetLivesRemaining());
			if(livesEarned > 0)
			{
				GameDirector.instance.userModel.UpdateLivesRemaining(livesEarned  , true);
				UpdateRefillCost();
			}
			
			// TimeSpan ticks are 100 ns, so 10,000,000 ticks make one second. Removing the
			// credited periods leaves the time spent in the current period: 1500 − 1200 = 300 s,
			// so the next life is 600 − 300 = 300 s away and shows as 5m: 0s.
			TimeSpan timeToSubtract = new TimeSpan(10000000L * livesEarned * lifeRegenTime);
			
			timePassedSinceLastUpdate = timePassedSinceLastUpdate.Subtract(timeToSubtract);
			
			TimeSpan LifeReplenishDuration = new TimeSpan(10000000L * lifeRegenTime);
			
			TimeSpan TimeToNextLife = LifeReplenishDuration.Subtract(timePassedSinceLastUpdate);
			
			if(GameDirector.instance.userModel.GetLivesRemaining() < lifeRegenCap)
			{
				// Only the Minutes and Seconds parts are shown, so any whole hours are left out of
				// the text.
				Time.text = string.Empty+TimeToNextLife.Minutes+"m: "+TimeToNextLife.Seconds+"s";
				
			}
			else
			{
				Time.text = GameDirector.instance.gameConstants.LIFE_REGEN_FULL;
			}
			
			
			yield return new WaitForSeconds(1);
		}
		
		
	}
	
	/// <summary>
	/// Named for both callbacks of the Lives Full popup.
	/// </summary>
	private void LifeFullOkButtonPressed()
	{
		Debug.Log("LifeFullOkButtonPressed");
		GenericPopupController.instance.PopupComplete();
	}
	
	private void NotEnoughCrystalsOkButtonPressed()
	{
		Debug.Log("NotEnoughCrystalsOkButtonPressed");
		GenericPopupController.instance.PopupComplete();
		// Closes the prompt and opens the shop prefab.
		GameObject shopPopup = (GameObject)Instantiate(MapScenePrefabs.instance.ShopPopup);
	}
	
	private void NotEnoughCrystalsCloseButtonPressed()
	{
		Debug.Log("NotEnoughCrystalsCloseButtonPressed");
		GenericPopupController.instance.PopupComplete();
	}
	
}
