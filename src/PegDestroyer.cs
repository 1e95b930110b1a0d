/*
 * Destroys one batch of matched board pieces and turns it into a damage popup. After Start, a
 * caller fills playingObjectsToDestroy and calls destroyThisBatch. That method sets busy and
 * starts a poller that refills the board once every piece's isBurstEffectPlayed flag is set. It
 * then dispatches pieces by count and type to explosions, arrow sweeps, blasts, universal bursts
 * and haunted fireballs, and those coroutines feed pieces back through recursiveDestroyer, where
 * the flag stops repeats. DisplayScore computes batchDamage, iTween oncomplete callbacks chain
 * MoveScoreToTop, AddToExisting and ScaleDownScore by name, and HeroAttack waits for busy to
 * clear, which blocker bursts postpone through delayBusiness.
 */
using System.Collections;
using System.Collections.Generic;
using GameEnums.Options;
using UnityEngine;
using System.Linq;
using Random = UnityEngine.Random;

public class PegDestroyer : MonoBehaviour {

	

	/// <summary>
	/// The batch being destroyed. Start replaces it with a new list, so it must be filled after
	/// Start. The arrow-sweep and universal coroutines read it again each time they run, so they
	/// act on whatever the list holds at that moment.
	/// </summary>
	public 	List<PlayingObject> 	playingObjectsToDestroy;
			bool					isColorBomb;
			bool					ishorizontalBomb;
	/// <summary>
	/// Point that 4- and 5-piece batches are pulled together at, and where the score popup spawns.
	/// If it is null when DisplayScore runs, DisplayScore fills it with the middle piece of the
	/// batch.
	/// </summary>
	public 	PlayingObject			centerOfBurst;
	/// <summary>
	/// Ordered log of blocker types burst. ExplodeImmediately appends Disable and DestroyHauntedPeg
	/// appends Haunt. HeroAttack reads only the last entry, and HauntedEffectCoroutine counts every
	/// Haunt entry to size the hero's damage.
	/// </summary>
	public	List<BlockerBurstType> 	blockersBurstCount;
	 
			bool					isVerticalBomb= true;

	/// <summary>
	/// Seconds for each piece of a 4- or 5-piece batch to travel to centerOfBurst.
	/// </summary>
	public	float					combinePegToPointTime 			= 0.250f;
	/// <summary>
	/// The center explosion is scheduled at 0.178 s, before the 0.25 s move ends, so it appears
	/// while the pieces are still converging.
	/// </summary>
	public 	float					centerPegExplosionAfterCombineTime  = 0.178f;
	public	float					scaleOutTime					= 0.290f;
	public 	float					displayScoreTime 				= 0.050f;
	/// <summary>
	/// Pause between a special piece's own explosion and the start of its arrow sweep or blast
	/// ring.
	/// </summary>
	private float 					specialPegExplosionTime 		= 0.780f;
	/// <summary>
	/// Both sweep coroutines set this to 15 before spawning arrows, so a value set in the inspector
	/// does not reach the arrows.
	/// </summary>
	public 	float					arrowSpeed 						= 5f;

	/// <summary>
	/// Arrow objects written by the sweep coroutines and read every frame of the sweep to measure
	/// how close each batch piece is to them.
	/// </summary>
	GameObject						lineDestroyerArrowUp;
	GameObject						lineDestroyerArrowDown;
	GameObject						lineDestroyerArrowRight;
	GameObject						lineDestroyerArrowLeft;

	/// <summary>
	/// Set to true whenever a Disabled or Haunted blocker is burst, always together with an append
	/// to blockersBurstCount. While it is true, ScaleDownScore leaves busy set, and HeroAttack
	/// picks a boss animation.
	/// </summary>
	public bool 					delayBusiness;
	private bool					displayScore;
	/// <summary>
	/// Kept as a field because AddToExisting runs later through an iTween callback and needs the
	/// value from DisplayScore to total a "+N%" popup.
	/// </summary>
	private float					batchDamage;
	/// <summary>
	/// Set when a non-empty batch starts. HeroAttack polls it and does not let the hero attack
	/// until something clears it.
	/// </summary>
	public bool						busy;
	
	/// <summary>
	/// The lists are created here, so any entries added before Start are discarded.
	/// </summary>
	void Start () 
	{
		blockersBurstCount = new List<BlockerBurstType> ();
		playingObjectsToDestroy = new List<PlayingObject> ();
	}

	void Update ()
	{
		
	}

	/// <summary>
	/// Waits until every piece in the batch reports isBurstEffectPlayed, then asks BoardOperations
	/// to add missing items exactly once. The list is re-read on every pass, so pieces appended
	/// while waiting are waited for as well.
	/// </summary>
	private IEnumerator CallMissingItemsWhenDone()
	{
		bool complete = true;
		do
		{
			// Reset at the start of each pass so that only the latest scan decides whether to
			// stop.
			complete = true;
			for (int i = 0; i < playingObjectsToDestroy.Count; i++)
			{
				// One unfinished piece is enough to keep waiting. The flag is set by
				// ExplodeImmediately and by ScaleOutSinglePeg.
				if (!playingObjectsToDestroy[i].isBurstEffectPlayed && playingObjectsToDestroy[i] != null)
				{
					complete = false;
					break;
				}

			}

			// The wait also runs on the pass that finds everything done, so the refill comes at
			// least 0.05 s after the call. An empty batch refills after exactly one wait.
			yield return new WaitForSeconds(0.05f);

		} while (!complete);

		BoardOperations.instance.AddMissingItems();
		yield return null;
	}

	/// <summary>
	/// Starts the destruction of the current batch, choosing the path by batch size. Two pieces
	/// explode directly, four or five are pulled into centerOfBurst, and any other count sends only
	/// "normal" pieces through the type dispatch.
	/// </summary>
	public void destroyThisBatch (bool displayScore)
	{
		// Started before the size check, so even an empty batch triggers a board refill.
		StartCoroutine("CallMissingItemsWhenDone");
			
		this.displayScore = displayScore;
		if (playingObjectsToDestroy.Count > 0) {
			busy = true;
			// With exactly two pieces, each gets only the explosion visual for its type. No arrow,
			// blast or universal behaviour starts, because ExplodeImmediately does not dispatch.
			if (playingObjectsToDestroy.Count == 2){
				
				ExplodeImmediately(playingObjectsToDestroy[0]);
				ExplodeImmediately(playingObjectsToDestroy[1]);
				
				

			}else if (playingObjectsToDestroy.Count == 4 || playingObjectsToDestroy.Count == 5) {
				// Without a centerOfBurst, this branch starts no effect for the batch.
				if(centerOfBurst != null){
					for(int i=0;i<playingObjectsToDestroy.Count;i++){
						// The ease type is set on iTween.Defaults, so it also applies to any later
						// tween that does not name its own.
						iTween.Defaults.easeType = iTween.EaseType.easeInBack;
						iTween.MoveTo( playingObjectsToDestroy[i].gameObject, centerOfBurst.transform.position, combinePegToPointTime );
						Invoke("PegExplosionAtCenterOfBurst", centerPegExplosionAfterCombineTime);
						// ScaleOutSinglePeg sets each piece's flag after 0.2 s, which is what lets
						// the refill poller finish on this path.
						StartCoroutine("ScaleOutSinglePeg", playingObjectsToDestroy[i]);
					}
				}
			}else{
				// Pieces whose burstBy is anything other than "normal" are not passed on here.
				// They are exploded only if an arrow sweep, universal burst or haunted pass
				// reaches them. For example, a 6-piece batch with 3 normal pieces starts from
				// those 3.
				List<PlayingObject> normalSpecialTypeTogether = new List<PlayingObject>();
				for(int i=0;i<playingObjectsToDestroy.Count;i++){
					if(playingObjectsToDestroy[i].burstBy == "normal"){
						normalSpecialTypeTogether.Add(playingObjectsToDestroy[i]);
					}
				}
				recursiveDestroyer(normalSpecialTypeTogether);
			}
				
			// The popup is spawned straight away, while the explosions are still running.
			// DisplayScore checks the field again.
			if (displayScore) {
				DisplayScore (); 
			}
		}
	}

	/// <summary>
	/// Dispatches each not-yet-burst piece by type. Sweeps, blasts and universal bursts call back
	/// in here with one-piece lists, so effects chain across the board. Because ExplodeImmediately
	/// sets isBurstEffectPlayed immediately, a piece reached twice, for example by two arrows, is
	/// handled only once. Types not listed below are skipped.
	/// </summary>
	private void recursiveDestroyer ( List<PlayingObject> playingObjects )
	{
		for (int i = 0; i < playingObjects.Count; i++) {
			if(playingObjects[i].isBurstEffectPlayed == false)
			{
				// The test covers the whole batch, not playingObjects[i]. When the batch holds any
				// Haunted piece, every unburst piece reaching this point calls DestroyHauntedPeg,
				// which explodes the entire batch.
				if (havePlayingObjectOfType (playingObjectsToDestroy, ObjectType.Haunted))
				{
					DestroyHauntedPeg ();
				}
				else if (playingObjects[i].objectType == ObjectType.None || playingObjects[i].objectType == ObjectType.Disabled || playingObjects[i].objectType == ObjectType.Thugged)
				{
					// These three types need no follow-up effect, only their explosion and
					// scale-out.
					ExplodeImmediately (playingObjects[i]);
				}
				else if (playingObjects[i].objectType == ObjectType.Horizontal)
				{
					StartCoroutine ("BurstBasedOnArrowHorizontal", playingObjects[i]);
				}
				else if (playingObjects[i].objectType == ObjectType.Vertical)
				{
					StartCoroutine("BurstBasedOnArrowVertical", playingObjects[i]);
				}
				else if (playingObjects[i].objectType == ObjectType.Blast )
				{
					StartCoroutine("DestroyLikeBomb", playingObjects[i]);
				}
				else if (playingObjects[i].objectType == ObjectType.Universal)
				{
					StartCoroutine("DestroyUniversal", playingObjects[i]);
				}
				
			}
		}
		
	}
	
	/// <summary>
	/// Effect starter keyed on batch size. It also sets how long BoardOperations waits, choosing by
	/// the first matching type in a fixed priority rather than the longest delay. For example, a
	/// batch holding both a Blast and a Horizontal piece gets 1.2, not 1.5.
	/// </summary>
	private void BurstEffects(bool displayScore)
	{
		if(playingObjectsToDestroy.Count == 4 || playingObjectsToDestroy.Count == 5){
				if(centerOfBurst != null){
					for(int i=0;i<playingObjectsToDestroy.Count;i++){
						iTween.Defaults.easeType = iTween.EaseType.easeInBack;
						iTween.MoveTo( playingObjectsToDestroy[i].gameObject, centerOfBurst.transform.position, combinePegToPointTime );
						Invoke("PegExplosionAtCenterOfBurst", centerPegExplosionAfterCombineTime);
						StartCoroutine("ScaleOutSinglePeg", playingObjectsToDestroy[i]);
					}
				}
			}else{
				// Deferred through Invoke rather than called directly, so PegExplosion runs
				// outside this call.
				Invoke("PegExplosion", 0);
			}
			
			
			
			
			if(displayScore)
			{
				BoardOperations.instance.delay = 0;

				if(havePlayingObjectOfType(playingObjectsToDestroy,ObjectType.Haunted))
				{
					BoardOperations.instance.delay = 2.0f;
				}
				else if( havePlayingObjectOfType(playingObjectsToDestroy,ObjectType.Blast) )
				{
					BoardOperations.instance.delay = 1.2f;
				}
				else if( havePlayingObjectOfType(playingObjectsToDestroy,ObjectType.Horizontal) || havePlayingObjectOfType(playingObjectsToDestroy,ObjectType.Vertical))
				{
					BoardOperations.instance.delay =1.5f;
				}
				else if( havePlayingObjectOfType(playingObjectsToDestroy,ObjectType.Universal) )
				{
					BoardOperations.instance.delay = 1.1f;
				}
				else if(playingObjectsToDestroy.Count == 4 || playingObjectsToDestroy.Count == 5)
				{
					BoardOperations.instance.delay = 0.4f;
				}
				else
				{
					BoardOperations.instance.delay = 0.2f;
				}
				
				// The popup is spawned only after displayScoreTime, 0.05 s by default.
				Invoke("DisplayScore", displayScoreTime);
			}
	}


	
	/// <summary>
	/// Spawns one explosion at the center piece. The character at index 15 of its name is parsed as
	/// a digit, and one is subtracted to get the prefab index, so '3' selects element 2. Names
	/// shorter than 16 characters, or without a digit there, throw.
	/// </summary>
	private void PegExplosionAtCenterOfBurst()
	{
		
		GameObject explosion = (GameObject)Instantiate( GameScenePrefabs.instance.pegExplosion
			[int.Parse(centerOfBurst.gameObject.name[15].ToString())-1].gameObject, 
			new Vector3(centerOfBurst.transform.position.x, centerOfBurst.transform.position.y, centerOfBurst.transform.position.z-3), Quaternion.identity );
	}

	/// <summary>
	/// Linear scan that returns true on the first piece of the given type. An empty list gives
	/// false.
	/// </summary>
	private bool havePlayingObjectOfType( List<PlayingObject> playingObject, ObjectType objectType )
	{
		foreach (PlayingObject item in playingObject) {
			if(item.objectType == objectType){
				return true;
			}
		}
		return false;
	}

	 /// <summary>
	 /// Collects batch pieces whose first non-null neighbour on the axis lies outside the batch.
	 /// Slots 0 and 1 are used for Horizontal, and 2 and 3 for Vertical. Slot 1 or 3 is checked
	 /// only when slot 0 or 2 is null, so a piece whose slot 0 neighbour is in the batch is
	 /// excluded even if its slot 1 neighbour is not.
	 /// </summary>
	 private List<PlayingObject> getSeparateMatch3(List<PlayingObject> playingObjects, ObjectType objectType)
	 {
		List<PlayingObject> playingObjectsWithMatch3 = new List<PlayingObject>();
	 	if(objectType == ObjectType.Horizontal){
			foreach (PlayingObject item in playingObjects) {
				if(item.adjacentItems[0] != null){
					if(playingObjects.Contains(item.adjacentItems[0]) == false){
						playingObjectsWithMatch3.Add(item);
					}
				} 
				else if (item.adjacentItems[1] != null){
					if(playingObjects.Contains(item.adjacentItems[1]) == false){
						playingObjectsWithMatch3.Add(item);
					}
				} 
			}
		}
		else if (objectType == ObjectType.Vertical){
			foreach (PlayingObject item in playingObjects) {
				if(item.adjacentItems[2] != null){
					if(playingObjects.Contains(item.adjacentItems[2]) == false){
						playingObjectsWithMatch3.Add(item);
					}
				} 
				else if (item.adjacentItems[3] != null){
					if(playingObjects.Contains(item.adjacentItems[3]) == false){
						playingObjectsWithMatch3.Add(item);
					}
				} 
			}
		}

		return playingObjectsWithMatch3;
	 }
	
	/// <summary>
	/// Finds the Horizontal piece, keeping the last one if there are several. It explodes the
	/// pieces getSeparateMatch3 returns, explodes the special piece, then starts its row sweep.
	/// Unity's object-to-bool conversion makes the if false when no such piece exists.
	/// </summary>
	private void LineDestroyHorizontal()
	{
		List<PlayingObject> separateMatch3 = getSeparateMatch3(playingObjectsToDestroy, ObjectType.Horizontal);
		PlayingObject specialPeg = null;
		foreach(PlayingObject item in playingObjectsToDestroy){
			if(item.objectType == ObjectType.Horizontal){
				specialPeg = item;
			}
		}
		if(specialPeg)
		{
			for (int i = 0; i < separateMatch3.Count; i++)
			{
				ExplodeImmediately(separateMatch3);
			}

			List<PlayingObject> playingObjects = new List<PlayingObject>();
			playingObjects.Add(specialPeg);

			ExplodeImmediately(playingObjects);
			StartCoroutine("BurstBasedOnArrowHorizontal", specialPeg);
		}
	}

	/// <summary>
	/// Column counterpart of LineDestroyHorizontal: same steps, using Vertical neighbours and the
	/// column sweep.
	/// </summary>
	private void LineDestroyVertical()
	{
		List<PlayingObject> separateMatch3 = getSeparateMatch3(playingObjectsToDestroy, ObjectType.Vertical);
		PlayingObject specialPeg = null;
		foreach(PlayingObject item in playingObjectsToDestroy){
			if(item.objectType == ObjectType.Vertical){
				specialPeg = item;
			}
		}
		if(specialPeg)
		{
			for (int i = 0; i < separateMatch3.Count; i++)
			{
				ExplodeImmediately(separateMatch3);
			}

			List<PlayingObject> playingObjects = new List<PlayingObject>();
			playingObjects.Add(specialPeg);

			ExplodeImmediately(playingObjects);
			StartCoroutine("BurstBasedOnArrowVertical", specialPeg);
		}
	}
	
	/// <summary>
	/// Explodes the Horizontal piece, waits specialPegExplosionTime, then sends one arrow right and
	/// one left from it. SM_MoveThisCS moves the arrows. This coroutine only tests distances
	/// against them.
	/// </summary>
	private IEnumerator BurstBasedOnArrowHorizontal(object _specialPeg)
	{
		PlayingObject specialPeg = (PlayingObject)_specialPeg;
		ExplodeImmediately(specialPeg);
		yield return new WaitForSeconds(specialPegExplosionTime);
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.lineDestroyer);

		arrowSpeed = 15;
		lineDestroyerArrowRight = (GameObject)Instantiate( GameScenePrefabs.instance.lineDestroyerArrow, 
				new Vector3(specialPeg.transform.position.x, specialPeg.transform.position.y, specialPeg.transform.position.z - 4),
				Quaternion.identity);
		
		lineDestroyerArrowRight.GetComponent<SM_MoveThisCS> ().translationSpeedX = arrowSpeed;
		
		lineDestroyerArrowLeft = (GameObject) Instantiate(GameScenePrefabs.instance.lineDestroyerArrow, 
				new Vector3(specialPeg.transform.position.x, specialPeg.transform.position.y,specialPeg.transform.position.z - 4), 
				Quaternion.identity);
		
		// The left arrow is turned 180 degrees so its sprite faces its direction of travel.
		lineDestroyerArrowLeft.transform.rotation = Quaternion.Euler(new Vector3(0,0,180));
		lineDestroyerArrowLeft.GetComponent<SM_MoveThisCS>().translationSpeedX = -arrowSpeed;
		
		var time = 0f;
		// time grows by 0.02 per frame, not by elapsed seconds, so the loop always lasts 200
		// frames (4 / 0.02) whatever the frame rate.
		while (time<4)
		{
			for (int i = 0; i < playingObjectsToDestroy.Count; i++)
			{
				if (playingObjectsToDestroy[i] != null)
				{
					// A piece is hit when its x is within 0.65 of either arrow. Only pieces in
					// playingObjectsToDestroy are tested, so board pieces outside the batch are
					// never swept.
					if (Mathf.Abs(playingObjectsToDestroy[i].transform.position.x - lineDestroyerArrowLeft.transform.position.x) < 0.65f ||
						Mathf.Abs(playingObjectsToDestroy[i].transform.position.x - lineDestroyerArrowRight.transform.position.x) < 0.65f)
					{
						// Equal indexInColumn with the special piece keeps hits to the special
						// piece's own row.
						if (playingObjectsToDestroy[i].indexInColumn == specialPeg.indexInColumn)
						{
							List<PlayingObject> pegToExplode = new List<PlayingObject>();
							pegToExplode.Add(playingObjectsToDestroy[i]);
							recursiveDestroyer(pegToExplode);
						}
					}
				}
			}
			
			time += 0.02f;
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Column version of the horizontal sweep. Arrows move along y, rotated 90 and 270 degrees, and
	/// a hit needs a y distance under 0.65 and the same columnIndex. It also runs for 200 frames.
	/// </summary>
	private IEnumerator BurstBasedOnArrowVertical(object _specialPeg)
	{
		PlayingObject specialPeg = (PlayingObject) _specialPeg;
		ExplodeImmediately(specialPeg);
		yield return new WaitForSeconds(specialPegExplosionTime);
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.lineDestroyer);
		
		arrowSpeed = 15;
		
		lineDestroyerArrowUp = (GameObject) Instantiate (GameScenePrefabs.instance.lineDestroyerArrow, 
			new Vector3(specialPeg.transform.position.x, specialPeg.transform.position.y , specialPeg.transform.position.z - 4), 
			Quaternion.identity );
		
		lineDestroyerArrowUp.transform.rotation = Quaternion.Euler(new Vector3(0,0,90));
		
		lineDestroyerArrowUp.GetComponent<SM_MoveThisCS>().translationSpeedY = arrowSpeed;
		
		lineDestroyerArrowDown = (GameObject) Instantiate( GameScenePrefabs.instance.lineDestroyerArrow, 
			new Vector3(specialPeg.transform.position.x, specialPeg.transform.position.y, specialPeg.transform.position.z - 4), 
			Quaternion.identity );
		lineDestroyerArrowDown.GetComponent<SM_MoveThisCS>().translationSpeedY = -arrowSpeed;
		lineDestroyerArrowDown.transform.rotation = Quaternion.Euler(new Vector3(0,0,270));
		
		var time = 0f;
		while(time<4)
		{
			for (int i = 0; i < playingObjectsToDestroy.Count; i++)
			{
				if (playingObjectsToDestroy[i] != null)
				{
					if (Mathf.Abs(playingObjectsToDestroy[i].transform.position.y - lineDestroyerArrowUp.transform.position.y) < 0.65f ||
						Mathf.Abs(playingObjectsToDestroy[i].transform.position.y - lineDestroyerArrowDown.transform.position.y) < 0.65f)
					{
						if (playingObjectsToDestroy[i].myColumnScript.columnIndex == specialPeg.myColumnScript.columnIndex)
						{
							List<PlayingObject> pegToExplode = new List<PlayingObject>();
							pegToExplode.Add(playingObjectsToDestroy[i]);
							recursiveDestroyer(pegToExplode);
						}
					}
				}
			}
			
			time += 0.02f;
			yield return null;
		}
		
		yield return null;   
	}
	

	/// <summary>
	/// Chooses one behaviour for the whole batch by the first type present in the order Haunted,
	/// Horizontal, Vertical, Blast, Universal. A batch with none of these explodes all pieces at
	/// once.
	/// </summary>
	private void PegExplosion()
	{
		if(havePlayingObjectOfType(playingObjectsToDestroy, ObjectType.Haunted))
		{
			DestroyHauntedPeg();
		}
		else if( havePlayingObjectOfType(playingObjectsToDestroy, ObjectType.Horizontal))
		{
			LineDestroyHorizontal();
		}
		else if( havePlayingObjectOfType(playingObjectsToDestroy, ObjectType.Vertical))
		{
			LineDestroyVertical();
		}
		else if (havePlayingObjectOfType(playingObjectsToDestroy, ObjectType.Blast))
		{
			StartCoroutine("DestroyLikeBomb");
		}
		else if( havePlayingObjectOfType(playingObjectsToDestroy, ObjectType.Universal) == true )
		{
			StartCoroutine("DestroyUniversal");
		}
		else
		{
			ExplodeImmediately(playingObjectsToDestroy);
		}
	}
	
	/// <summary>
	/// The universal piece bursts every other piece in the batch and shakes the camera for 0.5 s.
	/// </summary>
	private IEnumerator DestroyUniversal( object _specialPeg )
	{
		PlayingObject specialPeg = (PlayingObject)_specialPeg;
		// Exploding the universal piece first sets its flag, so later dispatches skip it.
		ExplodeImmediately(specialPeg);
		
		iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("amount", new Vector3(0.5f,0.5f,0), "time", 0.5f));
		for(int i=0; i<playingObjectsToDestroy.Count; i++)
		{
			
			// Each other piece goes through recursiveDestroyer on its own, so special pieces in
			// the batch fire their own effects. All of this happens in one frame, since nothing is
			// awaited.
			if(playingObjectsToDestroy[i].Equals(specialPeg) == false )
			{
				List<PlayingObject> pegsToExplode = new List<PlayingObject>();
				pegsToExplode.Add(playingObjectsToDestroy[i]);
				recursiveDestroyer(pegsToExplode);	
			}
				
			
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Explodes the Blast piece, waits, then bursts each of its neighbours with a shrinking pause.
	/// These neighbours go through recursiveDestroyer even if they are not in the batch, which the
	/// arrow sweeps never do.
	/// </summary>
	private IEnumerator DestroyLikeBomb(object _specialPeg)
	{
		PlayingObject specialPeg = (PlayingObject)_specialPeg;
		ExplodeImmediately(specialPeg);
		
		yield return new WaitForSeconds (specialPegExplosionTime);
		
		// The list holds only non-null neighbours, so a piece on an edge or corner yields fewer
		// entries.
		List<PlayingObject> eightAdjacentPegs = specialPeg.GetEightNonNullAdjacentItems();
		for (int i = 0; i < eightAdjacentPegs.Count; i++)
		{
			 // The sound and the pause happen for every neighbour, including ones
			 // recursiveDestroyer skips because they already burst.
			 SoundFxManager.instance.PlaySound(SoundFxManager.instance.blast);
			 
			List<PlayingObject> pegsToExplode = new List<PlayingObject>();
			pegsToExplode.Add(eightAdjacentPegs[i]);
			recursiveDestroyer(pegsToExplode);
			// Pauses run 0.2, 0.1 and 0.05 s, then 0.02 s each. With 8 neighbours, the ring takes
			// 0.2 + 0.1 + 0.05 + 5 × 0.02 = 0.45 s.
			if(i == 0)
			{
				yield return new WaitForSeconds(0.2f);
			}
			else if(i == 1)
			{
				yield return new WaitForSeconds(0.1f);
			}
			else if(i == 2)
			{
				yield return new WaitForSeconds(0.05f);
			}
			else
			{
				yield return new WaitForSeconds(0.02f);
			}
		}
		yield return null;
	}
	

	/// <summary>
	/// Explodes every piece in the batch. For each Haunted piece it also plays the haunt sound,
	/// logs a Haunt entry, sets delayBusiness and launches the fireball coroutine.
	/// </summary>
	void DestroyHauntedPeg()
	{
		for (int i=0; i<playingObjectsToDestroy.Count; i++) 
		{
			if(playingObjectsToDestroy[i].objectType == ObjectType.Haunted)
			{
				 
				List<PlayingObject> playingObjectsToBurst = new List<PlayingObject>();
				playingObjectsToBurst.Add(playingObjectsToDestroy[i]);
				
					ExplodeImmediately(playingObjectsToBurst);
				
					SoundFxManager.instance.PlaySound(SoundFxManager.instance.destroyHauntPeg);
				
					blockersBurstCount.Add(BlockerBurstType.Haunt);
				
					delayBusiness = true;
					StartCoroutine( DestroyHauntedPegCoroutine(playingObjectsToDestroy[i]) );
				
			}else{
			
				List<PlayingObject> playingObjectsToBurst = new List<PlayingObject>();
				playingObjectsToBurst.Add(playingObjectsToDestroy[i]);
				ExplodeImmediately(playingObjectsToBurst);
			}
		}
	}

	/// <summary>
	/// Plays an explosion at the haunted piece using linePegExplosion element 1 rather than a
	/// name-indexed prefab. After 0.3 s it spawns a fireball, and after another 0.3 s sends it to
	/// the hero over 0.5 s.
	/// </summary>
	private IEnumerator DestroyHauntedPegCoroutine( PlayingObject po  )
	{
		
		GameObject hauntedObject = po.gameObject;
		var explosion = (GameObject)Instantiate( GameScenePrefabs.instance.linePegExplosion[1], hauntedObject.transform.position, Quaternion.identity );
		yield return new WaitForSeconds (0.3f);
		
		var fireBallHaunt = (GameObject)Instantiate(GameScenePrefabs.instance.fireBallHaunted, hauntedObject.transform.position, Quaternion.identity );
		
		// The hero position is read 0.3 s before the fireball moves, so the fireball goes where
		// the hero stood at that moment.
		Vector3 fireballTargetPos = GameDirector.instance.GetManager().combatManager.Hero.transform.position;
		
		yield return new WaitForSeconds (0.3f);
		iTween.MoveTo( fireBallHaunt, iTween.Hash("position", new Vector3(fireballTargetPos.x + 0.31f, fireballTargetPos.y - 0.6f, -22),  "time", 0.5f));
		yield return null;
	}
	
	/// <summary>
	/// Lets HeroAttack start the haunted-damage coroutine with a plain call.
	/// </summary>
	private void HauntedEffect() 
	{
		StartCoroutine("HauntedEffectCoroutine");
	}
	
	/// <summary>
	/// Applies haunted damage to the hero, then releases busy 0.8 s later, which ends HeroAttack's
	/// wait loop. The hero position is captured before the 0.5 s delay.
	/// </summary>
	private IEnumerator HauntedEffectCoroutine( )
	{
		var combatManager = GameDirector.instance.GetManager().combatManager;
		Vector3 effectPos = combatManager.Hero.transform.position;
		yield return new WaitForSeconds (0.5f );
		
		var explosion = (GameObject)Instantiate( GameScenePrefabs.instance.HauntedHeroHurtEffect, new Vector3(effectPos.x + 0.31f,
			effectPos.y - 1.15f, -21), Quaternion.identity );
		
		
		float totalDamage = 0;
		
		// Damage is HAUNT_PEG_DAMAGE × baseDamage for each Haunt entry in the log. For example, 2
		// entries with a constant of 0.5 and baseDamage 40 give 40.
		foreach( var po in  blockersBurstCount)
		{
			if( po == BlockerBurstType.Haunt )
			{
				totalDamage  += GameDirector.instance.gameConstants.HAUNT_PEG_DAMAGE
					* combatManager.Hero.heroModel.baseDamage ;
			}
		}
		
		combatManager.HeroHurtMagically( totalDamage  );
		
		// isDead is set here after the damage call whenever health reaches zero or below.
		if (combatManager.Hero.currentHealth <= 0) {
			combatManager.Hero.isDead = true;
		}

		yield return new WaitForSeconds (0.8f ); 
		busy = false;
		yield return null;
	}
	
	/// <summary>
	/// Spawns the type's explosion for each piece. Disabled pieces get a fixed prefab plus a sound,
	/// a Disable log entry and delayBusiness. Blast, line and all other types, Haunted included,
	/// use prefab arrays indexed by the name digit. The flag is set at once, and the piece is then
	/// scaled to 1.2 and handed to ScaleOutSinglePeg.
	/// </summary>
	void ExplodeImmediately(List<PlayingObject> playingObjects)
	{
		var _scale =  new Vector3(1.2f, 1.2f, 1.2f);
		
		for(int i=0; i<playingObjects.Count; i++)
		{
			GameObject explosion = null;
			if(playingObjects[i].objectType == ObjectType.Disabled)
			{
				SoundFxManager.instance.PlaySound(SoundFxManager.instance.destroyDisablePeg);
				blockersBurstCount.Add(BlockerBurstType.Disable);
				delayBusiness = true;
				explosion = (GameObject)Instantiate( GameScenePrefabs.instance.DisabledPegExplosion, new Vector3(playingObjects[i].transform.position.x, 
					playingObjects[i].transform.position.y, playingObjects[i].transform.position.z-3), Quaternion.identity );
			}
			else if(playingObjects[i].objectType == ObjectType.Blast )
			{
				explosion = (GameObject)Instantiate( GameScenePrefabs.instance.blastPegExplosion
				[int.Parse(playingObjects[i].gameObject.name[15].ToString())-1], 
				new Vector3(playingObjects[i].transform.position.x, playingObjects[i].transform.position.y, playingObjects[i].transform.position.z-3), Quaternion.identity );
			}
			else if(playingObjects[i].objectType == ObjectType.Horizontal || playingObjects[i].objectType == ObjectType.Vertical )
			{
				explosion = (GameObject)Instantiate( GameScenePrefabs.instance.linePegExplosion
				[int.Parse(playingObjects[i].gameObject.name[15].ToString())-1], 
				new Vector3(playingObjects[i].transform.position.x, playingObjects[i].transform.position.y, playingObjects[i].transform.position.z-3), Quaternion.identity );
			}
			else
			{ 
				explosion = (GameObject)Instantiate( GameScenePrefabs.instance.pegExplosion
				[int.Parse(playingObjects[i].gameObject.name[15].ToString())-1], 
				new Vector3(playingObjects[i].transform.position.x, playingObjects[i].transform.position.y, playingObjects[i].transform.position.z-3), Quaternion.identity );
			}
			
			// Setting the flag here, not when the scale-out ends, is what stops recursiveDestroyer
			// from dispatching the same piece again within the same frame.
			playingObjects[i].isBurstEffectPlayed = true;
			explosion.transform.localScale = _scale;
			StartCoroutine("ScaleOutSinglePeg", playingObjects[i]);
		}
	}

	/// <summary>
	/// One-piece form with the same prefab choice, logging and flag setting as the list form. The
	/// dispatch paths use it for a single special piece.
	/// </summary>
	void ExplodeImmediately(PlayingObject playingObject)
	{
		var _scale =  new Vector3(1.2f, 1.2f, 1.2f);
		GameObject explosion = null;
		if(playingObject.objectType == ObjectType.Disabled)
		{
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.destroyDisablePeg);
			blockersBurstCount.Add(BlockerBurstType.Disable);
			delayBusiness = true;
			explosion = (GameObject)Instantiate( GameScenePrefabs.instance.DisabledPegExplosion, 
				new Vector3(playingObject.transform.position.x, playingObject.transform.position.y, playingObject.transform.position.z-3), Quaternion.identity );
		}
		else if(playingObject.objectType == ObjectType.Blast )
		{
			explosion = (GameObject)Instantiate( GameScenePrefabs.instance.blastPegExplosion
			[int.Parse(playingObject.gameObject.name[15].ToString())-1], 
			new Vector3(playingObject.transform.position.x, playingObject.transform.position.y, playingObject.transform.position.z-3), Quaternion.identity );
		}
		else if(playingObject.objectType == ObjectType.Horizontal || playingObject.objectType == ObjectType.Vertical )
		{
			explosion = (GameObject)Instantiate( GameScenePrefabs.instance.linePegExplosion
			[int.Parse(playingObject.gameObject.name[15].ToString())-1], 
			new Vector3(playingObject.transform.position.x, playingObject.transform.position.y, playingObject.transform.position.z-3), Quaternion.identity );
		}
		else
		{ 
			explosion = (GameObject)Instantiate( GameScenePrefabs.instance.pegExplosion
			[int.Parse(playingObject.gameObject.name[15].ToString())-1], 
			new Vector3(playingObject.transform.position.x, playingObject.transform.position.y, playingObject.transform.position.z-3), Quaternion.identity );
		}
		
		playingObject.isBurstEffectPlayed = true;
		explosion.transform.localScale = _scale;
		StartCoroutine("ScaleOutSinglePeg", playingObject);
	}


	/// <summary>
	/// Takes object so a list can arrive as a single message argument. Unlike the list overload, it
	/// has no Disabled branch: Disabled pieces get the name-indexed pegExplosion and add no blocker
	/// entry.
	/// </summary>
	void ExplodeImmediatelyCallback(object _playingObjects)
	{
		List<PlayingObject> playingObjects = (List<PlayingObject>)_playingObjects;
		var _scale =  new Vector3(1.2f, 1.2f, 1.2f);
		
		for(int i=0; i<playingObjects.Count; i++)
		{
			GameObject explosion = null;
			if(playingObjects[i].objectType == ObjectType.Blast )
			{
				explosion = (GameObject)Instantiate( GameScenePrefabs.instance.blastPegExplosion
				[int.Parse(playingObjects[i].gameObject.name[15].ToString())-1], 
				new Vector3(playingObjects[i].transform.position.x, playingObjects[i].transform.position.y, playingObjects[i].transform.position.z-3 ), Quaternion.identity );
			}
			else if(playingObjects[i].objectType == ObjectType.Horizontal || playingObjects[i].objectType == ObjectType.Vertical )
			{
				explosion = (GameObject)Instantiate( GameScenePrefabs.instance.linePegExplosion
				[int.Parse(playingObjects[i].gameObject.name[15].ToString())-1], 
				new Vector3(playingObjects[i].transform.position.x, playingObjects[i].transform.position.y, playingObjects[i].transform.position.z-3), Quaternion.identity );
			}
			else
			{ 
				explosion = (GameObject)Instantiate( GameScenePrefabs.instance.pegExplosion
				[int.Parse(playingObjects[i].gameObject.name[15].ToString())-1], 
				new Vector3(playingObjects[i].transform.position.x, playingObjects[i].transform.position.y, playingObjects[i].transform.position.z-3), Quaternion.identity );
			}
			
			playingObjects[i].isBurstEffectPlayed = true;
			explosion.transform.localScale = _scale;
			StartCoroutine("ScaleOutSinglePeg", playingObjects[i]);
		}
	}
	
	/// <summary>
	/// After 0.2 s, shrinks the piece to 0.01 over 0.35 s, so it is visually gone about 0.55 s
	/// after the call. It sets the flag too, which is the only flag setter on the 4- and 5-piece
	/// path.
	/// </summary>
	private IEnumerator ScaleOutSinglePeg(object p)
	{
		yield return new WaitForSeconds(0.2f);
		iTween.ScaleTo( ((PlayingObject)p).gameObject, new Vector3(0.01f,0.01f,0.01f), 0.35f);
		((PlayingObject)p).isBurstEffectPlayed = true;
		yield return null;
	}

	/// <summary>
	/// Spawns a glow prefab on every batch piece. The instances are not kept.
	/// </summary>
	void Glow()
	{
		
		for(int i=0; i<playingObjectsToDestroy.Count; i++)
		{
			var ob = (GameObject)Instantiate( GameScenePrefabs.instance.glow, playingObjectsToDestroy[i].transform.position, Quaternion.identity );
		}
	}
	
	/// <summary>
	/// Builds the damage popup at centerOfBurst, 16 units lower on z. It computes batchDamage from
	/// the hero's itemPoppingSequence, fills the label, and grows the popup to start the callback
	/// chain. When the sequence is empty, batchDamage keeps its previous value.
	/// </summary>
	private void DisplayScore( )
	{
		if( displayScore)
		{
			GameObject score = null;

			 if(centerOfBurst == null)
			{
				if(playingObjectsToDestroy.Count > 0)
				{
					// Integer division picks the middle piece. A batch of 7 uses index 3, and a
					// batch of 4 uses index 2.
					centerOfBurst  = playingObjectsToDestroy[playingObjectsToDestroy.Count/2];
				}
				else
				{
					// With an empty batch, the popup is anchored to a fixed board cell: column 2,
					// slot 3.
					centerOfBurst = (PlayingObject)ColumnsManager.instance.gameColumns[2].playingObjectsScriptList[3];
				}
			}

			score = (GameObject)Instantiate(GameScenePrefabs.instance.scoreFont[int.Parse(
				centerOfBurst.gameObject.name[15].ToString())-1], centerOfBurst.transform.position + new Vector3(0, 0, -16), Quaternion.identity);
			
			// Spawned almost invisible so the later ScaleTo to 0.8 reads as a pop-in.
			score.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
			

			int comboMultiplier = 0;
			
			if( GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence.Count != 0 )
			{
				// Only the first popping step sets the base value, and each matching entry
				// overwrites batchDamage rather than adding to it, so the last entry of a handled type
				// wins. Normal pieces give count × baseDamage / 3; for example, 3 pieces at
				// baseDamage 30 give 30.
				for(int i=0; i<GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence[0].Count; i++)
				{
					if(GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence[0][i].objectType == ObjectType.None )
					{
						batchDamage = GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence[0][i].count 
								* (GameDirector.instance.GetManager().combatManager.Hero.heroModel.baseDamage / 3.0f);
					}
					else if( GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence[0][i].objectType == ObjectType.Horizontal ) 
					{
						if( GameDirector.instance.gameConstants.DEBUG)
						{
							Debug.Log("Per Peg Damage Of PowerUp  :BreakDown = "  
									+GameDirector.instance.GetManager().combatManager.Hero.heroModel.baseDamage);
						}
						if( GameDirector.instance.gameConstants.DEBUG)
						{
							Debug.Log("Per Peg Damage Of PowerUp = "  
									+ (GameDirector.instance.GetManager().combatManager.Hero.heroModel.baseDamage 
										- GameDirector.instance.GetManager().combatManager.Hero.heroModel.damageGain
										* GameDirector.instance.userModel.GetLevelsUnlocked() / 2.0f) /3.0f );
						}
						// Power-up steps subtract half of damageGain × unlocked levels from
						// baseDamage before dividing by 3. For example, count 3, baseDamage 50,
						// damageGain 4 and 5 levels give 3 × (50 − 10) / 3 = 40.
						batchDamage = GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence[0][i].count 
								*  (GameDirector.instance.GetManager().combatManager.Hero.heroModel.baseDamage
									- GameDirector.instance.GetManager().combatManager.Hero.heroModel.damageGain
									* GameDirector.instance.userModel.GetLevelsUnlocked() / 2.0f) /3.0f;
					}
					else if( GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence[0][i].objectType == ObjectType.Blast )
					{
						if( GameDirector.instance.gameConstants.DEBUG)
						{
							Debug.Log("Per Peg Damage Of PowerUp = "  
								+ (GameDirector.instance.GetManager().combatManager.Hero.heroModel.baseDamage 
									- GameDirector.instance.GetManager().combatManager.Hero.heroModel.damageGain
									* GameDirector.instance.userModel.GetLevelsUnlocked() / 2.0f) /3.0f );
						}
						batchDamage = GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence[0][i].count 
								*  (GameDirector.instance.GetManager().combatManager.Hero.heroModel.baseDamage
									- GameDirector.instance.GetManager().combatManager.Hero.heroModel.damageGain
									* GameDirector.instance.userModel.GetLevelsUnlocked() / 2.0f) /3.0f;
					}
					else if( GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence[0][i].objectType == ObjectType.Universal )
					{
						if( GameDirector.instance.gameConstants.DEBUG)
						{
							Debug.Log("Per Peg Damage Of PowerUp = "  
								+ (GameDirector.instance.GetManager().combatManager.Hero.heroModel.baseDamage 
									- GameDirector.instance.GetManager().combatManager.Hero.heroModel.damageGain
									* GameDirector.instance.userModel.GetLevelsUnlocked() / 2.0f) /3.0f );
						}
						batchDamage = GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence[0][i].count 
								*  (GameDirector.instance.GetManager().combatManager.Hero.heroModel.baseDamage
									- GameDirector.instance.GetManager().combatManager.Hero.heroModel.damageGain
									* GameDirector.instance.userModel.GetLevelsUnlocked() / 2.0f) /3.0f;
					}
				}
				
				// Each later cascade step raises batchDamage by a fraction looked up in damageCascade.
				// The lookup index is the step's count, clamped to the last slot, so a long
				// cascade never reads past the table.
				for(int i=1; i<GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence.Count; i++)
				{
					for(int j=0; j<GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence[i].Count; j++)
					{
						int index = GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence[i][j].count 
								< GameDirector.instance.GetManager().combatManager.Hero.damageCascade.Length 
									? GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence[i][j].count 
								: GameDirector.instance.GetManager().combatManager.Hero.damageCascade.Length - 1;
						
						// The int cast drops the fraction of each raise. With batchDamage 30 and a
						// table value of 0.25, batchDamage becomes 30 + 7 = 37 and comboMultiplier
						// becomes 25. comboMultiplier ends up reflecting only the last entry
						// processed.
						batchDamage += (int)(batchDamage * GameDirector.instance.GetManager().combatManager.Hero.damageCascade[index]);
						comboMultiplier = Mathf.RoundToInt(GameDirector.instance.GetManager().combatManager.Hero.damageCascade[index] * 100 );
					}
				}

				Debug.Log("totalDamage beforemultipleir = " + batchDamage);
				Debug.Log("totalDamage multipleir = " + GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS
							[ (int) GameDirector.instance.GetManager().combatManager.Hero.heroModel.heroType, (int)
								GameDirector.instance.GetManager().combatManager.LevelWaves[
									GameDirector.instance.GetManager().combatManager.CurrentWaveIndex].Enemies[
								GameDirector.instance.GetManager().combatManager.SelectedEnemyIndex].enemyModel.enemyType  ] );
				// Truncated before the subtraction below, so the stored running total is a whole
				// number.
				batchDamage = (int)batchDamage;
				Debug.Log("totalDamage = " + batchDamage);

				// batchDamage is reduced by the running total stored before this update, so the label
				// shows this batch's share. The manager's totalDamage is overwritten with the new
				// cumulative value.
				var previousTotalDamage = GameDirector.instance.GetManager().totalDamage;
				GameDirector.instance.GetManager().totalDamage = (int)batchDamage;
				// For example, a previous total of 40 and a new cumulative value of 55 leave
				// batchDamage at 15 for this popup.
				batchDamage -= (int)(previousTotalDamage);
			}

			batchDamage = Mathf.RoundToInt(batchDamage);

			// A single popping step shows the damage scaled by the hero-type × enemy-type
			// multiplier. A cascade shows only "+N%" instead, and AddToExisting treats that
			// leading '+' as a signal to add the scaled batchDamage.
			if(	GameDirector.instance.GetManager().combatManager.Hero.itemPoppingSequence.Count == 1)
			{
				// For example, batchDamage 15 with a multiplier of 1.5 shows 22, because the
				// product is truncated.
				score.transform.GetChild(0).gameObject.GetComponent<UILabel>().text = 
					 ((int)(batchDamage * GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[ (int) GameDirector.instance.GetManager().combatManager.Hero.heroModel.heroType, (int) GameDirector.instance.GetManager().combatManager.LevelWaves[ GameDirector.instance.GetManager().combatManager.CurrentWaveIndex].Enemies[ GameDirector.instance.GetManager().combatManager.SelectedEnemyIndex].enemyModel.enemyType  ] ) ).ToString();
			}
			else
			{
				score.transform.GetChild(0).gameObject.GetComponent<UILabel>().text = "+" + comboMultiplier+"%".ToString();
			}

			 score.transform.GetChild(0).gameObject.GetComponent<UILabel>().MarkAsChanged();

			// Grows the popup to 0.8 in 0.1 s. iTween then calls MoveScoreToTop on this component
			// by name with the popup, so renaming that method breaks the chain.
			iTween.ScaleTo(score, iTween.Hash("scale", new Vector3(.8f,.8f,.8f), "time", .1f, "oncompletetarget", gameObject, "oncomplete", "MoveScoreToTop", "oncompleteparams", score ));
		}
	}

	/// <summary>
	/// Plays the combo sound, sends a fireball from the popup to the hero, and flies the popup to
	/// the scene object named "ScoreTip" in 0.4 s before AddToExisting runs. The easeInCubic
	/// default set here applies to both tweens.
	/// </summary>
	private void MoveScoreToTop(Object score)
	{
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.ingameDamageCombo1);
		
		iTween.Defaults.easeType = iTween.EaseType.easeInCubic;

		// GameObject.Find returns null when no object has this name, and the tween below then
		// cannot read its position.
		var scoreTip = GameObject.Find("ScoreTip");

		var fireBall = (GameObject)Instantiate( GameScenePrefabs.instance.fireBall, ((GameObject)score).transform.position , Quaternion.identity );

		Vector3 fireballTargetPos = GameDirector.instance.GetManager().combatManager.Hero.transform.position;

		iTween.MoveTo( fireBall, new Vector3(fireballTargetPos.x + 0.31f, fireballTargetPos.y - 0.6f, -20), 0.4f );

		iTween.MoveTo( ((GameObject)score), iTween.Hash("position", new Vector3(scoreTip.transform.position.x, scoreTip.transform.position.y, scoreTip.transform.position.z),  "time", 0.4f, "oncompletetarget", gameObject, "oncomplete", "AddToExisting", "oncompleteparams", score ) );
	}

	/// <summary>
	/// Merges a finished popup into the running label. The first popup becomes prevScore itself.
	/// Later popups are added to its integer text and destroyed. It then pulses the running label
	/// and the damage label.
	/// </summary>
	private void AddToExisting(Object score)
	{
		if( GameDirector.instance.GetManager().prevScore != null )
		{
			int totalScore = 0;
			// When the popup shows "+N%", its text can't be parsed, so the value added is batchDamage
			// scaled by the same multiplier that DisplayScore uses. Any other popup holds a plain
			// integer and is parsed directly.
			if(((GameObject)score).transform.GetChild(0).gameObject.GetComponent<UILabel>().text[0] == '+')
			{
				// prevScore's text must parse as an integer here, since both branches run
				// int.Parse on it.
				totalScore = int.Parse(GameDirector.instance.GetManager().prevScore.transform.GetChild(0).gameObject.GetComponent<UILabel>().text) + 
							(int)(batchDamage * GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[ (int) GameDirector.instance.GetManager().combatManager.Hero.heroModel.heroType, (int) GameDirector.instance.GetManager().combatManager.LevelWaves[ GameDirector.instance.GetManager().combatManager.CurrentWaveIndex].Enemies[ GameDirector.instance.GetManager().combatManager.SelectedEnemyIndex].enemyModel.enemyType  ]);
			}
			else
			{
				totalScore = int.Parse(GameDirector.instance.GetManager().prevScore.transform.GetChild(0).gameObject.GetComponent<UILabel>().text) + 
							int.Parse(((GameObject)score).transform.GetChild(0).gameObject.GetComponent<UILabel>().text);
			}

			var label = GameDirector.instance.GetManager().prevScore.transform.GetChild(0).gameObject.GetComponent<UILabel>();
			label.text = totalScore.ToString();

			// Font by total: below 100 blue, below 250 green, below 500 yellow, otherwise red. For
			// example, 180 shows green.
			if (totalScore < 100 ) {
				label.font = GameScenePrefabs.instance.uiFontBlue;
			} else if (totalScore < 250 ) {
				label.font = GameScenePrefabs.instance.uiFontGreen;
			} else if (totalScore < 500 ) {
				label.font = GameScenePrefabs.instance.uiFontYellow;
			} else {
				label.font = GameScenePrefabs.instance.uiFontRed;
			}
			Destroy(	(GameObject)score );
		}
		else
		{ 
			GameDirector.instance.GetManager().prevScore = (GameObject)score; 
		}
		
		
		// The damage label is created once at a fixed position and reused. Its tiny starting scale
		// is what makes the first pulse grow it.
		if(GameDirector.instance.GetManager().damage == null)
		{
			GameDirector.instance.GetManager().damage = (GameObject)Instantiate( GameScenePrefabs.instance.damage, new Vector3( -2.4f, 4.44f, -11.25f),  Quaternion.identity);
			GameDirector.instance.GetManager().damage.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}

		var scale = 2f;
		// The 2 above is always overwritten: the very first match pulses to 0.9 and every later
		// one to 1. ScaleDownScore then returns both labels to 0.8.
		if(GameDirector.instance.GetManager().firstMatch)
		{
			scale = 0.9f;
		}
		else
		{
			scale = 1;
		}

		GameDirector.instance.GetManager().firstMatch = false;
		
		iTween.Defaults.easeType = iTween.EaseType.linear;
		iTween.ScaleTo(GameDirector.instance.GetManager().prevScore, iTween.Hash("scale", new Vector3(scale,scale,1), "time", 0.03f, "oncompletetarget", gameObject, "oncomplete", "ScaleDownScore", "oncompleteparams", GameDirector.instance.GetManager().prevScore ));
		iTween.ScaleTo(GameDirector.instance.GetManager().damage, 	iTween.Hash("scale", new Vector3(scale,scale,1), "time", 0.03f, "oncompletetarget", gameObject, "oncomplete", "ScaleDownScore", "oncompleteparams", GameDirector.instance.GetManager().damage ));
	}

	/// <summary>
	/// Runs the attack only when the cascade has ended and some damage has built up; otherwise it
	/// signals SwapSpecialObjects through callNow. When delayBusiness is set, the last logged
	/// blocker picks the boss animation. The log is non-empty then, because every place that sets
	/// delayBusiness also appends to it.
	/// </summary>
	public IEnumerator HeroAttack()
	{
		if( GameDirector.instance.GetManager().combatManager.Hero.numberOfItemsPoppedInCascade == 0 &&
			                GameDirector.instance.GetManager().totalDamage > 0 )
		{
			if( delayBusiness)
			{
				if( blockersBurstCount[ blockersBurstCount.Count-1 ] == BlockerBurstType.Disable ) 
				{
					GameDirector.instance.GetManager().combatManager.RunBossSpellFailAnimation();
				}
				else if( blockersBurstCount[ blockersBurstCount.Count-1 ] == BlockerBurstType.Haunt ) 
				{
					GameDirector.instance.GetManager().combatManager.RunBossTauntAnimation();
					HauntedEffect();
				}
			}

			// Polled every 0.02 s. busy is cleared by ScaleDownScore, HauntedEffectCoroutine or
			// ReleaseBusy, depending on which blockers burst.
			while (busy) 
			{
				yield return new WaitForSeconds (0.02f);
			}
				// The score labels shrink 0.43 s after the attack starts.
				Invoke("ScaleOutScore", 0.43f);
				GameDirector.instance.GetManager().combatManager.HeroAttack();
		}
		else 
		{
			SwapTwoObject.instance.GetComponent<SwapSpecialObjects>().callNow = true;			
		}
		yield return null;
	}

	/// <summary>
	/// Second half of the pulse started in AddToExisting: the label drops back to 0.8 over 0.03 s.
	/// </summary>
	void ScaleDownScore(Object score) 
	{
		
		iTween.ScaleTo((GameObject)score, iTween.Hash("scale", new Vector3(.8f,.8f,1), "time", .03f));
		// busy is released here only when no blocker was burst. Otherwise, for haunted pieces,
		// HauntedEffectCoroutine clears it after applying damage, for disabled ones
		// CombatManager.RunBossSpellFailAnimation, or the boss at the end of its fail animation.
		if(!delayBusiness)
		{
			busy = false;
		}
	}

	/// <summary>
	/// Sent by the boss when its spell-fail animation, played for a burst Disabled blocker, ends.
	/// </summary>
	void ReleaseBusy()
	{
		busy = false;
	}

	/// <summary>
	/// Stops any running tweens on the labels before shrinking them so a pending pulse cannot undo
	/// the shrink. Only prevScore's shrink triggers SetDamagePrevScoreToZero.
	/// </summary>
	void ScaleOutScore()
	{
		iTween.Defaults.easeType = iTween.EaseType.easeInQuint;

		if( GameDirector.instance.GetManager().prevScore != null ){
			iTween.Stop(GameDirector.instance.GetManager().prevScore);
			iTween.ScaleTo(GameDirector.instance.GetManager().prevScore, iTween.Hash("scale", new Vector3(.01f,.01f,.01f), "time", .04f, "oncompletetarget", gameObject, "oncomplete", "SetDamagePrevScoreToZero" ));
		}

		if( GameDirector.instance.GetManager().prevScore != null ){
			iTween.Stop(GameDirector.instance.GetManager().damage);
			iTween.ScaleTo(GameDirector.instance.GetManager().damage, new Vector3(.01f,.01f,.01f), .04f );
		}
	}
	
	/// <summary>
	/// Resets the running label to "0" while it is hidden, so the next AddToExisting parses 0 and
	/// starts a fresh total on the same object.
	/// </summary>
	void SetDamagePrevScoreToZero() 
	{
		GameDirector.instance.GetManager().prevScore.transform.GetChild(0).gameObject.GetComponent<UILabel>().text = "0";
	}
}
