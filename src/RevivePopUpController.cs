/*
 * Runs the hero-revive popup after a defeat. Start shows the crystal balance and a cost of
 * HeroReviveCost plus HeroReccuringRevivalPenalty for each earlier revival, then starts a
 * countdown that drains FillValue and goes to the lose screen at zero. With enough crystals,
 * paying deducts them, shrinks the popup and plays ReviveHeroAnimation, which restores the hero
 * and destroys RevivePopUp. With too few, the shop is offered and RecheckCostForRevival waits for
 * the purchase flag to clear before trying again. GameDirector.RevivalCount feeds the cost and
 * rises by one per paid revival.
 */
using UnityEngine;
using System.Collections;
public class RevivePopUpController : MonoBehaviour {
	
	public UILabel Crystals;	
	public UILabel ReviveAmount;
	public UISprite FillValue;
	public GameObject ParentObject;
	public GameObject RevivePopUp;
	public GameObject Dialer;
	
	// Use this for initialization
	void Start () {
		
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgamePopupWindow);
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.defeat);
		
		Crystals.text = GameDirector.instance.userModel.GetCrystals().ToString();
		
		// With the defaults and one earlier revival: 100 + 50 × 1 = 150.
		ReviveAmount.text = ( GameDirector.instance.networkManager.metaManager.BalancingKnobs.HeroReviveCost + GameDirector.instance.networkManager.metaManager.BalancingKnobs.HeroReccuringRevivalPenalty*GameDirector.instance.RevivalCount).ToString();
		
		// Started by name so the StopCoroutine("StartRevivalTimer") calls elsewhere can stop it.
		StartCoroutine("StartRevivalTimer");
		
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public IEnumerator StartRevivalTimer() {
		
		// Waits 0.35 s, then pulses Dialer to 1.15 and back, 0.2 s each way, before timing starts.
		yield return new WaitForSeconds(0.35f);
		
		iTween.ScaleTo(Dialer,new Vector3(1.15f, 1.15f, 1f), 0.2f);
		
		yield return new WaitForSeconds(0.2f);
		
		iTween.ScaleTo(Dialer,new Vector3(1f, 1f, 1f), 0.2f);
		
		yield return new WaitForSeconds(0.2f);
		
		
		float TotalTime = GameDirector.instance.networkManager.metaManager.BalancingKnobs.HeroReviveTime;
		float startTime = Time.time;
		float timeElapsed = Time.time - startTime;
		float TimeRemaining = TotalTime - timeElapsed;
		
		float fillValue = 1f;
		
		while( TimeRemaining > 0.0f ) {
			timeElapsed = Time.time - startTime;
			TimeRemaining = TotalTime - timeElapsed;
			
			// Fraction of time left: with a 30 s total and 12 s gone, the fill is 18 / 30 = 0.6. A
			// total of 0 skips the loop entirely.
			FillValue.fillAmount = TimeRemaining / TotalTime;
			
			yield return new WaitForSeconds(0.02f);
			
			TimeRemaining -= 0.02f;
			
		}
		
		fillValue = 0.0f;
		
		// Running out of time ends the same way as the close button.
		ReviveHeroCloseButtonPressed();
		
		yield return null;
	}
	
	public void ReviveHeroCloseButtonPressed() {
		
		onClose();
		
		StopCoroutine("StartRevivalTimer");
		
		GameDirector.instance.GetManager().ShowLoseScreen();
	}
	
	public void ReviveHeroOkButtonPressed() {
		
		// COST TO REVIVE IS HeroReviveCost + HeroReccuringRevivalPenalty * RevialCount;
		int CrystalsNeededToRevive = GameDirector.instance.networkManager.metaManager.BalancingKnobs.HeroReviveCost + GameDirector.instance.networkManager.metaManager.BalancingKnobs.HeroReccuringRevivalPenalty*GameDirector.instance.RevivalCount;
		
		// The test is strictly less than, so a balance equal to the cost is enough.
		if(GameDirector.instance.userModel.GetCrystals() < CrystalsNeededToRevive) {
			
			StopCoroutine("StartRevivalTimer");
			
			onClose();
			
			GameDirector.instance.GetManager().combatManager.isPurchasingCrystalsForRevival = true;
			
			// Polls every frame, even after this popup has shrunk, until other code clears
			// isPurchasingCrystalsForRevival.
			StartCoroutine("RecheckCostForRevival");
			
			GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject,"NotEnoughCrystalsOkButtonPressed", "NotEnoughCrystalsCloseButtonPressed", "NotEnoughCrystalsCloseButtonPressed"), "You do not have enough crystals. Do you want to buy some crystals?", "NOT ENOUGH CRYSTALS", "YES", "NO", 1, true);
		}
		else {
			GameDirector.instance.userModel.AddCrystals(-CrystalsNeededToRevive);
			
			onClose();
			
			StartCoroutine("ReviveHeroAnimation");
			
			StopCoroutine("StartRevivalTimer");
			
			// Raised after paying, so the next revive costs one penalty more.
			GameDirector.instance.RevivalCount++;
			
		}
		
	}
	
	public IEnumerator ReviveHeroAnimation() {
		
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroSpellAttack[1]);
		
		GameObject HeroRevivalEffect = (GameObject)Instantiate(GameScenePrefabs.instance.HeroRevivalEffect, new Vector3(-0.958714f, 2.070f, -2), Quaternion.Euler(0, 0, 0));
		HeroRevivalEffect.name = "HeroRevivalEffect";	
		
		yield return new WaitForSeconds(1.2f);
		
		GameDirector.instance.GetManager().reviveBackgroundMusic();
		
		// play victory sound
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroWin);
		
		// restore half the health of the hero
		GameDirector.instance.GetManager().combatManager.Hero.currentHealth = GameDirector.instance.GetManager().combatManager.Hero.heroModel.totalHealth/2f;
		
		// Clearing isDead, idling the hero, hiding the overlay and re-enabling board touch hand
		// play back to the player.
		GameDirector.instance.GetManager().combatManager.Hero.isDead = false;
		
		GameDirector.instance.GetManager().combatManager.Hero.SetIdle();
		
		GameDirector.instance.GetManager().combatManager.transparentOverlay.SetActive(false);
		BoardOperations.instance.IsBoardTouchEnabled = true;
		
		DestroyScreen();
		
		yield return null;
		
	}
	
	public IEnumerator RecheckCostForRevival() {
		while(GameDirector.instance.GetManager().combatManager.isPurchasingCrystalsForRevival) {
			yield return null;
		}
		
		int CrystalsNeededToRevive = GameDirector.instance.networkManager.metaManager.BalancingKnobs.HeroReviveCost + GameDirector.instance.networkManager.metaManager.BalancingKnobs.HeroReccuringRevivalPenalty*GameDirector.instance.RevivalCount;

		
		// The check repeats with the balance after the shop closes, and still being short leads to
		// the lose screen.
		if(GameDirector.instance.userModel.GetCrystals() < CrystalsNeededToRevive) {
			GameDirector.instance.GetManager().ShowLoseScreen();
		}
		else {
			GameDirector.instance.userModel.AddCrystals(-CrystalsNeededToRevive);
			
			StartCoroutine("ReviveHeroAnimation");
			
			GameDirector.instance.RevivalCount++;
		}
		
		yield return null;
	}
	
	public void NotEnoughCrystalsOkButtonPressed() {
		Debug.Log("NotEnoughCrystalsOkButtonPressed");
		GenericPopupController.instance.PopupComplete();
		
		GameObject shoppopup = (GameObject) Instantiate(GameScenePrefabs.instance.ShopPopup, Vector3.zero, Quaternion.identity);
		
	}
	
	private void NotEnoughCrystalsCloseButtonPressed() {
		Debug.Log("NotEnoughCrystalsCloseButtonPressed");
		GenericPopupController.instance.PopupComplete();
		
		// Declining the shop offer goes straight to the lose screen.
		GameDirector.instance.GetManager().ShowLoseScreen();
	}
	
	
	
	public void onClose() {
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameClosePopup);
		
		iTween.Defaults.easeType = iTween.EaseType.easeInSine;
		
		float TweenTime = 0.182f;
		// There is no oncomplete here, so this only shrinks ParentObject; RevivePopUp is destroyed
		// later by ReviveHeroAnimation.
		iTween.ScaleTo(ParentObject, iTween.Hash("scale", new Vector3(ParentObject.transform.localScale.x, 0, ParentObject.transform.localScale.z), "time", TweenTime, "easeType", iTween.EaseType.easeInBack, "looptype", iTween.LoopType.none, "islocal", true));
	}
	
	private void DestroyScreen() {
		Destroy(RevivePopUp);
	}
}
