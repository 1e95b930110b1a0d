/*
 * Places and clears blocker states on board pegs: a disabled peg, a swap of two pegs, a haunted
 * peg and a thugged peg. Each public entry scans ColumnsManager's columns for a qualifying cell.
 * It then acts on the peg that BoardOperations holds as its current disable/thug or swap/haunt
 * target, once that target is found not already blocked. Disable, haunt and swap run as coroutines
 * chained with Invoke: board touch is switched off, an optional boss spell effect plays, the peg
 * is tweened out, changed and tweened back, and touch is switched on at the end. Haunted and
 * thugged pegs are recorded with a move counter that updateBlockers counts down; on expiry it
 * restores the peg, and an expired thug also throws a fireball that hurts the hero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlockersManager : MonoBehaviour {

	public bool BlockersAddingPermission = true;
	/// <summary>
	/// Haunt records, each holding its peg and its moves left. RunHauntPegAnimationCoroutine adds
	/// to it, and updateBlockers counts it down and prunes it. It is created in Start, so no haunt
	/// may be added or counted before Start has run.
	/// </summary>
	private List<BlockerInfo> hauntedPegs;
	/// <summary>
	/// Thug records, added by thugPeg(int,int) and handled in updateBlockers the same way as
	/// hauntedPegs, also created in Start.
	/// </summary>
	private List<BlockerInfo> thuggedPegs;
	/// <summary>
	/// swapPeg1 and swapPeg2 hold the two pegs of the current swap. moveObjectsBack reads
	/// them after the swap coroutine has ended.
	/// </summary>
	private PlayingObject swapPeg1;
	private PlayingObject swapPeg2;
	// Use this for initialization
	void Start () {
		hauntedPegs = new List<BlockerInfo> ();
		thuggedPegs = new List<BlockerInfo>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// The disable, haunt and swap sequences clear this flag first and set it again only through
	/// EnableTouchOnBoard at their end, so the player cannot move pegs while one is being changed.
	/// </summary>
	void DisableTouchOnBoard()
	{
		BoardOperations.instance.IsBoardTouchEnabled = false;
	}
	
	void EnableTouchOnBoard()
	{
		BoardOperations.instance.IsBoardTouchEnabled = true;
	}
	
	/// <summary>
	/// A peg counts as blocked if it already carries any of the three blocker types; the per-cell
	/// methods further require ObjectType.None before they act.
	/// </summary>
	bool isAlreadyBlocked(PlayingObject playingObject)
	{
		if(playingObject.objectType.Equals(ObjectType.Disabled) || playingObject.objectType.Equals(ObjectType.Haunted) || playingObject.objectType.Equals(ObjectType.Thugged))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Public entry for the disable blocker; returns whether the scan in disablePeg accepted a
	/// target.
	/// </summary>
	public bool randomlyDisablePeg()
	{
		return disablePeg();
	}
	
	private bool disablePeg ()
	{
		bool foundPeg = false;
		for (int j=0; j<ColumnsManager.instance.gameColumns.Length; j++) {
			for (int i = 0; i < ColumnsManager.instance.gameColumns [j].playingObjectsScriptList.Count; i++) {
				// The cell only gates the search. The peg disabled is always
				// BoardOperations.PlayingObjectToDisableOrThug, so the scan succeeds when some
				// board peg is in a generic match and that target is set and unblocked. The first
				// passing cell ends the scan.
				if (ColumnsManager.instance.gameColumns [j].playingObjectsScriptList [i] != null && ((PlayingObject)ColumnsManager.instance.gameColumns [j].playingObjectsScriptList [i]).CheckIfInSomeMatch (MatchType.MatchGeneric) && BoardOperations.instance.PlayingObjectToDisableOrThug != null && ! isAlreadyBlocked (BoardOperations.instance.PlayingObjectToDisableOrThug)) {
					Debug.Log ("Peg To Disable Found");
					// The result of this call is not looked at: true is returned once the scan
					// condition holds, even if the target is not of type None.
					disablePeg (BoardOperations.instance.PlayingObjectToDisableOrThug.indexInColumn, BoardOperations.instance.PlayingObjectToDisableOrThug.myColumnScript.columnIndex);
					foundPeg = true;
					return foundPeg;

				}
			}
		}
		Debug.Log ("Peg To Disable Not Found");
		return foundPeg;
	}
	
	/// <summary>
	/// Looks the peg up by column and row in ColumnsManager. Only a peg of type None starts the
	/// animation; a null column, a null slot or another type gives false with nothing changed.
	/// </summary>
	private bool disablePeg(int rowIndex,int colIndex)
	{
		if(ColumnsManager.instance.gameColumns [colIndex] == null)
		{
			return false;	
		}
		if(ColumnsManager.instance.gameColumns [colIndex].playingObjectsScriptList[rowIndex] == null)
		{
			return false;	
		}
		PlayingObject peg = (PlayingObject)ColumnsManager.instance.gameColumns [colIndex].playingObjectsScriptList[rowIndex];
		if(peg.objectType == ObjectType.None)
		{
			StartCoroutine(StartDisablePegAnimation(peg));
			return true;	
		}
		return false;
	}
	
	/// <summary>
	/// First stage of disabling: touch goes off, then, when the combat manager reports a
	/// boss-placed blocker, the boss spell effect flies onto the peg before the peg is brought
	/// forward.
	/// </summary>
	private IEnumerator StartDisablePegAnimation(PlayingObject currentPeg)
	{
		DisableTouchOnBoard();
		// The bool result picks whether the spell effect plays; when it is false the peg moves at
		// once.
		if(GameDirector.instance.GetManager().combatManager.PlaceBlockerByBoss(5.35f))
		{
			Debug.Log("BossIsGatheringForce");
			yield return new WaitForSeconds(0.45f);
			GameObject BossSpellRadiations=GameObject.Find("BossSpellRadiations");
			// The effect object may exist only after the boss starts casting, so Find is retried
			// once per frame until it returns it.
			while(BossSpellRadiations==null)
			{
				BossSpellRadiations=GameObject.Find("BossSpellRadiations");
				yield return null;
			}
			yield return new WaitForSeconds(0.95f);
			
			// Parenting to the peg makes the local target (0,0,-1) in the tween hash land just in
			// front of that peg.
			BossSpellRadiations.transform.parent = currentPeg.transform;
			Hashtable moveHashTable=new Hashtable();
			moveHashTable.Add("time",0.65f);
			moveHashTable.Add("islocal",true);
			moveHashTable.Add("position",new Vector3(0,0,-1));
			moveHashTable.Add("easetype",iTween.EaseType.easeInCubic);
			iTween.MoveTo(BossSpellRadiations,moveHashTable);
			yield return new WaitForSeconds(0.95f);
			
			// After the 0.95 s wait the 0.65 s tween has ended; the tween is stopped and the
			// effect hidden, not destroyed.
			iTween.Stop(BossSpellRadiations);
			BossSpellRadiations.SetActive(false);
		}
		
		BringPegToCenter(currentPeg);
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.makeDisablePeg);
		yield return null;
	}
	
	/// <summary>
	/// Tweens the peg to an enlarged spot and schedules RunDisablePegAnimation for when the tween
	/// ends. Move, scale to 2.5 and delay all use BLOCKER_SWAPPING_TIME/6, so with a value of 3
	/// each takes 0.5 s.
	/// </summary>
	public void BringPegToCenter(PlayingObject PegToMove)
	{
		Hashtable moveHashTable=new Hashtable();
		moveHashTable.Add("time",GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)6);
		moveHashTable.Add("islocal",true);
		// The x offset is columnIndex - 2.5 in local space, e.g. column 0 gives -2.5 and column 4
		// gives 1.5; y -3 and z -1 are fixed.
		moveHashTable.Add("position",new Vector3((float)PegToMove.myColumnScript.columnIndex-2.5f,-3,-1));
		iTween.MoveTo(PegToMove.gameObject,moveHashTable);
		iTween.ScaleTo(PegToMove.gameObject,new Vector3(2.5f,2.5f,1),GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)6);
		// Invoke finds the method by name, so renaming RunDisablePegAnimation breaks this chain
		// without a compile error.
		Invoke("RunDisablePegAnimation",GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)6);
	}
	
	public void RunDisablePegAnimation()
	{
		StartCoroutine(RunDisablePegAnimationCoroutine());
	}
	
	/// <summary>
	/// Works on PlayingObjectToDisableOrThug as read now, not on the peg passed to
	/// BringPegToCenter, so that target must stay the same until BringPegToBoard has used it.
	/// </summary>
	private IEnumerator RunDisablePegAnimationCoroutine()
	{
		PlayingObject PegToDisable=BoardOperations.instance.PlayingObjectToDisableOrThug;
		yield return new WaitForSeconds(0.3f);
		// Both effects are parented to the peg at local z -1, so they follow it back to the board.
		GameObject DisableBlockerStartingEffect=(GameObject)Instantiate(GameScenePrefabs.instance.DisableBlockerStartingEffect,new Vector3(0,0,0),Quaternion.Euler(0,0,0));
		DisableBlockerStartingEffect.transform.parent=PegToDisable.transform;
		DisableBlockerStartingEffect.transform.localPosition = new Vector3(0, 0, -1);
		
		GameObject DisableBlockerIntermediateEffect=(GameObject)Instantiate(GameScenePrefabs.instance.DisableBlockerIntermediateEffect,new Vector3(0,0,0),Quaternion.Euler(0,0,0));
		DisableBlockerIntermediateEffect.transform.parent=PegToDisable.transform;
		DisableBlockerIntermediateEffect.transform.localPosition = new Vector3(0, 0, -1);
		
		yield return new WaitForSeconds(1.25f);
		
		//update object state
		string spriteName=PegToDisable.transform.GetComponentInChildren<SpriteRenderer> ().sprite.name;
		PegToDisable.objectType = ObjectType.Disabled;
		// The sprite's name must begin with a digit from 1 up, which picks the matching disabled
		// sprite: a name starting with 3 selects disabledSprites[2]. A name not starting with a
		// digit makes int.Parse throw.
		PegToDisable.transform.GetComponentInChildren<SpriteRenderer> ().sprite = GameScenePrefabs.instance.disabledSprites [int.Parse(spriteName[0].ToString())-1];
		
		yield return new WaitForSeconds(0.65f);
		Invoke("BringPegToBoard",GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)30);
		// BringPegToBoard runs BLOCKER_SWAPPING_TIME/30 after this point, and its tween and touch
		// re-enable take a further /6. The wait covers both (3 s gives 0.1 + 0.5 = 0.6 s), so the
		// tutorial opens once the peg is back.
		yield return new WaitForSeconds(GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)30 + GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)6);
		
		// The intro dialog appears only while the disable tutorial is not marked completed in the
		// user model.
		if(!GameDirector.instance.userModel.GetTutorialCompleted(TutorialsEnum.BlockerDisablePegIntro))
		{
			IntroTutorialDialog dialogScript=GameDirector.instance.gameManager.ActivateMaster();
			dialogScript.BlockerDisablePegIntro();
		}
		yield return null;
	}
	
	/// <summary>
	/// Returns the target peg to its slot. Local y is minus its row index, so row 3 goes to
	/// (0,-3,0), and scale goes back to 0.9. Touch is re-enabled after the same /6 tween time.
	/// </summary>
	public void BringPegToBoard()
	{
		PlayingObject PegToDisable=BoardOperations.instance.PlayingObjectToDisableOrThug;
		Hashtable moveHashTable=new Hashtable();
		moveHashTable.Add("time",GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)6);
		moveHashTable.Add("islocal",true);
		moveHashTable.Add("position",new Vector3(0,(float)-PegToDisable.indexInColumn,0));
		iTween.MoveTo(PegToDisable.gameObject,moveHashTable);
		iTween.ScaleTo(PegToDisable.gameObject,new Vector3(0.9f,0.9f,1),GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)6);
		Invoke("EnableTouchOnBoard",GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)6);
	}
	
	
	
	/// <summary>
	/// Public entry for the swap blocker; returns whether a valid pair was found and the swap
	/// started.
	/// </summary>
	public bool randomlySwapPegs(int n)
	{
		return swapPegs();
	}
	
	private bool swapPegs ()
	{
		int col1 = 0, row1 = 0, col2 = 0, row2 = 0;
		// The first peg is sought in the left half of the columns and the second in the right
		// half. With 7 columns, Length/2 is 3, so j runs 0 to 2 and k runs from 6 down to 3.
		for (int j=0; j<ColumnsManager.instance.gameColumns.Length/2; j++) {
			for (int i = 0; i < ColumnsManager.instance.gameColumns [j].playingObjectsScriptList.Count; i++) {
				if (ColumnsManager.instance.gameColumns [j].playingObjectsScriptList [i] != null && ((PlayingObject)ColumnsManager.instance.gameColumns [j].playingObjectsScriptList [i]).CheckIfInSomeMatch (MatchType.MatchGeneric) && BoardOperations.instance.PlayingObjectToSwapOrHaunt != null && ! isAlreadyBlocked (BoardOperations.instance.PlayingObjectToSwapOrHaunt)) {
					// Each accepted cell records the current swap/haunt target as the first peg;
					// swapPeg1 is overwritten later by swapPegs(int,int,int,int).
					swapPeg1=BoardOperations.instance.PlayingObjectToSwapOrHaunt;
					row1 = swapPeg1.indexInColumn;
					col1 = swapPeg1.myColumnScript.columnIndex;
					for (int k=ColumnsManager.instance.gameColumns.Length-1; k>=ColumnsManager.instance.gameColumns.Length/2; k--) {
						for (int l = 0; l < ColumnsManager.instance.gameColumns [k].playingObjectsScriptList.Count; l++) {
							if (ColumnsManager.instance.gameColumns [k].playingObjectsScriptList [l] != null && ((PlayingObject)ColumnsManager.instance.gameColumns [k].playingObjectsScriptList [l]).CheckIfInSomeMatch (MatchType.MatchGeneric) && BoardOperations.instance.PlayingObjectToSwapOrHaunt != null && ! isAlreadyBlocked (BoardOperations.instance.PlayingObjectToSwapOrHaunt)) {
								// The second peg must sit at a different cell and carry a
								// different object name from the first. Both pegs are read from
								// PlayingObjectToSwapOrHaunt at the moment of each check.
								if (row1 != BoardOperations.instance.PlayingObjectToSwapOrHaunt.indexInColumn || col1 != BoardOperations.instance.PlayingObjectToSwapOrHaunt.myColumnScript.columnIndex) {
									if (swapPeg1.name != BoardOperations.instance.PlayingObjectToSwapOrHaunt.name) {
										swapPeg2=BoardOperations.instance.PlayingObjectToSwapOrHaunt;
										row2 = swapPeg2.indexInColumn;
										col2 = swapPeg2.myColumnScript.columnIndex;
										// A pair is kept only if the trial swap in isSwapValid
										// makes no burst. The first kept pair is swapped and the
										// whole scan stops.
										if(isSwapValid(col1,row1,col2,row2))
										{
											Debug.Log ("Peg To Swap Found ::: j = " + j + " : i = " + i + " : k = " + k + " : l = " + l);
											swapPegs (col1, row1, col2, row2);
											return true;//bool temp value to stop iteration
										}
									}
								}
							}
						}
					}
				}
			}
		}
		Debug.Log ("Peg To Swap Not Found");
		return false;
	}
	
	/// <summary>
	/// Tests a swap by doing it on the live board and undoing it: parents, row indexes, column
	/// scripts and list slots are exchanged, neighbours rebuilt and both pegs checked for a
	/// 3-burst. The same steps then restore the board. A null column or slot gives false before
	/// anything is touched.
	/// </summary>
	private bool isSwapValid(int col1, int row1, int col2, int row2)
	{
		bool swapIsValid=false;
		if(ColumnsManager.instance.gameColumns [col1] == null)
		{
			return false;	
		}
		if(ColumnsManager.instance.gameColumns [col1].playingObjectsScriptList[row1] == null)
		{
			return false;	
		}
		if(ColumnsManager.instance.gameColumns [col2] == null)
		{
			return false;	
		}
		if(ColumnsManager.instance.gameColumns [col2].playingObjectsScriptList[row2] == null)
		{
			return false;
		}
		PlayingObject po1 = (PlayingObject)ColumnsManager.instance.gameColumns [col1].playingObjectsScriptList[row1];
		PlayingObject po2 = (PlayingObject)ColumnsManager.instance.gameColumns [col2].playingObjectsScriptList[row2];
		
		GameObject tempGO = po1.transform.parent.gameObject;
		po1.transform.parent = po2.transform.parent;
		po2.transform.parent = tempGO.transform;
		int tempIndexInCol = po1.indexInColumn;
		po1.indexInColumn = po2.indexInColumn;
		po2.indexInColumn = tempIndexInCol;
		ColumnScript tempColumnScript=po1.myColumnScript;
		po1.myColumnScript=po2.myColumnScript;
		po2.myColumnScript=tempColumnScript;
		ColumnsManager.instance.gameColumns [col1].playingObjectsScriptList [row1] = po2;
		ColumnsManager.instance.gameColumns [col2].playingObjectsScriptList [row2] = po1;		
		BoardOperations.instance.AssignNeighboursForSwap ();
		// Valid only if neither peg could burst in its new place, so the swap never hands the
		// player a ready match.
		if(!po1.CheckIfCanBrustNewlyAddedExcludeNew(BurstType.Burst3Excluded) && !po2.CheckIfCanBrustNewlyAddedExcludeNew(BurstType.Burst3Excluded))
		{
			swapIsValid = true;	
		}
		
		// The slots are read again after the exchange, so po1 now holds the peg that started at
		// col2,row2; repeating the same steps below moves both back.
		po1 = (PlayingObject)ColumnsManager.instance.gameColumns [col1].playingObjectsScriptList[row1];
		po2 = (PlayingObject)ColumnsManager.instance.gameColumns [col2].playingObjectsScriptList[row2];
		
		tempGO = po1.transform.parent.gameObject;
		po1.transform.parent = po2.transform.parent;
		po2.transform.parent = tempGO.transform;
		tempIndexInCol = po1.indexInColumn;
		po1.indexInColumn = po2.indexInColumn;
		po2.indexInColumn = tempIndexInCol;
		tempColumnScript=po1.myColumnScript;
		po1.myColumnScript=po2.myColumnScript;
		po2.myColumnScript=tempColumnScript;
		ColumnsManager.instance.gameColumns [col1].playingObjectsScriptList [row1] = po2;
		ColumnsManager.instance.gameColumns [col2].playingObjectsScriptList [row2] = po1;	
		// Neighbours are rebuilt a second time so no links from the trial position remain.
		BoardOperations.instance.AssignNeighboursForSwap ();
		return swapIsValid;
	}
	
	/// <summary>
	/// Checks both slots, records the pegs in swapPeg1 and swapPeg2 for the coroutine and
	/// moveObjectsBack, and starts the animation. Board data are exchanged only near the end of
	/// that coroutine.
	/// </summary>
	private bool swapPegs(int col1,int row1,int col2,int row2)
	{	
		if(ColumnsManager.instance.gameColumns [col1] == null)
		{
			return false;	
		}
		if(ColumnsManager.instance.gameColumns [col1].playingObjectsScriptList[row1] == null)
		{
			return false;	
		}
		if(ColumnsManager.instance.gameColumns [col2] == null)
		{
			return false;	
		}
		if(ColumnsManager.instance.gameColumns [col2].playingObjectsScriptList[row2] == null)
		{
			return false;
		}
		
		PlayingObject po1 = (PlayingObject)ColumnsManager.instance.gameColumns [col1].playingObjectsScriptList[row1];
		PlayingObject po2 = (PlayingObject)ColumnsManager.instance.gameColumns [col2].playingObjectsScriptList[row2];
		swapPeg1=po1;
		swapPeg2=po2;
		StartCoroutine(StartSwapPegAnimation(po1,po2,col1,row1,col2,row2));
		return true;
	}
	
	private IEnumerator StartSwapPegAnimation(PlayingObject object1,PlayingObject object2,int col1,int row1, int col2, int row2)
	{
		DisableTouchOnBoard();
		
		// The same boss check as for disabling, with a different float argument.
		if(GameDirector.instance.GetManager().combatManager.PlaceBlockerByBoss(4.0f))
		{
			Debug.Log("BossIsGatheringForce");
			yield return new WaitForSeconds(0.45f);
			GameObject BossSpellRadiations=GameObject.Find("BossSpellRadiations");
			while(BossSpellRadiations==null)
			{
				BossSpellRadiations=GameObject.Find("BossSpellRadiations");
				yield return null;
			}
			// A second fireball effect is made as a sibling of the found one at a fixed local
			// offset, so each of the two pegs gets its own projectile.
			GameObject BossSpellRadiations2=(GameObject)Instantiate(GameScenePrefabs.instance.FireBallBossEffect,new Vector3(0,0,0),Quaternion.Euler(0,0,0));
			BossSpellRadiations2.transform.parent=BossSpellRadiations.transform.parent;
			BossSpellRadiations2.transform.localPosition = new Vector3(-0.33f, 1.95f, -2);
			BossSpellRadiations2.name="BossSpellRadiations2";
			
			yield return new WaitForSeconds(0.95f);
			
			// From here the coroutine uses swapPeg1 and swapPeg2, which swapPegs(int,int,int,int)
			// set to the same objects as object1 and object2.
			BossSpellRadiations.transform.parent = swapPeg1.transform;
			BossSpellRadiations2.transform.parent = swapPeg2.transform;
			Hashtable moveHashTable=new Hashtable();
			moveHashTable.Add("time",0.65f);
			moveHashTable.Add("islocal",true);
			moveHashTable.Add("position",new Vector3(0,0,-1));
			moveHashTable.Add("easetype",iTween.EaseType.easeInCubic);
			iTween.MoveTo(BossSpellRadiations,moveHashTable);
			iTween.MoveTo(BossSpellRadiations2,moveHashTable);
			yield return new WaitForSeconds(0.95f);

			iTween.Stop(BossSpellRadiations);
			iTween.Stop(BossSpellRadiations2);
			BossSpellRadiations.SetActive(false);
			BossSpellRadiations2.SetActive(false);
		}
		
		// iTween.Defaults is static, so this spring ease stays in force for any later tween that
		// sets no ease type of its own.
		iTween.Defaults.easeType = iTween.EaseType.spring;
		// World z -1 lifts both pegs in front of the board while they cross; moveObjectsBack sets
		// local z back to 0.
		swapPeg1.transform.position = new Vector3(swapPeg1.transform.position.x,swapPeg1.transform.position.y,-1);
		swapPeg2.transform.position = new Vector3(swapPeg2.transform.position.x,swapPeg2.transform.position.y,-1);
		iTween.ScaleTo(object1.gameObject,new Vector3(1.5f,1.5f,1),0.4f);
		iTween.ScaleTo(object2.gameObject,new Vector3(1.5f,1.5f,1),0.4f);
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.makeSwapPeg);
		yield return new WaitForSeconds(0.4f);
		
		GameObject DisableSwapStartingEffect=(GameObject)Instantiate(GameScenePrefabs.instance.DisableSwapStartingEffect,new Vector3(0,0,0),Quaternion.Euler(0,0,0));
		DisableSwapStartingEffect.transform.parent=object1.transform;
		DisableSwapStartingEffect.transform.localPosition = new Vector3(0, 0, -1);
		
		GameObject DisableSwapStartingEffect2=(GameObject)Instantiate(GameScenePrefabs.instance.DisableSwapStartingEffect,new Vector3(0,0,0),Quaternion.Euler(0,0,0));
		DisableSwapStartingEffect2.transform.parent=object2.transform;
		DisableSwapStartingEffect2.transform.localPosition = new Vector3(0, 0, -1);
		
		
		yield return new WaitForSeconds(0.15f);
		// Each peg tweens to the other's world position, captured at this moment, over 1.7 s,
		// which matches the wait below.
		iTween.MoveTo(object1.gameObject,object2.transform.position,1.7f);
		iTween.MoveTo(object2.gameObject,object1.transform.position,1.7f);
		yield return new WaitForSeconds(1.7f);
		iTween.ScaleTo(object1.gameObject,new Vector3(0.9f,0.9f,1),0.4f);
		iTween.ScaleTo(object2.gameObject,new Vector3(0.9f,0.9f,1),0.4f);
		// moveObjectsBack runs 0.4 s later, when the shrink ends; by then the data exchange below
		// has already happened.
		Invoke("moveObjectsBack",0.4f);
		
		// The same exchange as in isSwapValid, done for real after the visual move. Setting
		// Transform.parent keeps world position, so each peg stays where its tween left it but now
		// belongs to the other column.
		GameObject temp = object1.transform.parent.gameObject;
		object1.transform.parent = object2.transform.parent;
		object2.transform.parent = temp.transform;
		int tempIndexInCol = object1.indexInColumn;
		object1.indexInColumn = object2.indexInColumn;
		object2.indexInColumn = tempIndexInCol;
		ColumnScript tempColumnScript=object1.myColumnScript;
		object1.myColumnScript=object2.myColumnScript;
		object2.myColumnScript=tempColumnScript;
		ColumnsManager.instance.gameColumns [col1].playingObjectsScriptList [row1] = object2;
		ColumnsManager.instance.gameColumns [col2].playingObjectsScriptList [row2] = object1;		
		// Neighbours are rebuilt from the new slots so match checks see the swapped pegs.
		BoardOperations.instance.AssignNeighboursForSwap ();
		
		yield return null;
	}
	
	/// <summary>
	/// Drops both pegs back to local z 0 in their new columns and re-enables touch. It then shows
	/// the swap intro while that tutorial is not completed.
	/// </summary>
	void moveObjectsBack()
	{
		swapPeg1.transform.localPosition = new Vector3(swapPeg1.transform.localPosition.x,swapPeg1.transform.localPosition.y, 0);
		swapPeg2.transform.localPosition = new Vector3(swapPeg2.transform.localPosition.x,swapPeg2.transform.localPosition.y, 0);
		EnableTouchOnBoard();
		if(!GameDirector.instance.userModel.GetTutorialCompleted(TutorialsEnum.BlockerSwapPegIntro))
		{
			IntroTutorialDialog dialogScript=GameDirector.instance.gameManager.ActivateMaster();
			dialogScript.BlockerSwapPegIntro();
		}
	}
	
	
	/// <summary>
	/// Public entry for the haunt blocker; returns the scan result of hauntPeg.
	/// </summary>
	public bool randomlyHauntPeg()
	{
		return hauntPeg();
	}
	
	/// <summary>
	/// The same scan as disablePeg, acting on PlayingObjectToSwapOrHaunt instead; true is returned
	/// once the condition holds, whatever hauntPeg(int,int) returns.
	/// </summary>
	private bool hauntPeg ()
	{
		bool foundPeg = false;
		for (int j=0; j<ColumnsManager.instance.gameColumns.Length; j++) {
			for (int i = 0; i < ColumnsManager.instance.gameColumns [j].playingObjectsScriptList.Count; i++) {
				if (ColumnsManager.instance.gameColumns [j].playingObjectsScriptList [i] != null && ((PlayingObject)ColumnsManager.instance.gameColumns [j].playingObjectsScriptList [i]).CheckIfInSomeMatch (MatchType.MatchGeneric) && BoardOperations.instance.PlayingObjectToSwapOrHaunt != null && ! isAlreadyBlocked (BoardOperations.instance.PlayingObjectToSwapOrHaunt)) {
					Debug.Log ("Peg To Haunt Found");
					hauntPeg (BoardOperations.instance.PlayingObjectToSwapOrHaunt.indexInColumn, BoardOperations.instance.PlayingObjectToSwapOrHaunt.myColumnScript.columnIndex); 
					foundPeg = true;
					return foundPeg;
				}
			}
		}
		Debug.Log ("Peg To Haunt Not Found");
		return foundPeg;
	}
	/// <summary>
	/// Starts the haunt sequence only for a peg of type None; a null column, a null slot or another
	/// type gives false.
	/// </summary>
	private bool hauntPeg(int rowIndex,int colIndex)
	{
		if(ColumnsManager.instance.gameColumns [colIndex] == null)
		{
			return false;	
		}
		if(ColumnsManager.instance.gameColumns [colIndex].playingObjectsScriptList[rowIndex] == null)
		{
			return false;	
		}
		
		PlayingObject peg = (PlayingObject)ColumnsManager.instance.gameColumns [colIndex].playingObjectsScriptList[rowIndex];
		string spriteName = peg.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite.name;
		
		if(peg.objectType == ObjectType.None)
		{
			StartCoroutine(StartHauntPegAnimation(peg));
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Follows the same steps as StartDisablePegAnimation, including the 5.35 argument, then hands
	/// over to BringHauntPegToCenter; no sound plays at this stage.
	/// </summary>
	private IEnumerator StartHauntPegAnimation(PlayingObject currentPeg)
	{
		DisableTouchOnBoard();
		if(GameDirector.instance.GetManager().combatManager.PlaceBlockerByBoss(5.35f))
		{
			Debug.Log("BossIsGatheringForce");
			yield return new WaitForSeconds(0.45f);
			GameObject BossSpellRadiations=GameObject.Find("BossSpellRadiations");
			while(BossSpellRadiations==null)
			{
				BossSpellRadiations=GameObject.Find("BossSpellRadiations");
				yield return null;
			}
			yield return new WaitForSeconds(0.95f);
			
			BossSpellRadiations.transform.parent = currentPeg.transform;
			Hashtable moveHashTable=new Hashtable();
			moveHashTable.Add("time",0.65f);
			moveHashTable.Add("islocal",true);
			moveHashTable.Add("position",new Vector3(0,0,-1));
			moveHashTable.Add("easetype",iTween.EaseType.easeInCubic);
			iTween.MoveTo(BossSpellRadiations,moveHashTable);
			yield return new WaitForSeconds(0.95f);
			
			iTween.Stop(BossSpellRadiations);
			BossSpellRadiations.SetActive(false);
		}
		
		BringHauntPegToCenter(currentPeg);
		yield return null;
	}
	
	/// <summary>
	/// Same move, scale and /6 delay as BringPegToCenter, with RunHauntPegAnimation as the
	/// scheduled step.
	/// </summary>
	public void BringHauntPegToCenter(PlayingObject PegToMove)
	{
		Hashtable moveHashTable=new Hashtable();
		moveHashTable.Add("time",GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)6);
		moveHashTable.Add("islocal",true);
		moveHashTable.Add("position",new Vector3((float)PegToMove.myColumnScript.columnIndex-2.5f,-3,-1));
		iTween.MoveTo(PegToMove.gameObject,moveHashTable);
		iTween.ScaleTo(PegToMove.gameObject,new Vector3(2.5f,2.5f,1),GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)6);
		Invoke("RunHauntPegAnimation",GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)6);
	}
	
	public void RunHauntPegAnimation()
	{
		StartCoroutine(RunHauntPegAnimationCoroutine());
	}
	
	/// <summary>
	/// Reads PlayingObjectToSwapOrHaunt at run time, so that target must stay the same until
	/// BringHauntPegToBoard has used it.
	/// </summary>
	private IEnumerator RunHauntPegAnimationCoroutine()
	{
		PlayingObject PegToHaunt=BoardOperations.instance.PlayingObjectToSwapOrHaunt;
		yield return new WaitForSeconds(0.15f);
		GameObject DisableBlockerStartingEffect=(GameObject)Instantiate(GameScenePrefabs.instance.DisableBlockerStartingEffect,new Vector3(0,0,0),Quaternion.Euler(0,0,0));
		DisableBlockerStartingEffect.transform.parent=PegToHaunt.transform;
		DisableBlockerStartingEffect.transform.localPosition = new Vector3(0, 0, -1);
		
		GameObject DisableBlockerIntermediateEffect=(GameObject)Instantiate(GameScenePrefabs.instance.DisableBlockerIntermediateEffect,new Vector3(0,0,0),Quaternion.Euler(0,0,0));
		DisableBlockerIntermediateEffect.transform.parent=PegToHaunt.transform;
		DisableBlockerIntermediateEffect.transform.localPosition = new Vector3(0, 0, -1);
		
		yield return new WaitForSeconds(0.35f);
		
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.makeHauntPeg);
		
		// 0.15 s, 0.35 s and 0.9 s pass from the start of this coroutine before the peg changes,
		// with the haunt sound in between.
		yield return new WaitForSeconds(0.9f);
		
		//update object state
		BlockerInfo hauntPeg = new BlockerInfo ();

		// The record stores the peg's current column and row, though updateBlockers works only
		// through blockerPeg.
		hauntPeg.blockerType = ObjectType.Haunted;
		hauntPeg.damage = GameDirector.instance.gameConstants.HAUNT_PEG_DAMAGE;
			hauntPeg.colIndex = PegToHaunt.myColumnScript.columnIndex;
			hauntPeg.rowIndex = PegToHaunt.indexInColumn;

		string spriteName=PegToHaunt.transform.GetComponentInChildren<SpriteRenderer> ().sprite.name;
		PegToHaunt.objectType = ObjectType.Haunted;
		// The same leading-digit rule as for disabled pegs picks the haunted sprite.
		PegToHaunt.transform.GetComponentInChildren<SpriteRenderer> ().sprite = GameScenePrefabs.instance.hauntedSprites [int.Parse(spriteName[0].ToString())-1];
	
		// A moves-left label is placed 0.1 in front of the peg and parented to it, so it travels
		// back with the peg and can be found by name on release.
		GameObject pegMovesLeft = (GameObject)Instantiate (GameScenePrefabs.instance.pegMovesLeft,
		                                                   new Vector3 (PegToHaunt.transform.position.x, PegToHaunt.transform.position.y, PegToHaunt.transform.position.z - 0.1f), Quaternion.identity);
		pegMovesLeft.transform.parent = PegToHaunt.transform;
		pegMovesLeft.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
		hauntPeg.setUILabel (pegMovesLeft.transform.GetChild (0).GetComponent<UILabel>());
		// With 4 moves, updateBlockers lowers the count to 3, 2 and 1 on its first three calls and
		// releases the peg on the fourth.
		hauntPeg.setMoves(4);
		hauntPeg.blockerPeg=PegToHaunt;
		this.hauntedPegs.Add (hauntPeg);

		yield return new WaitForSeconds(0.65f);
		Invoke("BringHauntPegToBoard",GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)30);
		// Waits BLOCKER_SWAPPING_TIME/30 plus /3, longer than the /6 return tween (3 s gives 0.1 +
		// 1.0 = 1.1 s), before the haunt tutorial check.
		yield return new WaitForSeconds(GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)30 + GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)3);
		
		if(!GameDirector.instance.userModel.GetTutorialCompleted(TutorialsEnum.BlockerHauntPegIntro))
		{
			IntroTutorialDialog dialogScript=GameDirector.instance.gameManager.ActivateMaster();
			dialogScript.BlockerHauntPegIntro();
		}
		yield return null;
	}
	
	/// <summary>
	/// Mirrors BringPegToBoard for the swap/haunt target: the peg goes back to local (0,-row,0) at
	/// scale 0.9, and touch is re-enabled after /6.
	/// </summary>
	public void BringHauntPegToBoard()
	{
		PlayingObject PegToHaunt=BoardOperations.instance.PlayingObjectToSwapOrHaunt;
		Hashtable moveHashTable=new Hashtable();
		moveHashTable.Add("time",GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)6);
		moveHashTable.Add("islocal",true);
		moveHashTable.Add("position",new Vector3(0,(float)-PegToHaunt.indexInColumn,0));
		iTween.MoveTo(PegToHaunt.gameObject,moveHashTable);
		iTween.ScaleTo(PegToHaunt.gameObject,new Vector3(0.9f,0.9f,1),GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)6);
		Invoke("EnableTouchOnBoard",GameDirector.instance.gameConstants.BLOCKER_SWAPPING_TIME/(float)6);
	}
	
	//thug section
	public bool randomlyThugPeg()
	{
		return thugPeg();
	}
	
	/// <summary>
	/// Unlike the disable and haunt scans, the gating cell here must not be in a generic match. The
	/// thug is applied at once, with no animation or touch lock, and the tutorial opens only when
	/// it was applied.
	/// </summary>
	private bool thugPeg ()
	{
		bool foundPeg = false;
		for (int j=0; j<ColumnsManager.instance.gameColumns.Length; j++) {
			for (int i = 0; i < ColumnsManager.instance.gameColumns [j].playingObjectsScriptList.Count; i++) {
				if (ColumnsManager.instance.gameColumns [j].playingObjectsScriptList [i] != null && !((PlayingObject)ColumnsManager.instance.gameColumns [j].playingObjectsScriptList [i]).CheckIfInSomeMatch (MatchType.MatchGeneric) && BoardOperations.instance.PlayingObjectToDisableOrThug != null && ! isAlreadyBlocked (BoardOperations.instance.PlayingObjectToDisableOrThug)) {
					// The peg thugged is the BoardOperations target checked in the condition, as
					// disablePeg's is; a special peg there takes no thug, and none is reported.
					foundPeg = thugPeg(BoardOperations.instance.PlayingObjectToDisableOrThug.indexInColumn, BoardOperations.instance.PlayingObjectToDisableOrThug.myColumnScript.columnIndex);
					if(foundPeg && !GameDirector.instance.userModel.GetTutorialCompleted(TutorialsEnum.BlockerThugPegIntro))
					{
						IntroTutorialDialog dialogScript=GameDirector.instance.gameManager.ActivateMaster();
						dialogScript.BlockerThugPegIntro();
					}
					Debug.Log("Peg To Thug Found");
					return foundPeg;
				}
			}
		}
		Debug.Log("Peg To Thug Not Found");
		return foundPeg;
	}
	
	/// <summary>
	/// Builds the record before checking the peg but stores it only when the peg is of type None.
	/// That peg is retyped, given the thug sprite chosen by the first digit of its current sprite
	/// name, and labelled with a 4-move count.
	/// </summary>
	private bool thugPeg(int rowIndex,int colIndex)
	{
		if(ColumnsManager.instance.gameColumns [colIndex] == null)
		{
			return false;	
		}
		if(ColumnsManager.instance.gameColumns [colIndex].playingObjectsScriptList[rowIndex] == null)
		{
			return false;	
		}
		
		BlockerInfo thugPeg = new BlockerInfo ();
		
		thugPeg.blockerType = ObjectType.Thugged;
		thugPeg.damage = GameDirector.instance.gameConstants.THUG_PEG_DAMAGE;
		
		thugPeg.colIndex = colIndex;
		thugPeg.rowIndex = rowIndex;
		PlayingObject peg = (PlayingObject)ColumnsManager.instance.gameColumns [colIndex].playingObjectsScriptList[rowIndex];
		string spriteName = peg.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite.name;
		if(peg.objectType == ObjectType.None)
		{
			peg.objectType = ObjectType.Thugged;
			peg.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = GameScenePrefabs.instance.thugSprites[int.Parse(spriteName[0].ToString())-1];
			
			GameObject pegMovesLeft = (GameObject)Instantiate (GameScenePrefabs.instance.pegMovesLeft, 
			                                                   new Vector3 (peg.transform.position.x, peg.transform.position.y, peg.transform.position.z - 0.1f), Quaternion.identity);
			// Scale is set before parenting here, so the label's 0.5 scale is then taken relative
			// to the peg.
			pegMovesLeft.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
			pegMovesLeft.transform.parent = peg.transform;
			thugPeg.setUILabel (pegMovesLeft.transform.GetChild (0).GetComponent<UILabel>());
			thugPeg.setMoves(4);
			thugPeg.blockerPeg=peg;
			this.thuggedPegs.Add (thugPeg);
			
			return true;	
		}
		return false;
	}
	
	
	/// <summary>
	/// Started by name from updateBlockers, whose single object argument arrives as po and must be
	/// the peg's GameObject. Plays an explosion, spawns a fireball at the peg and sends it to the
	/// hero.
	/// </summary>
	private IEnumerator DestroyThuggedPeg(object po)
	{
		GameObject thuggedObject = (GameObject)po;
		Instantiate(GameScenePrefabs.instance.linePegExplosion[0],thuggedObject.transform.position,Quaternion.identity);
		yield return new WaitForSeconds(0.3f);
		GameObject fireBall = (GameObject)Instantiate(GameScenePrefabs.instance.fireBallThugged,thuggedObject.transform.position,Quaternion.identity);
		yield return new WaitForSeconds(0.3f);
		Vector3 fireballTargetPos = GameDirector.instance.GetManager().combatManager.Hero.transform.position;
		// The target is the hero's position shifted by +0.31 in x and -0.6 in y, at z -21. When
		// the 0.5 s move completes, iTween calls ThuggedEffect on this object.
		iTween.MoveTo (fireBall, iTween.Hash("position", new Vector3(fireballTargetPos.x+0.31f,fireballTargetPos.y-0.6f, -21), "time", 0.5f,"oncompletetarget",gameObject,"oncomplete","ThuggedEffect"));
		yield return null;
	}
	
	/// <summary>
	/// Callback for the fireball tween; runs the damage step as a coroutine so it can wait.
	/// </summary>
	void ThuggedEffect()
	{
		StartCoroutine("ThuggedEffectCoroutine");
	}
	
	private IEnumerator ThuggedEffectCoroutine()
	{		
		// The hero position is read before the 0.5 s wait, so the hurt effect appears where the
		// hero stood when the fireball landed.
		Vector3 effectPos = GameDirector.instance.GetManager().combatManager.Hero.transform.position;
		yield return new WaitForSeconds(0.5f);
		GameObject thuggedEffect = (GameObject)Instantiate(GameScenePrefabs.instance.ThuggedHeroHurtEffect,
		                                                                  new Vector3(effectPos.x+0.31f,effectPos.y-1.5f,-21),Quaternion.identity);

		CombatManager combatManager=GameDirector.instance.GetManager().combatManager;
		// Damage is THUG_PEG_DAMAGE times the hero's base damage, e.g. 2 and 10 give 20.
		combatManager.HeroHurtMagically(GameDirector.instance.gameConstants.THUG_PEG_DAMAGE * combatManager.Hero.heroModel.baseDamage);
		
		// Health is read after the hit; 0 or below marks the hero dead.
		if(combatManager.Hero.currentHealth <= 0)
		{
			combatManager.Hero.isDead = true;
		}
		yield return null;
	}
	
	
	/// <summary>
	/// Counts every haunt and thug record down by one move. Records whose peg has been destroyed
	/// are dropped first, with no effect. Each remaining record then either loses a move or, at 1,
	/// is released and removed.
	/// </summary>
	public void updateBlockers()
	{
		// The i-- after each RemoveAt keeps the entry that moves into slot i from being skipped.
		for (int i=0; i<hauntedPegs.Count; i++) {
			if(hauntedPegs[i].blockerPeg.isDestroyed)
			{
				hauntedPegs.RemoveAt(i);
				i--;
			}
		}
		
		for (int i=0; i<thuggedPegs.Count; i++) {
			if(thuggedPegs[i].blockerPeg.isDestroyed)
			{
				thuggedPegs.RemoveAt(i);
				i--;
			}
		}
		
		for (int i=0; i<hauntedPegs.Count; i++) {
			// An entry that has reached 1 is released and leaves the list, so a peg haunted again
			// later counts its own moves.
			if (hauntedPegs[i].getMoves()>1) {
				hauntedPegs[i].setMoves(hauntedPegs[i].getMoves()-1);
			}else
			{
				PlayingObject peg = hauntedPegs[i].blockerPeg;
				string spriteName = peg.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite.name;
				// The peg is restored only if it is still Haunted; if its type has changed, the
				// record is simply dropped.
				if(peg.objectType == ObjectType.Haunted)
				{
					// Unity names instantiated objects with a (Clone) suffix, and this lookup
					// finds the moves-left label by that instance name.
					Destroy(peg.transform.FindChild("MovesLeftHaunted(Clone)").gameObject);
					peg.objectType = ObjectType.None;
					// The normal sprite is chosen by the same leading-digit rule used when the peg
					// was blocked.
					peg.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = GameScenePrefabs.instance.playingObjectSprites[int.Parse(spriteName[0].ToString())-1];

					GameDirector.instance.GetManager().combatManager.RunBossSpellFailAnimation();
				}
				hauntedPegs.RemoveAt(i);
				i--;
			}
		}
		
		// Thug records expire on the same count, but on expiry they hurt the hero instead of
		// playing the boss fail animation.
		for (int i=0; i<thuggedPegs.Count; i++) {
			if (thuggedPegs[i].getMoves()>1) {
				thuggedPegs[i].setMoves(thuggedPegs[i].getMoves()-1);
			}else
			{
				PlayingObject peg = thuggedPegs[i].blockerPeg;
				string spriteName = peg.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite.name;
				if(peg.objectType == ObjectType.Thugged)
				{
					// Both blocker kinds instantiate GameScenePrefabs.instance.pegMovesLeft, so
					// the label is looked up under the same name here.
					Destroy(peg.transform.FindChild("MovesLeftHaunted(Clone)").gameObject);
					peg.objectType = ObjectType.None;
					peg.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = GameScenePrefabs.instance.playingObjectSprites[int.Parse(spriteName[0].ToString())-1];
					
					// The peg's GameObject is the single argument the named coroutine receives.
					StartCoroutine("DestroyThuggedPeg",peg.gameObject);
				}
				thuggedPegs.RemoveAt(i);
				i--;
			}
		}
	}
	
}
