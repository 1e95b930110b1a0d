/*
 * Runs the training-mode enemy turn and wave transition on top of the base combat manager.
 * EnemyAttack is called repeatedly: each call starts the next enemy's attack and registers
 * EnemyAttack by name as that enemy's animation callback, so the enemies in the current wave
 * attack one after another. Once every enemy has attacked, it recalculates stuns and misses,
 * updates blockers, re-enables board touch and ends the turn. MoveToNextWave scrolls the board and
 * enemies left and schedules the hero and next-wave setup to run once that scroll finishes.
 */
using UnityEngine;

public class CombatManagerTraining : CombatManager
{
	
	public override void EnemyAttack ()
	{
		// The counter is incremented before indexing, so it counts enemies already started and the
		// current one is at index counter - 1. With 3 enemies, calls 1 to 3 attack indices 0 to 2,
		// and the fourth call takes the else branch.
		if (this.CurrentAttackingEnemy < this.LevelWaves [this.CurrentWaveIndex].Enemies.Count) {		
			CurrentAttackingEnemy++;			
			LevelWaves [CurrentWaveIndex].Enemies [CurrentAttackingEnemy - 1].SetAnimationCallback (new CallBackObject (this.gameObject, "EnemyAttack", null));
			LevelWaves [CurrentWaveIndex].Enemies [CurrentAttackingEnemy - 1].Attack ();
		} else {		
			// Change turn		
			if (transparentOverlay.activeSelf)
				HideGreyoutBoard ();
						
			CalculateTestData ();
			CalculateStunsAndMisses ();
			BoardOperations.instance.blockersManager.updateBlockers ();
			BoardOperations.instance.IsBoardTouchEnabled = true;
			GameDirector.instance.GetManager ().TurnComplete ();
		}		
	}

	public override void MoveToNextWave ()
	{
		// The same 4.3 value is the scroll distance and the duration, so the board moves at a
		// constant one unit per second under the linear ease set below.
		float moveTilesDuration = 4.3f;
		GameObject gTileSheet = GameObject.Find ("Frame").transform.FindChild ("Background").transform.FindChild ("Top").gameObject;
		GameObject gEnemiesSheet = GameObject.Find ("Enemies");
		iTween.Defaults.easeType = iTween.EaseType.linear;
		iTween.MoveBy (gTileSheet, new Vector3 (-4.3f, 0, 0), moveTilesDuration);
		iTween.MoveBy (gEnemiesSheet, new Vector3 (-4.3f, 0, 0), moveTilesDuration);						
		Invoke ("WalkToNextWave", 0.2f);
		this.Hero.Invoke ("SetIdle", moveTilesDuration);				
		// Delayed by the full scroll duration so wave setup starts only after the tiles and
		// enemies have finished moving.
		Invoke ("PrepareForNextWave", moveTilesDuration);
	}
	
}
