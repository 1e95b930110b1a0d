/*
 * Drives the player hero in combat: it plays LWF animation clips, turns match results into damage,
 * and tracks health and death. Attack and Hurt start coroutines that wait until an idle or dying
 * clip is showing, then play the attack or hurt clip. LWF events registered in SetEventHandlers
 * fire the arrow or the mage lightning and report back through a one-shot callback. That callback,
 * set by SetAnimationCallback, is sent and cleared by the first of the finished, impactPoint,
 * ProjectileComplete or Evade paths to reach it. SetEventHandlers must run after lwf is assigned,
 * and Start must run before SetIdle or the arrow is used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LWF;

public class Hero : MonoBehaviour
{
	/// <summary>
	/// Base Z depth of the projectile's movement vector; the end vector adds the launch power on
	/// top, giving -126.12 with the current values.
	/// </summary>
	private const float Z_MOVING_CONSTANT = 75f;

	public LWFSampleObject lwf;
	public int numberOfItemsPoppedInCascade;
	public int numberOfItemsPoppedInSameMatch;
	public int numberOfItemsInLineDestroyer;
	public int numberOfItemsInUniversal;
	public int numberOfItemsInBlast;
	public int lastNoOfItemsPopped;
	/// <summary>
	/// Groups popped in one board resolution: index 0 is the first match and each later index is
	/// one cascade step. CalculateHeroDamage reads it.
	/// </summary>
	public List<List<BurstedPegs>> itemPoppingSequence;
	/// <summary>
	/// Indexed by a cascade group's count, clamped to the last entry. Counts 0 to 2 add nothing, 3
	/// adds 40%, and 7 or more add 60%.
	/// </summary>
	public float[] damageCascade;
	public float damage;

	//Change this for player to enemy damages and vice versa
	public float currentHealth;
	/// <summary>
	/// Set only in ReduceHealthCoroutine. Once true, Attack, Hurt, HurtMagically and Evade do
	/// nothing.
	/// </summary>
	public bool isDead;
	public bool isShielded;
	public int shieldedDurationLeft;

	/// <summary>
	/// Created in Start only for Agility heroes in the Game scene, and parked far off screen at
	/// (-9999, -9999, -99999) whenever it is not flying.
	/// </summary>
	private GameObject projectile;

	/// <summary>
	/// Holds at most one pending callback. CallCallbackMethod clears it after sending, so each
	/// callback fires once.
	/// </summary>
	public CallBackObject callback;

	/// <summary>
	/// Home spot read in Start. SetIdle snaps the hero back here, for example after a Strength hero
	/// has run to the enemy.
	/// </summary>
	private Vector3 heroPosition;

	public HeroModel heroModel;

	/// <summary>
	/// When true, the next projectileFired event passes 0.15 instead of 1 as the last
	/// AnimateProjectile argument, then resets the flag.
	/// </summary>
	public bool isMegaStrike = false;

	private AudioSource walkingSource;

	private void Start(){
		// A missing HeroPosition object makes this line throw a NullReferenceException and stops
		// the rest of Start.
		heroPosition = GameObject.Find("HeroPosition").transform.position;
		isDead = false;
		itemPoppingSequence = new List<List<BurstedPegs>>();
		damageCascade = new float[12];
		damageCascade[0] = 0;
		damageCascade[1] = 0;
		damageCascade[2] = 0;
		damageCascade[3] = 0.4f;
		damageCascade[4] = 0.45f;
		damageCascade[5] = 0.5f;
		damageCascade[6] = 0.55f;
		damageCascade[7] = 0.6f;
		damageCascade[8] = 0.6f;
		damageCascade[9] = 0.6f;
		damageCascade[10] = 0.6f;
		damageCascade[11] = 0.6f;

		if(heroModel.heroType == HeroType.Agility && Application.loadedLevelName == "Game"){
			projectile = (GameObject)Instantiate(GameScenePrefabs.instance.arrow, new Vector3(-9999,-9999,-99999), Quaternion.identity);
			Texture2D loadTexture;
			// The asset name is "AgilityHeroArrow" plus the first element of the equipped sword
			// upgrade ID. If no such texture exists, the prefab's own sprite stays.
			loadTexture = (Texture2D)heroModel.assetBundle.Load("AgilityHeroArrow" + GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[0] );
			if(loadTexture != null){
				// Wraps the whole texture in a sprite centred on its pivot, at 100 pixels per
				// unit.
				projectile.GetComponent<SpriteRenderer>().sprite = Sprite.Create(loadTexture, new Rect(0,0, loadTexture.width, loadTexture.height), new Vector2(0.5f, 0.5f), 100);
			}
		}


	}

	public void SetEventHandlers()
	{
		// At the end of a clip, the pending callback is sent before the hero returns to the
		// health-based idle clip.
		lwf.AddEventHandler("finished", delegate(Movie movie, Button button) {
			CallCallbackMethod();
			SetIdle();
		} ,null);
			 
		lwf.AddEventHandler("impactPoint", delegate(Movie movie, Button button) {
			CallCallbackMethod();
		} ,null);

		// Flies the arrow from the hero's bow point (+0.9, +1.09) to just left of and above the
		// selected enemy (-1, +0.8), at z -12. ProjectileComplete then parks the arrow and sends
		// the callback.
		lwf.AddEventHandler("projectileFired", delegate(Movie movie, Button button) {
			if(isMegaStrike){
				if(GameDirector.instance.gameConstants.DEBUG)
					Debug.Log("NIUBKJBKB");
				Vector3 projectileStart = new Vector3(gameObject.transform.position.x + 0.9f, gameObject.transform.position.y + 1.09f, -12);
				CombatManager combatManager = GameDirector.instance.GetManager().combatManager;
				// SelectedEnemyIndex and CurrentWaveIndex must point at an existing enemy, or this
				// indexing throws.
				Vector3 projectileEnd = new Vector3(combatManager.LevelWaves[combatManager.CurrentWaveIndex].Enemies[combatManager.SelectedEnemyIndex].gameObject.transform.position.x - 1f, combatManager.LevelWaves[combatManager.CurrentWaveIndex].Enemies[combatManager.SelectedEnemyIndex].gameObject.transform.position.y + 0.8f, -12);
				Vector3 movementStart = new Vector3(0f, 0f, -Z_MOVING_CONSTANT);
				float launchPower = 27.0f;
				launchPower = 51.12f;
				Vector3 movementEnd = new Vector3(0f, 0f, -launchPower - Z_MOVING_CONSTANT);
				Utility.AnimateProjectile (projectile, projectileStart, projectileEnd, movementStart, movementEnd, 0.24f, gameObject, "ProjectileComplete", iTween.EaseType.easeOutSine, 0.15f);
				SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroAttack[(int)heroModel.heroType]);
				isMegaStrike = false;
			}
			else{

				Vector3 projectileStart = new Vector3(gameObject.transform.position.x + 0.9f, gameObject.transform.position.y + 1.09f, -12);
				CombatManager combatManager = GameDirector.instance.GetManager().combatManager;
				Vector3 projectileEnd = new Vector3(combatManager.LevelWaves[combatManager.CurrentWaveIndex].Enemies[combatManager.SelectedEnemyIndex].gameObject.transform.position.x - 1f, combatManager.LevelWaves[combatManager.CurrentWaveIndex].Enemies[combatManager.SelectedEnemyIndex].gameObject.transform.position.y + 0.8f, -12);
				Vector3 movementStart = new Vector3(0f, 0f, -Z_MOVING_CONSTANT);
				float launchPower = 27.0f;
				launchPower = 51.12f;
				Vector3 movementEnd = new Vector3(0f, 0f, -launchPower - Z_MOVING_CONSTANT);
				Utility.AnimateProjectile (projectile, projectileStart, projectileEnd, movementStart, movementEnd, 0.24f, gameObject, "ProjectileComplete", iTween.EaseType.easeOutSine, 1f);
				SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroAttack[(int)heroModel.heroType]);
			}



		} ,null);


		// Used by the mage: the clip marks the moment the lightning effect should spawn.
		lwf.AddEventHandler("lightStrikes", delegate(Movie movie, Button button) {
			MageLightStrikes();
		} ,null);

	}

	private void Update(){

		// The walking sound is kept in walkingSource so it starts once per Walk clip rather than
		// every frame. Any other clip stops and drops it, so the next walk starts it again.
		if(lwf != null && lwf.CurrentClip == "Walk"){
			if(walkingSource == null){
				walkingSource = SoundFxManager.instance.PlayMusic(SoundFxManager.instance.heroWalk[(int)heroModel.heroType]);
			}
		}
		else{
			if(walkingSource != null && walkingSource.isPlaying){
				SoundFxManager.instance.StopMusic(walkingSource);
				walkingSource = null;
			}
		}
	}

	/// <summary>
	/// Named as the completion method in both AnimateProjectile calls. It parks the arrow off
	/// screen and then sends the pending callback.
	/// </summary>
	void ProjectileComplete(){
		projectile.transform.position = new Vector3(-9999, -9999, -99999);
		CallCallbackMethod();

	}

	/// <summary>
	/// Chooses the clip from lastNoOfItemsPopped: up to 3 plays Attack, 4 to 6 plays PowerAttack,
	/// and more plays MegaAttack. For example, 5 items with currentHero 1 plays PowerAttack, with
	/// its sound delayed by 0.34 s.
	/// </summary>
	public void Attack(Enemy selectedEnemy){
		if(!isDead){
			if(lwf != null){
				if(GameDirector.instance.GetManager().combatManager.Hero.lastNoOfItemsPopped <=3){

					if(GameDirector.instance.currentHero == 0)
						Invoke("PlayAttackSound", 0.2f);
					if(GameDirector.instance.currentHero == 1)
						Invoke("PlayAttackSound", 0.44f);
					if(GameDirector.instance.currentHero == 2)
						Invoke("PlayAttackSound", 0.2f);

					StartCoroutine("PlayAttackAnimationCoroutine", "Attack");
				}
				else if(GameDirector.instance.GetManager().combatManager.Hero.lastNoOfItemsPopped <= 6){

					if(GameDirector.instance.currentHero == 0)
						Invoke("PlayPowerAttackSound", 0.2f);
					if(GameDirector.instance.currentHero == 1)
						Invoke("PlayPowerAttackSound", 0.34f);
					if(GameDirector.instance.currentHero == 2)
						Invoke("PlayPowerAttackSound", 0.2f);
					
					StartCoroutine("PlayAttackAnimationCoroutine", "PowerAttack");
				}
				else{
					if(GameDirector.instance.currentHero == 0)
						Invoke("PlayMegaAttackSound", 0.2f);
					if(GameDirector.instance.currentHero == 1)
						Invoke("PlayMegaAttackSound", 0f);
					if(GameDirector.instance.currentHero == 2)
						Invoke("PlayMegaAttackSound", 0.2f);

					StartCoroutine("PlayAttackAnimationCoroutine", "MegaAttack");
				}
				// Also set again after the clip actually starts in PlayAttackAnimationCoroutine.
				GameDirector.instance.GetManager().firstMatch = true;
			}
			else{
				print ("NULL :: Assign HeroAnimator to GameOperations");
			}
		}
	}

	private void PlayAttackSound(){
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroAttack[(int)heroModel.heroType]);
	}
	private void PlayPowerAttackSound(){
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroPowerAttack[(int)heroModel.heroType]);
	}
	private void PlayMegaAttackSound(){
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroMegaAttack[(int)heroModel.heroType]);
	}
	

	/// <summary>
	/// Uses the same thresholds as Attack: up to 3 items starts chain lightning level 1, 4 to 6
	/// starts level 2, and more spawns the mega lightning. Each effect is placed at x 0 on the
	/// hero's row and reports hits to the combat manager through the three position-named methods.
	/// </summary>
	public void MageLightStrikes(){
		if(GameDirector.instance.GetManager().combatManager.Hero.lastNoOfItemsPopped <=3){
			GameObject go = (GameObject)Instantiate(GameScenePrefabs.instance.MageChainLightning, new Vector3(0, transform.position.y, transform.position.z), Quaternion.identity);
			ChainLightning chainLightning = go.GetComponent<ChainLightning>();
			CombatManager combatManager = GameDirector.instance.GetManager().combatManager;
			chainLightning.totalAliveEnemies = combatManager.TotalAliveEnmies(combatManager.CurrentWaveIndex);
			chainLightning.callbackTarget = combatManager.gameObject;
			chainLightning.Hurt1Method = "EnemyHurtMagePosition1";
			chainLightning.Hurt2Method = "EnemyHurtMagePosition2";
			chainLightning.Hurt3Method = "EnemyHurtMagePosition3";
			chainLightning.StartEffect(1);

		}
		else if(GameDirector.instance.GetManager().combatManager.Hero.lastNoOfItemsPopped <=6){
			GameObject go = (GameObject)Instantiate(GameScenePrefabs.instance.MageChainLightning, new Vector3(0, transform.position.y, transform.position.z), Quaternion.identity);
			ChainLightning chainLightning = go.GetComponent<ChainLightning>();
			CombatManager combatManager = GameDirector.instance.GetManager().combatManager;
			chainLightning.totalAliveEnemies = combatManager.TotalAliveEnmies(combatManager.CurrentWaveIndex);
			chainLightning.callbackTarget = combatManager.gameObject;
			chainLightning.Hurt1Method = "EnemyHurtMagePosition1";
			chainLightning.Hurt2Method = "EnemyHurtMagePosition2";
			chainLightning.Hurt3Method = "EnemyHurtMagePosition3";
			chainLightning.StartEffect(2);
		}
		else{
			GameObject go = (GameObject)Instantiate(GameScenePrefabs.instance.MageMegaLightning, new Vector3(0, transform.position.y, transform.position.z), Quaternion.identity);
			MegaLightning megaLightning = go.GetComponent<MegaLightning>();
			CombatManager combatManager = GameDirector.instance.GetManager().combatManager;
			megaLightning.totalAliveEnemies = combatManager.TotalAliveEnmies(combatManager.CurrentWaveIndex);
			megaLightning.callbackTarget = combatManager.gameObject;
			megaLightning.Hurt1Method = "EnemyHurtMagePosition1";
			megaLightning.Hurt2Method = "EnemyHurtMagePosition2";
			megaLightning.Hurt3Method = "EnemyHurtMagePosition3";
			megaLightning.StartEffect();

			//Mega Attack
		}
	}

	/// <summary>
	/// Takes an object because StartCoroutine by name passes a single object argument. It polls
	/// once per frame until the current clip is Idle, IdleHurt1, IdleHurt2 or Dying, so a request
	/// made during another clip starts only after that clip.
	/// </summary>
	private IEnumerator PlayAttackAnimationCoroutine(object animationName){
		while(lwf.CurrentClip != "Idle" && lwf.CurrentClip != "IdleHurt1" && lwf.CurrentClip != "IdleHurt2" && lwf.CurrentClip != "Dying")
		{
			yield return null;
		}
		
		// A Strength hero first runs to an attack point chosen by the number of living enemies.
		// Fewer enemies means a longer run.
		if(heroModel.heroType == HeroType.Strength){
			float runningTime = 0.29f;
			lwf.PlayClip("Run");
			CombatManager combatManager = GameDirector.instance.GetManager().combatManager;
			Vector3 attackPos = Vector3.zero;
			// If the living count is not 1, 2 or 3, attackPos stays Vector3.zero and runningTime
			// stays 0.29.
			if(combatManager.TotalAliveEnmies(combatManager.CurrentWaveIndex) == 3){
				attackPos = GameDirector.instance.gameConstants.HERO_ATTACK_POINT_3ENEMIES;
				runningTime = 0.2f;
			}
			else if(combatManager.TotalAliveEnmies(combatManager.CurrentWaveIndex) == 2){
				attackPos = GameDirector.instance.gameConstants.HERO_ATTACK_POINT_2ENEMIES;
				runningTime = 0.22f;
			}
			else if(combatManager.TotalAliveEnmies(combatManager.CurrentWaveIndex) == 1){
				attackPos = GameDirector.instance.gameConstants.HERO_ATTACK_POINT_1ENEMIES;
				runningTime = 0.27f;
			}

			SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroWalk[(int)heroModel.heroType]);
			// Example: level 0 with a MegaAttack against 2 enemies moves 1.37 left of the
			// two-enemy point, in 0.06 s.
			if(GameDirector.instance.currentLevel == 0)
				attackPos.x -= 0.47f;

			if(animationName == "MegaAttack"){
				runningTime = 0.06f;
				attackPos.x -= 0.9f;
			}
			iTween.MoveTo(gameObject, attackPos, runningTime);
			// Waits for the move to end before the attack clip plays.
			yield return new WaitForSeconds(runningTime);
		}
		lwf.PlayClip((string)animationName);
		GameDirector.instance.GetManager().firstMatch = true;
		yield return null;
	}
	
	/// <summary>
	/// Runs only if both the hero and the enemy are alive. Hurt sounds are grouped four per heroId;
	/// for example, heroId 2 picks from indices 8 to 11, because Random.Range excludes its int
	/// maximum.
	/// </summary>
	public void Hurt(Enemy enemy){

		if(!isDead){
			if(!enemy.isDead){
				StartCoroutine("PlayHurtAnimationCoroutine", enemy.enemyModel.damage);
				if(enemy.transform.FindChild("GoblinGrenadier") != null){
					SoundFxManager.instance.PlaySound(SoundFxManager.instance.bombExplode);
				}
				SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroHurt[heroModel.heroId * 4 + Random.Range(0, 4)]);
			}
		}
	}

	public void HurtMagically(float damage){
		if(!isDead){
			StartCoroutine("PlayHurtAnimationCoroutine", damage);
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroHurt[heroModel.heroId * 4 + Random.Range(0, 4)]);
		}
	}

	
	/// <summary>
	/// Waits for the same idle gate as attacks, then plays Hurt and takes the damage at once. The
	/// boxed argument must be a float, or the unboxing cast throws InvalidCastException.
	/// </summary>
	private IEnumerator PlayHurtAnimationCoroutine(object damage){
		while(lwf.CurrentClip != "Idle" && lwf.CurrentClip != "IdleHurt1" && lwf.CurrentClip != "IdleHurt2" && lwf.CurrentClip != "Dying")
			yield return null;
		
		lwf.PlayClip("Hurt");
		ReduceHealth((float)damage);
		yield return null;
	}
	
	/// <summary>
	/// Shows the miss text left of and slightly above the hero, then completes the turn as the
	/// finished event does.
	/// </summary>
	public void Evade(){
		if(!isDead){
			GameObject go = (GameObject)Instantiate(GameScenePrefabs.instance.MissText, new Vector3(transform.position.x -0.85f, transform.position.y + 0.2f, transform.position.z), Quaternion.identity);
			CallCallbackMethod();
			SetIdle();
		}
	}
	
	/// <summary>
	/// First-match damage: each normal peg adds baseDamage/3, and each power-up peg adds
	/// (baseDamage - damageGain*levelsUnlocked/2)/3. Each cascade group then adds the truncated
	/// product of the running total and its damageCascade factor, so the bonus compounds. Example:
	/// 6 normal pegs at baseDamage 30 give 60. A cascade of 4 adds (int)(60*0.45) = 27, giving 87.
	/// A further cascade of 3 adds (int)(87*0.4) = 34, giving 121.
	/// </summary>
	public void CalculateHeroDamage(){
		float totalDamage = 0f;
		// With an empty sequence, damage becomes 0 and 0 is still reported to the difficulty
		// manager.
		if(itemPoppingSequence.Count > 0)
		{
			for(int j = 0; j < itemPoppingSequence[0].Count; j++)  
			{
				//Normal peg damage
				if(itemPoppingSequence[0][j].objectType == ObjectType.None)
				{
					totalDamage += itemPoppingSequence[0][j].count* heroModel.baseDamage/(3f);
				
				}
				//blast
				else if(itemPoppingSequence[0][j].objectType == ObjectType.Blast)
				{
					if(GameDirector.instance.gameConstants.DEBUG)
						Debug.Log("Per Peg Damage Of PowerUp = " + ((heroModel.baseDamage - heroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked()/2f)/3f));
					totalDamage += (itemPoppingSequence[0][j].count* (heroModel.baseDamage - heroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked()/2f)/(3f));
				
				}
				//horizontal
				else if(itemPoppingSequence[0][j].objectType == ObjectType.Horizontal)
				{
					if(GameDirector.instance.gameConstants.DEBUG)
						Debug.Log("Per Peg Damage Of PowerUp = " + ((heroModel.baseDamage - heroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked()/2f)/3f));
					totalDamage += (itemPoppingSequence[0][j].count* (heroModel.baseDamage - heroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked()/2f)/(3f));
				}
				//universal
				else if(itemPoppingSequence[0][j].objectType == ObjectType.Universal)
				{
					if(GameDirector.instance.gameConstants.DEBUG)
						Debug.Log("Per Peg Damage Of PowerUp = " + ((heroModel.baseDamage - heroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked()/2f)/3f));
					totalDamage += (itemPoppingSequence[0][j].count* (heroModel.baseDamage - heroModel.damageGain * GameDirector.instance.userModel.GetLevelsUnlocked()/2f)/(3f));
				}
			
			}
			for(int i=1;i<itemPoppingSequence.Count;i++)
			{
				for(int k=0; k< itemPoppingSequence[i].Count; k++)
				{
					totalDamage+=(int)(totalDamage*damageCascade[(itemPoppingSequence[i][k].count < damageCascade.Length) ? itemPoppingSequence[i][k].count : (damageCascade.Length -1)]);
					Debug.Log("incrementaltotalDamage beforemultipleir = " + totalDamage);
					Debug.Log("incremental multipleir = " + GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[(int)heroModel.heroType, (int)GameDirector.instance.GetManager().combatManager.LevelWaves[GameDirector.instance.GetManager().combatManager.CurrentWaveIndex].Enemies[GameDirector.instance.GetManager().combatManager.SelectedEnemyIndex].enemyModel.enemyType]);
					Debug.Log("incrementaltotalDamage = " + (int)(totalDamage * GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[(int)heroModel.heroType, (int)GameDirector.instance.GetManager().combatManager.LevelWaves[GameDirector.instance.GetManager().combatManager.CurrentWaveIndex].Enemies[GameDirector.instance.GetManager().combatManager.SelectedEnemyIndex].enemyModel.enemyType]));
				
				}
			}
		}
		// Truncated to a whole number before it is stored and reported.
		damage = (int)totalDamage;
		BoardOperations.instance.difficultyManager.UpdateCurrentCurveAndMoves((int)damage);

		
		
	}

	public void ReduceHealth(float health){
		// Health changes immediately, because the helper it calls is an ordinary method.
		ReduceHealthCoroutine(health);
	}
	
	private void ReduceHealthCoroutine(object health){

		// If the hit would bring health to 0 or below and the game is not over, health is clamped
		// to 0 and the hero dies. Example: 10 health hit for 12 gives 0 and dead. After game over,
		// the subtraction goes below zero instead.
		if((currentHealth-(float)health <= 0) && !GameDirector.instance.GetManager().gameOver){
			currentHealth = 0;		
			isDead = true;
		}
		else
			currentHealth -= (float)health;
	}
	
	/// <summary>
	/// Replaces any callback that has not yet fired.
	/// </summary>
	public void SetAnimationCallback(CallBackObject callback){
		this.callback = callback;
	}
	
	/// <summary>
	/// Picks the clip from the health fraction: 0 or less plays Dying with its sound, under 25%
	/// IdleHurt2, under 50% IdleHurt1, and up to 100% Idle. For example, 30 of 100 health plays
	/// IdleHurt1. Above 100%, no clip is started.
	/// </summary>
	public void SetIdle(){
		transform.position = heroPosition;
		float healthPercent = (currentHealth/heroModel.totalHealth);
		if(lwf != null){
			if(healthPercent <= 0){
				SoundFxManager.instance.PlaySound(SoundFxManager.instance.heroDying[(int)heroModel.heroType]);
				lwf.PlayClip("Dying");
			}
			else if(healthPercent < 0.25f){
				lwf.PlayClip("IdleHurt2");
				
			}
			else if(healthPercent < 0.50f){
				lwf.PlayClip("IdleHurt1");
			}
			else if(healthPercent <= 1f){
				lwf.PlayClip("Idle");
			}
		}
	}
	
	/// <summary>
	/// Sends the message by name to the receiver, then clears the callback so a later event cannot
	/// send it again.
	/// </summary>
	private void CallCallbackMethod(){
		if(callback != null){
			callback.recieverObject.SendMessage(callback.methodName);
			callback = null;
		}
	}
}
