/*
 * Runs a singleplay level on top of GameManager. Initialize picks a background bundle whose level
 * range covers the current level, lays three of its images side by side under top, resets tutorial
 * groups, then starts the intro cutscene. The cutscene walks the hero in and scrolls top and
 * enemyHero left. Its timed end and SkipCutScene both reach PostCutsceneReadyForFight, which shows
 * the columns and waits for them to fill before opening a level-specific tutorial dialog. Tutorial
 * steps chain through the Post handlers, TurnComplete and the tap overrides, each marking progress
 * in userModel and pointing at fixed board pegs. ShowWinScreen turns difficulty, level, waves,
 * hero health and special pegs into a coin reward and sends analytics, while ShowLoseScreen shows
 * the lose popup or, on level 6, an armory hint.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SingleplayManager : GameManager {
	void Update () {
	}

	/// <summary>
	/// Builds the level's background and tutorial state. Background images are matched by a
	/// two-digit number read from each child's name at spriteNumberIndex, and the first image shown
	/// moves with how many stages earlier levels had. Order matters: sprites are assigned and
	/// children renamed before the names are parsed, and extra children are removed before
	/// InitialCutScene scrolls top.
	/// </summary>
	protected override void Initialize(){

        // Cleared at the start of each level; PostShowArmoryDirection sets it before loading Map.
        GameDirector.instance.loadInventory = false;
        GameObject backGround=null;
        int spriteNumberIndex=0;
        UnityEngine.Object[] sprites=null;
        int contentPosition = -1;
        // A later Background whose inclusive StartLevel to EndLevel range covers the current level
        // overwrites an earlier match, so the last match in the list wins.
        foreach(CharacterAssetsModel model in GameDirector.instance.networkManager.contentManager.characterAssetsModels)
        {
            if(model.characterType == "Background")
            {
                // Escaped quotes in assetMeta are turned back into plain quotes before parsing,
                // since the JSON is stored with \" sequences.
                JSONObject assetMeta = new JSONObject(model.assetMeta.Replace("\\\"","\""));
                Debug.Log("Background Meta"+assetMeta);
                Debug.Log("Background Metastart"+assetMeta.GetField("StartLevel")+string.Empty);
                if(GameDirector.instance.currentLevel>= assetMeta.GetField("StartLevel").n && GameDirector.instance.currentLevel<= assetMeta.GetField("EndLevel").n)
                {
                    // The id becomes a bundle index by deleting every "20000" and any decimal
                    // point from its invariant-culture text. For example, id 200003 gives "3", so
                    // position 3, and an id that leaves nothing gives 0.
                    string content = model.id.ToString(CultureInfo.InvariantCulture).Replace("20000",string.Empty).Replace(".",string.Empty);
                    if(content!=string.Empty)
                    {
                     contentPosition=int.Parse(content);   
                    }
                    else
                    {
                     contentPosition=0;   
                    }
                   
                    // Position in each image's name where its two-digit image number starts; used
                    // by the parsing loops below.
                    spriteNumberIndex=(int)assetMeta.GetField("IndexOfSpriteNumber").n;
                }
               
            }
        }
        // contentPosition stays -1 when no background range covers the current level, and then no
        // sprites are loaded here.
        if(contentPosition==-1)
        {
            Debug.Log("Content not available");
        }
        else
        {
        Debug.Log("background bundles count"+GameDirector.instance.networkManager.contentManager.backgroundBundles.Count);
        // The bundle is loaded only if the index fits within backgroundBundles.
        if(contentPosition<GameDirector.instance.networkManager.contentManager.backgroundBundles.Count){
        sprites = GameDirector.instance.networkManager.contentManager.backgroundBundles[contentPosition].LoadAll();
        }
        }
        SoundFxManager.instance.PlayMusic(SoundFxManager.instance.greenForestAmbience);
        backGround = (GameObject)GameObject.Instantiate(GameScenePrefabs.instance.darkForestPrefab);
        Debug.Log("spritescount"+sprites.Length);
        
        // count walks sprites separately from the child index i, because entries that are not
        // Texture2D are skipped. With sprites [texture A, non-texture, texture B] and two
        // children, child 0 gets A and count becomes 1; child 1 sees a non-texture, moves to 2,
        // takes B, and count ends at 3.
        int count=0;
        for(int i=0;i<backGround.transform.childCount;i++)
        {
            
            if(sprites[count] is Texture2D)
            {
                // Each image is cut from a 755 by 437 pixel rectangle with a centered pivot. At
                // Unity's default 100 pixels per unit that is 7.55 units wide, which is the
                // spacing used when the images are placed below.
                Sprite spriteOfTexture=Sprite.Create ((Texture2D)sprites[count], new Rect(0, 0, 755, 437), new Vector2(0.5f, 0.5f));
                backGround.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite=spriteOfTexture;
                // Renaming the child to the sprite name lets the next loops read the image number
                // from it and find it with GameObject.Find.
                backGround.transform.GetChild(i).gameObject.name=sprites[count].name;
            }
            else
            {
                count=count+1;
                Sprite spriteOfTexture=Sprite.Create ((Texture2D)sprites[count], new Rect(0, 0, 755, 437), new Vector2(0.5f, 0.5f));
                backGround.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite=spriteOfTexture;
                backGround.transform.GetChild(i).gameObject.name=sprites[count].name;
            }
            count=count+1;
        }

                
        // Parenting to top with a zero local position makes the images move with top during the
        // cutscene scroll.
        backGround.transform.parent = top.transform;
        backGround.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		    // maxIndex becomes the highest two-digit image number among the children; names
		    // carrying "01" to "05" give 5.
		    int maxIndex = -1; 
		    for(int i=0;i<backGround.transform.childCount;i++)
        {
            Debug.Log(backGround.transform.GetChild(i).name);
            
            // The two characters starting at spriteNumberIndex are parsed as one number, so "07"
            // gives 7. A name too short, or with non-digits there, makes int.Parse throw.
            int integerPart=int.Parse((backGround.transform.GetChild(i).name)[spriteNumberIndex].ToString()+(backGround.transform.GetChild(i).name)[spriteNumberIndex+1].ToString());
            if(integerPart>maxIndex)
            {
            maxIndex=integerPart;
            }
            
        }
        // Counts the stages before this level: 2 for each earlier level with one wave, 3 for each
        // with more. At level 4, with levels 1 to 3 having 1, 2 and 1 waves, the count is 2+3+2=7.
        int currentLevelCount=0;
        for (int i=1;i<GameDirector.instance.currentLevel;i++)
        {
            int wavesCount=GameDirector.instance.networkManager.metaManager.GetLevelWaveWithLevelNumber(i).Count;
            if(wavesCount==1)
            {
                currentLevelCount=currentLevelCount+2;
            }
            else
            {
                currentLevelCount=currentLevelCount+3;
            }
            
        }
        
			// Maps the stage count onto image numbers 1 to maxIndex. With a count of 7 and
			// maxIndex 5, 7%5=2, so rem is 3 and images 3, 4 and 5 are used.
			int rem=currentLevelCount%(maxIndex);
			rem=rem+1;
        string currentImageObject=string.Empty;
         string afterOneImageObject=string.Empty;
          string afterTwoImageObject=string.Empty;
        for(int i=0;i<backGround.transform.childCount;i++)
        {
            int integerPart=int.Parse((backGround.transform.GetChild(i).name)[spriteNumberIndex].ToString()+(backGround.transform.GetChild(i).name)[spriteNumberIndex+1].ToString());
            if(integerPart==rem)
            {
                currentImageObject=backGround.transform.GetChild(i).name;
            }
            // && binds tighter than ||, so the wrap test applies only when rem+1 passes maxIndex;
            // then ((rem+1)%(maxIndex+1))+1 restarts at 1. With maxIndex 5 and rem 5, rem+1 is 6,
            // 6%6=0, so image 1 follows image 5.
            if(integerPart==(rem+1) || (rem+1)>maxIndex && integerPart==(((rem+1)%(maxIndex+1))+1))
            {
                afterOneImageObject=backGround.transform.GetChild(i).name;
            }
            // Same wrap for the image two steps ahead. With maxIndex 5 and rem 4, rem+2 is 6 and
            // wraps to image 1; with rem 5, 7%6=1 gives image 2.
            if(integerPart==(rem+2) || (rem+2)>maxIndex && integerPart==(((rem+2)%(maxIndex+1))+1))
            {
                afterTwoImageObject=backGround.transform.GetChild(i).name;
            }
            
        }
        // GameObject.Find searches the whole scene by name, so these names must not be shared with
        // other active objects. The three images sit 7.55 units apart, one image width each.
        GameObject.Find(currentImageObject).transform.localPosition = new Vector3(0f, 0f, 0f);
        GameObject.Find(afterOneImageObject).transform.localPosition = new Vector3(7.55f, 0f, 0f);
        GameObject.Find(afterTwoImageObject).transform.localPosition = new Vector3(15.1f, 0f, 0f);
        for(int i=0;i<backGround.transform.childCount;i++)
        {
            // Destroy is deferred until the end of the frame, so childCount and the child indices
            // stay stable while this loop runs.
            if(backGround.transform.GetChild(i).gameObject.name!=currentImageObject && backGround.transform.GetChild(i).gameObject.name!=afterOneImageObject && backGround.transform.GetChild(i).gameObject.name!=afterTwoImageObject)
            {
                GameObject destroyTransform=backGround.transform.GetChild(i).gameObject;
                GameObject.Destroy(destroyTransform);
            }
        }

        // Started only after the background is placed under top, since the cutscene scrolls top.
        InitialCutScene();

        // Each check marks a group of related tutorials incomplete while its key tutorial is still
        // unfinished.
        if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.EnemyStats)) {
            GameDirector.instance.userModel.SetMultipleEnemiesTutorialsIncompleted ();
        }
		
        if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.Match5Burst)) {
            GameDirector.instance.userModel.SetLevel1TutorialsIncompleted ();
        }

        if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.Match5LBurst)) {
            GameDirector.instance.userModel.SetLevel2TutorialsIncompleted ();
        }
		// The handle of this track is kept in backgroundMusic; the ambience started earlier is not
		// stored.
		backgroundMusic = SoundFxManager.instance.PlayMusic(SoundFxManager.instance.ingameMusic2);
	}

	protected override void InitialCutScene(){
		StartCoroutine ("InitialCutSceneCoroutine");
	}

	/// <summary>
	/// Waits frame by frame until combatManager has a Hero, then walks it forward by
	/// HERO_INITIAL_XDISTANCE over 3 seconds. Next it scrolls top and enemyHero 2.5 units left over
	/// 2.5 seconds, 1 unit per second, while the hero keeps walking.
	/// </summary>
	IEnumerator InitialCutSceneCoroutine(){
		while (GameDirector.instance.GetManager ().combatManager.Hero == null) {
			yield return null;
		}
		GameDirector.instance.GetManager ().combatManager.Hero.lwf.PlayClip ("Walk");
		iTween.MoveBy (combatManager.Hero.gameObject, iTween.Hash (
			"amount", new Vector3 (GameDirector.instance.gameConstants.HERO_INITIAL_XDISTANCE, 0),
			"time", 3f,
			"easetype", iTween.EaseType.linear
		));
		yield return new WaitForSeconds (3f);
		float cutSceneTime = 2.5f;
		// This changes iTween's global default easing, so later iTween calls that rely on the
		// default also ease linearly.
		iTween.Defaults.easeType = iTween.EaseType.linear;
		iTween.MoveBy(top, new Vector3(-cutSceneTime, 0f, 0f), cutSceneTime);
		iTween.MoveBy(enemyHero, new Vector3(-cutSceneTime, 0f, 0f), cutSceneTime);
		// Scheduled for the same 2.5 seconds as the scroll, so the fight opens when the scenery
		// halts; SkipCutScene cancels this invoke by its name.
		Invoke("StopMainHeroWalking", cutSceneTime);
	}

	/// <summary>
	/// Checked after each turn; the else-if order sets priority, so at most one dialog opens per
	/// turn. On level 1, three or more items popped opens EnemyAttack, none popped opens
	/// InvalidMoves, and a first group of 5 opens Match5. On level 2, Match5LBurst opens when moves
	/// equals 1.
	/// </summary>
	public override void TurnComplete(){
		if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.EnemyAttack) && GameDirector.instance.currentLevel == 1 && combatManager.Hero.lastNoOfItemsPopped >= 3 && GameDirector.instance.currentLevel == 1) {
			IntroTutorialDialog dialogScript = ActivateMaster ();
			dialogScript.EnemyAttack ();
		} else if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.InvalidMoves) && combatManager.Hero.lastNoOfItemsPopped == 0 && GameDirector.instance.currentLevel == 1 && GameDirector.instance.currentLevel == 1) {
			IntroTutorialDialog dialogScript = ActivateMaster ();
			dialogScript.InvalidMove ();
		} else if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.Match5) && combatManager.Hero.itemPoppingSequence.Count >= 1 && combatManager.Hero.itemPoppingSequence [0].Count >= 1 && combatManager.Hero.itemPoppingSequence [0] [0].count == 5 && GameDirector.instance.currentLevel == 1) {
			IntroTutorialDialog dialogScript = ActivateMaster ();
			dialogScript.Match5 ();
		} else if (!GameDirector.instance.userModel.GetTutorialCompleted(TutorialsEnum.Match5LBurst) && GameDirector.instance.currentLevel == 2 && BoardOperations.instance.difficultyManager.moves == 1) {
			IntroTutorialDialog dialogScript = ActivateMaster ();
			dialogScript.Match5LBurst ();
		}
	}

	/// <summary>
	/// Returns true as soon as any bursted peg at cascadeIndex has the given type. An empty cascade
	/// gives false, and an index past the outer list throws.
	/// </summary>
	bool CheckIfBurstedPegsHaveType(List<List<BurstedPegs>> burstedPegs, int cascadeIndex, ObjectType objectType){
		foreach (BurstedPegs burstedPeg in burstedPegs[cascadeIndex]) {
			if (burstedPeg.objectType == objectType) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Marks RealEnemyIntro done and starts the Match 3 hint by name; that coroutine waits for the
	/// columns to fill.
	/// </summary>
	public void PostRealEnemyIntro(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.RealEnemyIntro);
        Debug.Log("Calling match 3 tutorial");
		StartCoroutine ("ShowMatch3TutorialCorountine");
	}

	public void PostMatch5BurstAnimation(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.Match5Burst);
	}

	public void PostMatch5Animation(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.Match5);
		ShowMatch5BurstTutorialCoroutine();
	}

	public void PostInvalidMoveAnimation(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.InvalidMoves);
		ShowMatch5TutorialCoroutine ();
	}

	/// <summary>
	/// Level-1 chain: this handler leads to the invalid-move hint, PostInvalidMoveAnimation to the
	/// Match 5 hint, and PostMatch5Animation to the Match 5 burst hint. Each one marks its own
	/// tutorial done before pointing at the next pegs.
	/// </summary>
	public void PostEnemyAttackAnimation(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.EnemyAttack);
		ShowInvalidMoveTutotrialCoroutine ();
	}

	public void PostMatch5L(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.Match5L);
		ShowMatch5LTutorial();
	}

	/// <summary>
	/// Marks both Match5LBurst and Match5LT done before showing the hint, so TurnComplete's level-2
	/// branch does not open again.
	/// </summary>
	public void PostMatch5LBurst(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.Match5LBurst);
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.Match5LT);
		ShowMatch5LBurstTutorial();
	}

	/// <summary>
	/// Marks nothing done; on level 3, ShowTutorialDelayed keeps offering this flow until
	/// PostLightningBolt marks LightningBolt.
	/// </summary>
	public void PostTwoSpecialPegs(){
		HideTutorialIntro ();
		ShowTwoSpecialPegsTutorial();
	}

	public void PostLightningBolt(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.LightningBolt);
	}

	/// <summary>
	/// Marks nothing, so ShowTutorialDelayed offers MultipleWaves on each start of level 4 until
	/// that tutorial is marked completed.
	/// </summary>
	public void PostMultipleWaves(){
		HideTutorialIntro ();
	}

	/// <summary>
	/// Level-5 chain: this shows the tap hint on the second enemy. StopTapTutorial then marks
	/// MultipleEnemies and opens EnemyStats, PostEnemyStats shows a long-tap hint on the first
	/// enemy, and StopLongTapTutorial marks EnemyStats.
	/// </summary>
	public void PostMultipleEnemies(){
		HideTutorialIntro ();
		ShowTapTutorial (GameDirector.instance.gameConstants.ENEMY2_POSITION_2ENEMIES, 1f);
	}

	public void PostEnemyStats(){
		HideTutorialIntro ();
		ShowLongTapTutorial (GameDirector.instance.gameConstants.ENEMY1_POSITION_2ENEMIES, 1f);
	}

	public void PostBlockerDisablePegPreamble(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.BlockerDisablePegPreamble);
	}

	public void PostBlockerDisablePegIntro(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.BlockerDisablePegIntro);
	}

	public void PostBlockerSwapPegPreamble(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.BlockerSwapPegPreamble);
	}

	public void PostBlockerSwapPegIntro(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.BlockerSwapPegIntro);
	}

	public void PostBlockerThugPegPreamble(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.BlockerThugPegPreamble);
	}

	public void PostBlockerThugPegIntro(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.BlockerThugPegIntro);
	}

	public void PostBlockerHauntPegPreamble(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.BlockerHauntPegPreamble);
	}

	public void PostBlockerHauntPegIntro(){
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.BlockerHauntPegIntro);
	}

	/// <summary>
	/// Snaps the scenery and enemy to their end-of-cutscene positions. CancelInvoke keeps
	/// PostCutsceneReadyForFight from running a second time when the pending invoke fires.
	/// StopCoroutine does the same, and stops the scroll, when Skip comes before the invoke is made.
	/// </summary>
	public void SkipCutScene(){
		enemyHero.transform.position = new Vector3(4.108f, 1.870f, -11.5775f);
		top.transform.position = new Vector3(6.210f, 3.770f, -10.5f);
		iTween.Stop (top);
		iTween.Stop (enemyHero);
		CancelInvoke("StopMainHeroWalking");
		StopCoroutine("InitialCutSceneCoroutine");
		PostCutsceneReadyForFight ();
	}

	/// <summary>
	/// Base handling runs first. On level 5, the end of the tap hint opens the EnemyStats dialog,
	/// and only once, since MultipleEnemies is marked done here.
	/// </summary>
	public override void StopTapTutorial(){
		base.StopTapTutorial ();
		if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.MultipleEnemies) && GameDirector.instance.currentLevel == 5) {
			GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.MultipleEnemies);
			IntroTutorialDialog dialogScript = ActivateMaster ();
			dialogScript.EnemyStats ();
		}
	}

	public override void StopLongTapTutorial() {
		base.StopLongTapTutorial();
		if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.EnemyStats) && GameDirector.instance.currentLevel == 5) {
			GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.EnemyStats);
		}
	}

	/// <summary>
	/// Only a collider named "TutorialCollider" counts. It sets tapped on the IntroTutorialDialog
	/// of its sibling named "Dialog"; every other tap is ignored here.
	/// </summary>
	public override void Tapped(GameObject pickedObject) {
		if (pickedObject != null && pickedObject.name == "TutorialCollider") {
			SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameButtonClick);
			pickedObject.transform.parent.FindChild ("Dialog").gameObject.GetComponent<IntroTutorialDialog>().tapped = true;
		}
	}

	/// <summary>
	/// Public and called by name through Invoke from the cutscene coroutine, so renaming it also
	/// means changing the Invoke and CancelInvoke strings.
	/// </summary>
	public void StopMainHeroWalking(){
		PostCutsceneReadyForFight ();
	}

	/// <summary>
	/// Shared end of the cutscene, reached from the timed invoke or from SkipCutScene. The tutorial
	/// coroutine is started by name only after the columns are shown.
	/// </summary>
	void PostCutsceneReadyForFight(){
		GameDirector.instance.GetManager ().combatManager.Hero.SetIdle ();
        DisplayColumns();
        HideSkip ();
		StartCoroutine("ShowTutorialDelayed");
	}

    /// <summary>
    /// Instantiates the power-up UI prefab with no parent and reads its PowerUpController.
    /// </summary>
    public override void PowerupUI()
    {
        GameObject PowerUpPrefHolder = (GameObject)GameObject.Instantiate(GameScenePrefabs.instance.PowerUpUI);
        PowerUpController pController = PowerUpPrefHolder.GetComponent<PowerUpController>();



    }


	/// <summary>
	/// Polls every 0.05 seconds until the columns are populated, because the hints point at pegs
	/// that must exist, then opens at most one dialog chosen by level. Level 1 marks RealEnemyIntro
	/// right away and goes straight to the Match 3 hint. Levels 2 to 5 each open their dialog only
	/// while its tutorial is unfinished, and level 3 checks LightningBolt but opens TwoSpecialPegs.
	/// </summary>
	IEnumerator ShowTutorialDelayed() {
        
		while (!ColumnsManager.instance.ColumnPopulationDone) {
			yield return new WaitForSeconds(0.05f);
		}
        
		if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.RealEnemyIntro) && GameDirector.instance.currentLevel == 1) {
			GameDirector.instance.userModel.SetTutorialCompleted (TutorialsEnum.RealEnemyIntro);
			StartCoroutine ("ShowMatch3TutorialCorountine");
		} else if (GameDirector.instance.currentLevel == 2) {
			if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.Match5L)) {
				IntroTutorialDialog dialogScript = ActivateMaster ();
				dialogScript.Match5L ();
			}
		}
        else if (GameDirector.instance.currentLevel == 5) {
						if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.MultipleEnemies)) {
								IntroTutorialDialog dialogScript = ActivateMaster ();
								dialogScript.MultipleEnemies ();
						}
				} else if (GameDirector.instance.currentLevel == 3) {
						if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.LightningBolt)) {
								IntroTutorialDialog dialogScript = ActivateMaster ();
								dialogScript.TwoSpecialPegs ();
						}
				} else if (GameDirector.instance.currentLevel == 4) {
						if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.MultipleWaves)) {
								IntroTutorialDialog dialogScript = ActivateMaster ();
								dialogScript.MultipleWaves ();
						}
				}

		yield return null;
	}

	/// <summary>
	/// Points at entries 1 and 2 of column 4; these fixed indices rely on the level-1 board layout.
	/// </summary>
	IEnumerator ShowMatch3TutorialCorountine() {
		while (!ColumnsManager.instance.ColumnPopulationDone) {
			yield return new WaitForSeconds(0.04f);
		}
		ShowTutorial (
			((PlayingObject)ColumnsManager.instance.gameColumns[4].playingObjectsScriptList[1]).gameObject,
			((PlayingObject)ColumnsManager.instance.gameColumns[4].playingObjectsScriptList[2]).gameObject
		);
		yield return null;
	}

	/// <summary>
	/// Runs at once rather than as a coroutine, so the columns must already be filled; points at
	/// entries 3 and 4 of column 3.
	/// </summary>
	void ShowInvalidMoveTutotrialCoroutine() {
		ShowTutorial (
			((PlayingObject)ColumnsManager.instance.gameColumns[3].playingObjectsScriptList[3]).gameObject,
			((PlayingObject)ColumnsManager.instance.gameColumns[3].playingObjectsScriptList[4]).gameObject
		);
	}

	void ShowMatch5TutorialCoroutine() {
		ShowTutorial (
			((PlayingObject)ColumnsManager.instance.gameColumns[3].playingObjectsScriptList[4]).gameObject,
			((PlayingObject)ColumnsManager.instance.gameColumns[2].playingObjectsScriptList[4]).gameObject
		);
	}

	void ShowMatch5BurstTutorialCoroutine() {
		ShowTutorial (
			((PlayingObject)ColumnsManager.instance.gameColumns[2].playingObjectsScriptList[6]).gameObject,
			((PlayingObject)ColumnsManager.instance.gameColumns[2].playingObjectsScriptList[5]).gameObject
		);
	}

	void ShowMatch5LTutorial() {
		ShowTutorial (
			((PlayingObject)ColumnsManager.instance.gameColumns[4].playingObjectsScriptList[1]).gameObject,
			((PlayingObject)ColumnsManager.instance.gameColumns[3].playingObjectsScriptList[1]).gameObject
		);
	}

	void ShowMatch5LBurstTutorial() {
		ShowTutorial (
			((PlayingObject)ColumnsManager.instance.gameColumns[3].playingObjectsScriptList[3]).gameObject,
			((PlayingObject)ColumnsManager.instance.gameColumns[2].playingObjectsScriptList[3]).gameObject
		);
	}

	void ShowTwoSpecialPegsTutorial() {
		ShowTutorial (
			((PlayingObject)ColumnsManager.instance.gameColumns[3].playingObjectsScriptList[2]).gameObject,
			((PlayingObject)ColumnsManager.instance.gameColumns[2].playingObjectsScriptList[2]).gameObject
		);
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so once the panel is hidden the check fails and
	/// nothing happens.
	/// </summary>
	void HideSkip(){
        if (GameObject.Find ("PanelSkip")) {
			GameObject.Find ("PanelSkip").SetActive (false);
		}
	}

	public override void CreateChallenge(){

	}

	/// <summary>
	/// Each call adds the current manager's totalDamage to score.
	/// </summary>
	public override void AddScore(){
		score+=GameDirector.instance.GetManager ().totalDamage;
	}

	/// <summary>
	/// Unlocks the next level only when the won level is the highest unlocked, so replays unlock
	/// nothing more. The reward is victory coins plus an overkill bonus from hero health left and a
	/// bonus for special pegs, all added to the coins at once.
	/// </summary>
	public override void ShowWinScreen(){
	if(GameDirector.instance.userModel.GetLevelsUnlocked()==GameDirector.instance.currentLevel)	{
		GameDirector.instance.userModel.SetLevelsUnlocked(GameDirector.instance.userModel.GetLevelsUnlocked()+1);
	}
		GameDirector.instance.userModel.UpdateLivesRemaining(1, false);
		// levelFactor grows 2% per level after the first: level 11 gives 1 + 10/100*2 = 1.2.
		float levelFactor=1+((float)((float)GameDirector.instance.currentLevel-1)/(float)100)*2f;
		float difficultyFactor;
		float baseCoin;
		// Difficulty above 0.5 gives 50 + (1-d)*100, so d 0.8 gives 70; otherwise the value is 100
		// + (0.5-d)*300, so d 0.2 gives 190. Both give 100 near d 0.5, so the curve has no jump.
		if(GameDirector.instance.networkManager.metaManager.GetLevelDifficultyWithLevelNumber(GameDirector.instance.currentLevel)>0.5f)
		{
		difficultyFactor=50+((float)(1-GameDirector.instance.networkManager.metaManager.GetLevelDifficultyWithLevelNumber(GameDirector.instance.currentLevel)))*100;
			baseCoin=difficultyFactor;
		}
		else
		{
		difficultyFactor=100+((float)((float)0.5-GameDirector.instance.networkManager.metaManager.GetLevelDifficultyWithLevelNumber(GameDirector.instance.currentLevel)))*300;
			baseCoin=difficultyFactor;
		}
		// Each wave beyond the first adds 10%: 3 waves give 1.2.
		float waveFactor=1+((GameDirector.instance.gameManager.combatManager.LevelWaves.Count-1)*0.10f);
		// Example: 1.2 * 70 * 1.2 * 0.33 = 33.264, rounded to 33. The next lines round to the
		// nearest 10 with a remainder of 5 going up, so 33 becomes 30 and 35 becomes 40.
		int roundedBaseCoin=Mathf.RoundToInt(levelFactor*difficultyFactor*waveFactor*0.33f);
        int remainder=roundedBaseCoin%10;
        float victoryAmount=remainder>=5?roundedBaseCoin-remainder+10 :roundedBaseCoin-remainder;
		
		// Overkill is 5% plus 1% for every 5% of hero health left: 60% health gives 17, and 17% of
		// 30 victory coins rounds to 5.
		float healthRemainingPercent = GameDirector.instance.gameManager.combatManager.Hero.currentHealth / GameDirector.instance.gameManager.combatManager.Hero.heroModel.totalHealth*100;
		float overkillMultiplier=5+(healthRemainingPercent/5);
		
        int overkillAmount = Mathf.RoundToInt(overkillMultiplier*victoryAmount/(float)100);
        // Entries 1 to 4 of the special peg counts are summed; entry 0 is left out.
        int[] pegCountArray = ColumnsManager.instance.GetSpecialPegsCountArray();
        int pegCount = pegCountArray[1] + pegCountArray[2] + pegCountArray[3] + pegCountArray[4];

        // Each special peg adds 5%: 4 pegs give 20% of 30 = 6, so this example totals 30 + 5 + 6 =
        // 41 coins.
        float bonusMultiplier = pegCount * 5;
           int pegAmount = Mathf.RoundToInt(bonusMultiplier*victoryAmount/(float)100);
		GameObject instantiatedWinPopup;
		WinController winScript = null;
        
			instantiatedWinPopup = (GameObject)GameObject.Instantiate(GameScenePrefabs.instance.WinPopUp, new Vector3(0f, 0f, 0f), Quaternion.identity);
			winScript = instantiatedWinPopup.GetComponentInChildren<WinController>();
			winScript.VictoryCoinsCount = (int)victoryAmount;
			winScript.OverKillBonusCount = overkillAmount;
			winScript.PegBonusCount = pegAmount;
			int countTotal = winScript.VictoryCoinsCount + winScript.OverKillBonusCount + winScript.PegBonusCount;
			winScript.TotalCount = countTotal;
			GameDirector.instance.userModel.SetCoins(GameDirector.instance.userModel.GetCoins()+countTotal);
			//Analytics
			if(GameDirector.instance.currentLevel == GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight()) {
				float levelExperience = combatManager.Hero.currentHealth / combatManager.Hero.heroModel.totalHealth;		
				GameDirector.instance.userModel.SetCurrentLevelExperience(levelExperience);
				int attemptsCount = GameDirector.instance.userModel.GetCurrentLevelExperience().Count;
				GameDirector.instance.userModel.SetGameExperience(new GameExperienceModel(GameDirector.instance.currentLevel, GameDirector.instance.userModel.GetCurrentLevelExperience().Count,
				                                                                          Utility.Average(GameDirector.instance.userModel.GetCurrentLevelExperience()), System.DateTime.Now, GameDirector.instance.RevivalCount));
				GameDirector.instance.userModel.FlushCurrentLevelExperience();
				GameDirector.instance.userModel.SetLastLevelCompletionTime(DateTime.Now);
				if (GameDirector.instance.apsalarEvents != null) {
					bool swordArmorUpgrade = false;
					bool swordPremiumArmorUpgrade = false;
					// Checks heroes 0 to 2 for matching sword and armor purchases up to the
					// frontier level. A flag, once set, stays true for the rest of the loop. A premium tier
					// not yet unlocked there matches nothing.
					for(int i = 0; i < 3; i++) {
						UpgradeModel premiumArmor = GameDirector.instance.networkManager.metaManager.GetPremiumArmorUpgradeForHeroIdBelowLevelInclusive(i, GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight());
						UpgradeModel premiumSword = GameDirector.instance.networkManager.metaManager.GetPremiumSwordUpgradeForHeroIdBelowLevelInclusive(i, GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight());
						// swordArmorUpgrade is set when the premium armor is owned together with
						// either the latest or the premium sword; the next check does the same
						// with sword and armor swapped.
						if(premiumArmor != null && Utility.Contains(GameDirector.instance.userModel.GetPurchasedArmorUpgradeID(), premiumArmor.upgradeId)) {
							if(Utility.Contains(GameDirector.instance.userModel.GetPurchasedSwordUpgradeID(), GameDirector.instance.networkManager.metaManager.GetLatestUpgradeForHeroIdBelowLevelInclusive(i, GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight(), UpgradeType.SwordUpgrade).upgradeId) ||
							   premiumSword != null && Utility.Contains(GameDirector.instance.userModel.GetPurchasedSwordUpgradeID(), premiumSword.upgradeId)) {
								swordArmorUpgrade = true;
							}
						}
						if(premiumSword != null && Utility.Contains(GameDirector.instance.userModel.GetPurchasedSwordUpgradeID(), premiumSword.upgradeId)) {
							if(Utility.Contains(GameDirector.instance.userModel.GetPurchasedArmorUpgradeID(), GameDirector.instance.networkManager.metaManager.GetLatestUpgradeForHeroIdBelowLevelInclusive(i, GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight(), UpgradeType.ArmorUpgrade).upgradeId) ||
							   premiumArmor != null && Utility.Contains(GameDirector.instance.userModel.GetPurchasedArmorUpgradeID(), premiumArmor.upgradeId)) {
								swordArmorUpgrade = true;
							}
						}
						// swordPremiumArmorUpgrade is set when the latest armor and the latest
						// sword up to that level are both owned.
						if(Utility.Contains(GameDirector.instance.userModel.GetPurchasedArmorUpgradeID(), GameDirector.instance.networkManager.metaManager.GetLatestUpgradeForHeroIdBelowLevelInclusive(i, GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight(), UpgradeType.ArmorUpgrade).upgradeId) &&
						   Utility.Contains(GameDirector.instance.userModel.GetPurchasedSwordUpgradeID(), GameDirector.instance.networkManager.metaManager.GetLatestUpgradeForHeroIdBelowLevelInclusive(i, GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight(), UpgradeType.SwordUpgrade).upgradeId)) {
							swordPremiumArmorUpgrade = true;
						}
						if(Utility.Contains(GameDirector.instance.userModel.GetPurchasedSwordUpgradeID(), GameDirector.instance.networkManager.metaManager.GetLatestUpgradeForHeroIdBelowLevelInclusive(i, GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight(), UpgradeType.SwordUpgrade).upgradeId) &&
						   Utility.Contains(GameDirector.instance.userModel.GetPurchasedArmorUpgradeID(), GameDirector.instance.networkManager.metaManager.GetLatestUpgradeForHeroIdBelowLevelInclusive(i, GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight(), UpgradeType.ArmorUpgrade).upgradeId)) {
							swordPremiumArmorUpgrade = true;
						}
					}
					// The coins reported already include this win's reward, since SetCoins ran
					// above.
					GameDirector.instance.apsalarEvents.LevelCleared(attemptsCount, GameDirector.instance.userModel.GetCoins(), GameDirector.instance.userModel.GetCrystals(), swordArmorUpgrade, swordPremiumArmorUpgrade, 
					                                                 GameDirector.instance.networkManager.metaManager.GetPercentageOfPurchasedPremiumBelowLevelInclusive(GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight()), 
					                                                 GameDirector.instance.networkManager.metaManager.GetPercentageOfPurchasedBelowLevelInclusive(GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight()));
				}
			}
	}

	public void PostShowArmoryDirection() {
		GameDirector.instance.loadInventory = true;
		GameDirector.instance.LoadLevel ("Map");
	}

	/// <summary>
	/// gameOver makes this run once per game. On level 6, while the Inventory tutorial is
	/// unfinished and the current hero's equipped sword is none of ids 102, 155 and 105, the armory
	/// hint dialog opens instead of the lose popup.
	/// </summary>
	public override void ShowLoseScreen(){
		if(!gameOver){ 
			gameOver = true;
            if(GameDirector.instance.currentLevel==6){
                if(!GameDirector.instance.userModel.GetTutorialCompleted(TutorialsEnum.Inventory) && GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[GameDirector.instance.currentHero]!=102 && GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[GameDirector.instance.currentHero]!=155 && GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[GameDirector.instance.currentHero]!=105){
                IntroTutorialDialog dialogScript = ActivateMaster ();
                dialogScript.ShowArmoryDirection ();
            

            }
            else {
                // Instantiate names copies "<prefab name>(Clone)", and this Find check keeps a
                // second lose popup from opening while one is active.
                if(GameObject.Find("LosePopUp(Clone)")==null) {
           
            GameObject loseScreenClone=(GameObject)(GameObject.Instantiate(GameScenePrefabs.instance.LosePopup, new Vector3(0f,0f,0f), Quaternion.identity));
            }
            }
            }
            else
            {
                if(GameObject.Find("LosePopUp(Clone)")==null) {
           
				GameObject loseScreenClone=(GameObject)(GameObject.Instantiate(GameScenePrefabs.instance.LosePopup, new Vector3(0f,0f,0f), Quaternion.identity));
        }
                
            }
            if (GameDirector.instance.currentLevel == GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight()) {
				// A loss stores the enemies' remaining health fraction negated, so 40 left of 200
				// in total stores -0.2, whereas ShowWinScreen stores the hero's health fraction.
				float levelExperience = -(combatManager.SumAllEnemiesAllWavesCurrentHealth() / combatManager.SumAllEnemiesAllWavesTotalHealth());
                Debug.Log("levelExperience "+levelExperience);
				GameDirector.instance.userModel.SetCurrentLevelExperience(levelExperience);
			}
		}
	}
    /// <summary>
    /// Asks for confirmation. OK calls quitPopupOkClicked, and both other callbacks call
    /// quitPopupCancelClicked, each by method name on this gameObject.
    /// </summary>
    public override void ContinueButton()
    {
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgamePopupWindow);
        GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(gameObject,"quitPopupOkClicked", "quitPopupCancelClicked", "quitPopupCancelClicked" ), "Do you wish to quit this game?", "QUIT GAME", "YES", "NO", 2, true);
	}
	/// <summary>
	/// Closes the popup before leaving for Map.
	/// </summary>
	public void quitPopupOkClicked() {
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		GenericPopupController.instance.PopupComplete();
		GameDirector.instance.LoadLevel ("Map");
	}
	
	public void quitPopupCancelClicked() {
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		GenericPopupController.instance.PopupComplete();
	}
	
	/// <summary>
	/// Unlike ContinueButton, pausing leaves for Map at once with no confirmation.
	/// </summary>
	public override void OnPause() {
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		GameDirector.instance.LoadLevel ("Map");
	}
    /// <summary>
    /// Reloads the current scene by its name.
    /// </summary>
    public override void TryAgainButton()
    {
        GameDirector.instance.LoadLevel(Application.loadedLevelName);
    }
}
