/*
 * Runs the training level as a scripted tutorial on top of GameManager. Setup spawns the tutorial
 * prefab and starts a cutscene coroutine that walks the hero in, then scrolls top and enemyHero
 * left and uses Invoke to reach StopNearMaster; IntroAnimationsComplete starts a second scroll
 * that ends in StopNearEnemy, which shows the columns and the first match tutorial. SkipCutScene
 * jumps to that same point by cancelling the pending coroutine and invokes by name. TurnComplete
 * picks a dialog from the move counter and the hero's popping sequence, and the Post callbacks
 * hide the dialog, record completion and start the next step.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrainingManager : GameManager
{
	void Update() {
	}

	override protected void Initialize ()
	{
		// The prefab is parented under top, so it scrolls along with top during the cutscene
		// moves.
		GameObject tutPrefab = Instantiate (GameScenePrefabs.instance.tutorialPrefab)as GameObject;
		tutPrefab.transform.parent = top.transform;
		tutPrefab.transform.localPosition = new Vector3(0, .112f, 0);
				
		//move tree away
		enemyHero.transform.position = new Vector3(enemyHero.transform.position.x + 5, enemyHero.transform.position.y, enemyHero.transform.position.z);
		InitialCutScene ();
		
		//hide banner buttons
		GameObject.Find("WavesUI").SetActive(false);

		//handles incompleted tutorial on replay
		if(GameDirector.instance.userModel.GetLevelsUnlocked() < 1) {
			GameDirector.instance.userModel.SetTrainingTutorialsIncompleted();
		}

		backgroundMusic = SoundFxManager.instance.PlayMusic(SoundFxManager.instance.trainingMusic2);
	}

	public override void Tapped (GameObject pickedObject)
	{
		// Null picks and every object not named TutorialCollider are ignored; the tap is handed to
		// the IntroTutorialDialog on the collider's sibling named Dialog.
		if(pickedObject != null && pickedObject.name == "TutorialCollider") {
			
			SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameButtonClick);
			pickedObject.transform.parent.FindChild("Dialog").gameObject.GetComponent<IntroTutorialDialog>().tapped = true;
		}
	}
	
	override protected void InitialCutScene ()
	{		
		// Started by string name so SkipCutScene can stop it with StopCoroutine of the same
		// string, which only works for coroutines started this way.
		StartCoroutine ("InitialCutSceneCoroutine");
	}

	override public void PowerupUI(){}
	
	System.Collections.IEnumerator InitialCutSceneCoroutine ()
	{	
		// Polls once per frame until the combat manager has a Hero to animate.
		while(GameDirector.instance.GetManager().combatManager.Hero == null) {
			
			//wait until is not null
			yield return null;
		}

		combatManager.Hero.lwf.PlayClip ("Walk");
		float cutSceneTime = 2.5f;
		// The hero walks right by HERO_INITIAL_XDISTANCE over 3 seconds, and the following
		// 3-second wait matches that tween's length.
		iTween.MoveBy (combatManager.Hero.gameObject, iTween.Hash ("amount", new Vector3(GameDirector.instance.gameConstants.HERO_INITIAL_XDISTANCE,0,0), "time", 3f, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds (3f);
		
		// Sets iTween's global default, so this and every later MoveBy without its own ease type
		// is linear.
		iTween.Defaults.easeType = iTween.EaseType.linear;
		
		// cutSceneTime is both distance and duration: top and enemyHero move 2.5 units left in 2.5
		// seconds, and StopNearMaster fires as the tweens end.
		iTween.MoveBy (top, new Vector3 (-cutSceneTime, 0, 0), cutSceneTime);
		iTween.MoveBy (enemyHero, new Vector3 (-cutSceneTime, 0, 0), cutSceneTime);
		Invoke ("StopNearMaster", cutSceneTime);

	}
	
	void StopNearMaster ()
	{
		GameDirector.instance.GetManager().combatManager.Hero.SetIdle ();
		
		ShowDialogs ();
	}

	void ShowDialogs ()
	{

		IntroTutorialDialog dialog = ActivateMaster ();
		dialog.ShowAvatarAndCallout ();
	}

	override public void IntroAnimationsComplete ()
	{

		HideTutorialIntro ();
		MoveHeroTowardsEnemy ();

	}

	void MoveHeroTowardsEnemy ()
	{
		// Same scheme as the first scroll: 5.5 units left over 5.5 seconds, with StopNearEnemy
		// invoked when the move ends.
		float cutSceneTime = 5.5f;
		
		iTween.Defaults.easeType = iTween.EaseType.linear;
		iTween.MoveBy (top, new Vector3 (-cutSceneTime, 0, 0), cutSceneTime);
		iTween.MoveBy (enemyHero, new Vector3 (-cutSceneTime, 0, 0), cutSceneTime);
		GameDirector.instance.GetManager().combatManager.Hero.lwf.PlayClip ("Walk");
		Invoke ("StopNearEnemy", cutSceneTime);
	}

	void StopNearEnemy ()
	{
		GameDirector.instance.GetManager().combatManager.Hero.SetIdle ();
		DisplayColumns();
		StartCoroutine ("ShowMatch3TutorialCoroutine");
		
		HideSkip();
	}
	
	public void SkipCutScene ()
	{
		GameDirector.instance.GetManager().combatManager.Hero.SetIdle ();
		// Snaps top and enemyHero to fixed world positions and stops their tweens instead of
		// letting the scroll finish.
		enemyHero.transform.position = new Vector3(3.608f, 1.87f, -11.5775f);
		top.transform.position = new Vector3(0.71f, 3.77f, -10.5f);

		iTween.Stop(top);
		iTween.Stop(enemyHero);

		// Cancelling both invokes and the coroutine keeps the normal path from later showing
		// dialogs or starting a second match-3 coroutine.
		CancelInvoke("StopNearMaster");
		StopCoroutine("InitialCutSceneCoroutine");
		CancelInvoke("StopNearEnemy");

		// Hide the current selected dialog 
		HideTutorialIntro();

		DisplayColumns();
		StartCoroutine ("ShowMatch3TutorialCoroutine");
		HideSkip();
	}


	private void HideSkip(){
		// GameObject.Find only finds active objects, so once the panel is hidden later calls do
		// nothing.
		if(GameObject.Find ("PanelSkip")) {
			GameObject.Find ("PanelSkip").SetActive(false);
		}
	}

	override public void CreateChallenge ()
	{ }

	override public void TurnComplete ()
	{
		// Moves 1, 2 and 3 map to the scripted match-3, match-4 and burst steps; other moves fall
		// through to the checks below.
		if (BoardOperations.instance.difficultyManager.moves == 1) {
			IntroTutorialDialog dialog = ActivateMaster ();
			dialog.Match3Complete ();
		} else if (BoardOperations.instance.difficultyManager.moves == 2) {
			IntroTutorialDialog dialog = ActivateMaster ();
			dialog.Match4Complete ();
		} else if (BoardOperations.instance.difficultyManager.moves == 3) { // burst tutorial
			IntroTutorialDialog dialog = ActivateMaster ();
			dialog.Match4BurstComplete ();
		}  // check if 3rd matching happen in the start of the tutorial
		else if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.Match3Reiterate) &&
				combatManager.Hero.itemPoppingSequence.Count >= 1 && combatManager.Hero.itemPoppingSequence [0].Count >= 1 && combatManager.Hero.itemPoppingSequence [0] [0].count >= 3
				&& combatManager.Hero.itemPoppingSequence [0] [0].count != 4 && combatManager.Hero.itemPoppingSequence [0] [0].count != 5) {
			IntroTutorialDialog dialog = ActivateMaster ();
			dialog.Match3ReiterateComplete ();
		}  // check if 4th matching happen in the start of the tutorial
		else if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.Match4Reiterate) &&
			combatManager.Hero.itemPoppingSequence.Count >= 1 && combatManager.Hero.itemPoppingSequence [0].Count >= 1 && combatManager.Hero.itemPoppingSequence [0] [0].count >= 4
			&& combatManager.Hero.itemPoppingSequence [0] [0].count != 5) {
			IntroTutorialDialog dialog = ActivateMaster ();
			dialog.Match4ReiterateComplete ();
		} //Check if the has finished the tutorial and they still failed to do 4 matching right after the swap and turn - the dialogue
		  // show only three times to the player. On movement number 8, 11 and 14
		else if (!GameDirector.instance.userModel.GetTutorialCompleted (TutorialsEnum.Match4Reiterate)) {
			if (BoardOperations.instance.difficultyManager.moves == 8 || BoardOperations.instance.difficultyManager.moves == 11 || BoardOperations.instance.difficultyManager.moves == 14) {
				IntroTutorialDialog dialog = ActivateMaster ();
				dialog.RemindMatch4 ();
			}
		}
	}
	
	public void PostMatch3AnimationsComplete ()
	{
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted(TutorialsEnum.Match3);

		// Completing match-3 starts the match-4 step, which in turn leads to the burst step,
		// forming the scripted chain.
		StartCoroutine ("ShowMatch4TutorialCoroutine");
	}

	public void PostRemindMatch4() {
		HideTutorialIntro ();
	}
	
	public void PostMatch3ReiterateAnimationsComplete ()
	{
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted(TutorialsEnum.Match3Reiterate);
	}
	public void PostMatch4ReiterateAnimationsComplete ()
	{
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted(TutorialsEnum.Match4Reiterate);
		combatManager.MoveToNextWave(); //update the AI - in case the player accidentally skipped the middle tutorial
		
		// The health bar's z is set to 0, then it slides to x 5.248 over 1 second;
		// CallHealthbarTutorial is invoked after the same 1 second, when the slide ends.
		GameObject enemyHealthbar = GameObject.Find("UI Root (2D)").transform.FindChild("Camera").FindChild("PanelGameUI").FindChild("EnemyHealthbar").gameObject;
		enemyHealthbar.transform.position = new Vector3(enemyHealthbar.transform.position.x,enemyHealthbar.transform.position.y,0);

		iTween.MoveTo(enemyHealthbar,new Vector3(5.248f,enemyHealthbar.transform.position.y,0),1f);
		Invoke("CallHealthbarTutorial",1f);
	}
	
	void CallHealthbarTutorial () 
	{	
		GameObject.Find("UI Root (2D)").GetComponent<GameUIAnimations>().AnimateEnemyHealthBar();
		IntroTutorialDialog dialog = ActivateMaster ();
		dialog.ShowHealthbarTutorial();
	}
	
	public void HealthbarTutorialComplete ()
	{
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted(TutorialsEnum.Healthbar);
	}
	
	public void PostMatch4AnimationsComplete ()
	{
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted(TutorialsEnum.Match4);

		StartCoroutine ("ShowMatch4BurstTutorialCorountine");
	}

	public void PostMatch4BurstAnimationsComplete ()
	{
		HideTutorialIntro ();
		GameDirector.instance.userModel.SetTutorialCompleted(TutorialsEnum.Match4Burst);
	}
	
	public System.Collections.IEnumerator ShowMatch4BurstTutorialCorountine ()
	{
		// Points the tutorial at the objects at indices 5 and 6 of column 3; the match-4 step uses
		// 4 and 5, and the match-3 step uses 2 and 1.
		ShowTutorial (((PlayingObject) ColumnsManager.instance.gameColumns [3].playingObjectsScriptList [5]).gameObject, ((PlayingObject) ColumnsManager.instance.gameColumns [3].playingObjectsScriptList [6]).gameObject);
		yield return null;
	}
	
	public System.Collections.IEnumerator ShowMatch4TutorialCoroutine ()
	{
		ShowTutorial (((PlayingObject) ColumnsManager.instance.gameColumns [3].playingObjectsScriptList [4]).gameObject, ((PlayingObject) ColumnsManager.instance.gameColumns [3].playingObjectsScriptList [5]).gameObject);
		yield return null;
	}
	
	public System.Collections.IEnumerator ShowMatch3TutorialCoroutine ()
	{	
		// Checks every 0.05 seconds until the columns are filled, so the indexed objects exist
		// before ShowTutorial reads them.
		while(!ColumnsManager.instance.ColumnPopulationDone) {
			yield return new WaitForSeconds(0.05f);
		}
		ShowTutorial (((PlayingObject)ColumnsManager.instance.gameColumns [3].playingObjectsScriptList[2]).gameObject,((PlayingObject)ColumnsManager.instance.gameColumns [3].playingObjectsScriptList[1]).gameObject);
		yield return null;
	}
	
	public override void AddScore ()
	{
		// Each call adds the manager's current totalDamage to the running score.
		score += GameDirector.instance.GetManager().totalDamage;
	}
		
	public override void ShowWinScreen ()
	{
		// Unlocks only when the unlocked count equals currentLevel, so replaying an earlier level
		// doesn't raise it; for example, with 0 unlocked and level 0 it becomes 1.
		if(GameDirector.instance.userModel.GetLevelsUnlocked() == GameDirector.instance.currentLevel) {
			GameDirector.instance.userModel.SetLevelsUnlocked(GameDirector.instance.userModel.GetLevelsUnlocked() +1);
		}
		
		//lock touch
		GameObject colliders = (GameObject)Instantiate (GameScenePrefabs.instance.colliderObstructor, new Vector3 (0, 0.3f, -11.5f), Quaternion.identity);
		colliders.GetComponent<MeshRenderer>().enabled = false;
			
		GameObject win = (GameObject)Instantiate (GameScenePrefabs.instance.TrainingWinPopup, Vector3.zero, Quaternion.identity);
	}
	
	public override void ShowLoseScreen ()
	{
		// The gameOver flag makes the obstructor and the lose panel appear once, however often
		// this is called.
		if(!gameOver) {
			gameOver = true;
			GameObject colliders = (GameObject)Instantiate (GameScenePrefabs.instance.colliderObstructor, new Vector3 (0, 0.3f, -11.5f), Quaternion.identity);
			colliders.GetComponent<MeshRenderer>().enabled = false;
			GameObject obj = GameObject.Find ("UI Root (2D)").transform.FindChild("Camera").FindChild("PanelLose").gameObject;
			obj.SetActive (true);
		}
	}
	
	public override void ContinueButton ()
	{
		// Level and mode are set before loading the Map scene so the map starts from level 1 in
		// single mode.
		GameDirector.instance.currentLevel = 1; 
		GameDirector.instance.playingMode = PlayingMode.Single;
		GameDirector.instance.LoadLevel("Map");
	}
	
	public override void OnPause ()
	{
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameButtonClick);
		GameDirector.instance.LoadLevel ("Map");
	}
	
	public override void TryAgainButton ()
	{
		// Retrying reloads the current scene by its name.
		GameDirector.instance.LoadLevel (Application.loadedLevelName);
	}
}
