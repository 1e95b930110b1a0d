using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The board controller of the Game scene: swaps, matches and refills, and the pegs that the
/// blocker enemies pick as targets. Reached through instance. A move runs: SwapTwoObject trades
/// two pegs, the lines they make burst through PegDestroyer, the columns refill and burst again
/// while the fall makes lines, then PegDestroyer makes the hero attack.
/// </summary>
public class BoardOperations : MonoBehaviour
{
	public static BoardOperations instance = null;

	public DifficultyManager difficultyManager;
	public PegDestroyer pegDestroyer;
	public BlockersManager blockersManager;

	/// <summary>
	/// Pegs that BlockersManager swaps or haunts, and disables or thugs, on the next blocker turn.
	/// PlayingObject.CheckIfInSomeMatch sets them.
	/// </summary>
	public PlayingObject PlayingObjectToSwapOrHaunt;
	public PlayingObject PlayingObjectToDisableOrThug;

	/// <summary>
	/// Seconds to wait before the board goes on; PegDestroyer sets it from the bursts it plays.
	/// </summary>
	public float delay;

	public bool IsBoardTouchEnabled;

	/// <summary>
	/// The centres of this batch's matches of four or more, and the special peg each leaves in its
	/// place at the refill.
	/// </summary>
	private List<PlayingObject> specialCentres = new List<PlayingObject>();
	private List<ObjectType> specialTypes = new List<ObjectType>();

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Sets every peg's adjacentItems from the columns.
	/// </summary>
	public void AssignNeighboursForSwap()
	{
		ColumnsManager columns = ColumnsManager.instance;
		foreach(ColumnScript column in columns.gameColumns) {
			for(int row = 0; row < column.playingObjectsScriptList.Count; row++) {
				PlayingObject peg = (PlayingObject)column.playingObjectsScriptList[row];
				peg.adjacentItems[0] = columns.PegAt(column.columnIndex - 1, row);
				peg.adjacentItems[1] = columns.PegAt(column.columnIndex + 1, row);
				peg.adjacentItems[2] = columns.PegAt(column.columnIndex, row - 1);
				peg.adjacentItems[3] = columns.PegAt(column.columnIndex, row + 1);
			}
		}
	}

	/// <summary>
	/// Opens a player's move: what the last move left for the hero, the score and the blocker
	/// bursts is cleared.
	/// </summary>
	public void StartMove()
	{
		Hero hero = GameDirector.instance.GetManager().combatManager.Hero;
		hero.itemPoppingSequence = new List<List<BurstedPegs>>();
		hero.lastNoOfItemsPopped = 0;
		GameDirector.instance.GetManager().totalDamage = 0;
		pegDestroyer.delayBusiness = false;
		pegDestroyer.blockersBurstCount.Clear();
	}

	/// <summary>
	/// Trades the places of two pegs: columns, rows, parents and neighbours.
	/// </summary>
	public void SwapPegs(PlayingObject first, PlayingObject second)
	{
		ColumnScript column = first.myColumnScript;
		int row = first.indexInColumn;
		Place(first, second.myColumnScript, second.indexInColumn);
		Place(second, column, row);
		AssignNeighboursForSwap();
	}

	void Place(PlayingObject peg, ColumnScript column, int row)
	{
		peg.transform.parent = column.transform;
		peg.transform.localPosition = new Vector3(0, -row * GameDirector.instance.gameConstants.GAP_BETWEEN_OBJECTS, 0);
		peg.myColumnScript = column;
		peg.indexInColumn = row;
		column.playingObjectsScriptList[row] = peg;
	}

	/// <summary>
	/// Bursts every line of three or more on the board. A line of four leaves a horizontal or
	/// vertical peg in its centre, a line of five a universal one, a row and a column that cross a
	/// blast; the centre is the swapped peg when it is in the match. False when there is no line.
	/// </summary>
	public bool BurstMatches(PlayingObject first, PlayingObject second)
	{
		List<PlayingObject> batch = new List<PlayingObject>();
		PlayingObject centre = null;
		ObjectType firstSpecial = ObjectType.None;
		foreach(List<PlayingObject> match in FindMatches()) {
			ObjectType special = SpecialOf(match);
			PlayingObject matchCentre = match.Contains(first) ? first : match.Contains(second) ? second : match[match.Count / 2];
			if(special != ObjectType.None) {
				specialCentres.Add(matchCentre);
				specialTypes.Add(special);
			}
			if(centre == null) {
				centre = matchCentre;
				firstSpecial = special;
			}
			foreach(PlayingObject peg in match) {
				peg.burstBy = "normal";
				batch.Add(peg);
			}
		}
		if(centre == null) {
			return false;
		}
		SoundFxManager sounds = SoundFxManager.instance;
		sounds.PlaySound(firstSpecial == ObjectType.None ? sounds.match3 : firstSpecial == ObjectType.Universal ? sounds.match5 : firstSpecial == ObjectType.Blast ? sounds.match5L : sounds.match4);
		BurstBatch(batch, centre, true);
		return true;
	}

	/// <summary>
	/// The pegs of one colour that stand in lines, each group joined through neighbours.
	/// </summary>
	List<List<PlayingObject>> FindMatches()
	{
		List<PlayingObject> inLines = new List<PlayingObject>();
		foreach(ColumnScript column in ColumnsManager.instance.gameColumns) {
			foreach(PlayingObject peg in column.playingObjectsScriptList) {
				if(peg.CheckIfCanBrustNewlyAddedExcludeNew(BurstType.Burst3Excluded)) {
					inLines.Add(peg);
				}
			}
		}
		List<List<PlayingObject>> matches = new List<List<PlayingObject>>();
		while(inLines.Count > 0) {
			List<PlayingObject> match = new List<PlayingObject>();
			match.Add(inLines[0]);
			inLines.RemoveAt(0);
			for(int i = 0; i < match.Count; i++) {
				foreach(PlayingObject next in match[i].adjacentItems) {
					if(next != null && inLines.Contains(next) && next.GetColour() == match[i].GetColour()) {
						match.Add(next);
						inLines.Remove(next);
					}
				}
			}
			matches.Add(match);
		}
		return matches;
	}

	ObjectType SpecialOf(List<PlayingObject> match)
	{
		int longestRow = 0, longestColumn = 0;
		foreach(PlayingObject peg in match) {
			longestRow = Mathf.Max(longestRow, LineIn(match, peg, 1, 0));
			longestColumn = Mathf.Max(longestColumn, LineIn(match, peg, 0, 1));
		}
		if(longestRow >= 5 || longestColumn >= 5) {
			return ObjectType.Universal;
		} else if(longestRow >= 3 && longestColumn >= 3) {
			return ObjectType.Blast;
		} else if(longestRow == 4) {
			return ObjectType.Horizontal;
		} else if(longestColumn == 4) {
			return ObjectType.Vertical;
		}
		return ObjectType.None;
	}

	int LineIn(List<PlayingObject> match, PlayingObject peg, int dx, int dy)
	{
		int length = 1;
		for(int side = -1; side <= 1; side += 2) {
			for(int step = 1; match.Contains(ColumnsManager.instance.PegAt(peg.myColumnScript.columnIndex + dx * step * side, peg.indexInColumn + dy * step * side)); step++) {
				length++;
			}
		}
		return length;
	}

	/// <summary>
	/// Hands a batch, its pegs' burstBy set, to PegDestroyer. With spread, the pegs that its special
	/// pegs burst join it (their row, their column, the eight around a blast), so that
	/// PegDestroyer's sweeps find them. The hero's popping sequence takes the batch in, counted by
	/// what burst each peg. Without spread (two special pegs traded) the batch is no blow: it shows
	/// no score and stays out of the sequence, as the power the pair summons hurts the enemies.
	/// </summary>
	public void BurstBatch(List<PlayingObject> batch, PlayingObject centre, bool spread)
	{
		for(int i = 0; spread && i < batch.Count; i++) {
			foreach(PlayingObject hit in Covered(batch[i])) {
				if(!batch.Contains(hit)) {
					hit.burstBy = batch[i].objectType.ToString();
					batch.Add(hit);
				}
			}
		}
		List<BurstedPegs> bursted = new List<BurstedPegs>();
		foreach(ObjectType type in new ObjectType[] { ObjectType.None, ObjectType.Horizontal, ObjectType.Vertical, ObjectType.Blast, ObjectType.Universal }) {
			string by = type == ObjectType.None ? "normal" : type.ToString();
			int count = batch.FindAll(peg => peg.burstBy == by).Count;
			if(count > 0) {
				bursted.Add(new BurstedPegs(count, type));
			}
		}
		Hero hero = GameDirector.instance.GetManager().combatManager.Hero;
		if(spread) {
			hero.itemPoppingSequence.Add(bursted);
		}
		hero.numberOfItemsPoppedInCascade = batch.Count;
		hero.lastNoOfItemsPopped += batch.Count;
		pegDestroyer.playingObjectsToDestroy = batch;
		pegDestroyer.centerOfBurst = centre;
		pegDestroyer.destroyThisBatch(spread);
	}

	List<PlayingObject> Covered(PlayingObject peg)
	{
		if(peg.objectType == ObjectType.Blast) {
			return peg.GetEightNonNullAdjacentItems();
		}
		List<PlayingObject> pegs = new List<PlayingObject>();
		for(int i = 0; i < LevelStructure.instance.numberOfRows || i < ColumnsManager.instance.gameColumns.Length; i++) {
			PlayingObject hit = null;
			if(peg.objectType == ObjectType.Horizontal) {
				hit = ColumnsManager.instance.PegAt(i, peg.indexInColumn);
			} else if(peg.objectType == ObjectType.Vertical) {
				hit = ColumnsManager.instance.PegAt(peg.myColumnScript.columnIndex, i);
			}
			if(hit != null) {
				pegs.Add(hit);
			}
		}
		return pegs;
	}

	/// <summary>
	/// Called by PegDestroyer once a batch has burst.
	/// </summary>
	public void AddMissingItems()
	{
		StartCoroutine(RefillColumns());
	}

	/// <summary>
	/// The burst pegs go and those above fall; a special peg takes the place of each match centre;
	/// new pegs fall in from above. Then the lines the fall made burst, or the move ends, the board
	/// recoloured first if no swap on it makes a line.
	/// </summary>
	IEnumerator RefillColumns()
	{
		yield return new WaitForSeconds(delay);
		if(difficultyManager.currentMoveInfo != null) {
			difficultyManager.UpdateProbabilityOfMatches();
		}
		int rows = LevelStructure.instance.numberOfRows;
		int[] missing = new int[ColumnsManager.instance.gameColumns.Length];
		foreach(ColumnScript column in ColumnsManager.instance.gameColumns) {
			List<PlayingObject> kept = new List<PlayingObject>();
			for(int row = rows - 1; row >= 0; row--) {
				PlayingObject peg = (PlayingObject)column.playingObjectsScriptList[row];
				if(!peg.isBurstEffectPlayed) {
					kept.Add(peg);
					continue;
				}
				peg.isDestroyed = true;
				Destroy(peg.gameObject, 0.4f);
				int special = specialCentres.IndexOf(peg);
				if(special >= 0) {
					kept.Add(ColumnsManager.instance.AddPeg(specialTypes[special], peg.GetColour(), column, row, row));
				}
			}
			missing[column.columnIndex] = rows - kept.Count;
			for(int row = 0; row < rows; row++) {
				column.playingObjectsScriptList[row] = row < missing[column.columnIndex] ? null : kept[rows - 1 - row];
			}
			for(int i = 0; i < kept.Count; i++) {
				ColumnsManager.instance.DropPeg(kept[i], rows - 1 - i);
			}
		}
		specialCentres.Clear();
		specialTypes.Clear();
		for(int row = rows - 1; row >= 0; row--) {
			foreach(ColumnScript column in ColumnsManager.instance.gameColumns) {
				if(row < missing[column.columnIndex]) {
					ColumnsManager.instance.DropPeg(ColumnsManager.instance.AddPeg(ObjectType.None, NewColour(column.columnIndex, row), column, row, row - missing[column.columnIndex]), row);
				}
			}
		}
		AssignNeighboursForSwap();
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.pegFalls);
		yield return new WaitForSeconds(GameDirector.instance.gameConstants.OBJECT_FALLING_DURATION);
		if(!BurstMatches(null, null)) {
			RecolourUntilMove();
			StartCoroutine(EndMove());
		}
	}

	/// <summary>
	/// While no swap makes a line, every plain peg is replaced by one of a new colour, picked as the
	/// first fill picks it (ColumnsManager.FreeColour), tried at most TRIES_TO_REMOVE_MATCHES times.
	/// </summary>
	public void RecolourUntilMove()
	{
		for(int tries = 0; tries < GameDirector.instance.gameConstants.TRIES_TO_REMOVE_MATCHES && !HasMove(); tries++) {
			foreach(ColumnScript column in ColumnsManager.instance.gameColumns) {
				for(int row = 0; row < column.playingObjectsScriptList.Count; row++) {
					PlayingObject peg = (PlayingObject)column.playingObjectsScriptList[row];
					if(peg.objectType == ObjectType.None) {
						Destroy(peg.gameObject);
						ColumnsManager.instance.AddPeg(ObjectType.None, ColumnsManager.instance.FreeColour(column.columnIndex, row), column, row, row);
					}
				}
			}
			AssignNeighboursForSwap();
		}
	}

	/// <summary>
	/// True when some peg, traded with a neighbour, stands in a line of three (as
	/// PlayingObject.CheckIfInSomeMatch finds it, without setting the blockers' targets).
	/// </summary>
	bool HasMove()
	{
		foreach(ColumnScript column in ColumnsManager.instance.gameColumns) {
			foreach(PlayingObject peg in column.playingObjectsScriptList) {
				foreach(PlayingObject other in peg.adjacentItems) {
					if(other != null && peg.objectType != ObjectType.Disabled && other.objectType != ObjectType.Disabled
						&& PlayingObject.MakesLine(peg.GetColour(), other.myColumnScript.columnIndex, other.indexInColumn, peg, other)) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A new peg's colour. While the difficulty curve wants more damage (currentProbabilty above 0)
	/// it makes a line as often as that chance, while it wants less it avoids one as often, tried at
	/// most TRIES_TO_REMOVE_MATCHES times.
	/// </summary>
	int NewColour(int column, int row)
	{
		int colours = GameScenePrefabs.instance.playingObjectPrefabs.Length;
		float chance = difficultyManager.currentProbabilty;
		bool wantLine = chance > 0 && Random.value < chance;
		bool steer = wantLine || chance < 0 && Random.value < -chance;
		int colour = Random.Range(1, colours + 1);
		for(int tries = 0; steer && tries < GameDirector.instance.gameConstants.TRIES_TO_REMOVE_MATCHES && PlayingObject.MakesLine(colour, column, row, null, null) != wantLine; tries++) {
			colour = Random.Range(1, colours + 1);
		}
		return colour;
	}

	/// <summary>
	/// A swap that made no line: DifficultyManager counts it (each after the first lowers the
	/// winning chance) and the move ends with nothing burst.
	/// </summary>
	public void InvalidMove()
	{
		difficultyManager.invalidMovesCount++;
		difficultyManager.InvalidMoveChanceManipulation();
		StartCoroutine(EndMove());
	}

	/// <summary>
	/// Ends the board's part of a move: PegDestroyer makes the hero attack with what burst. With
	/// nothing to attack with it lets the turn go on at once (SwapSpecialObjects.callNow), and the
	/// turn ends here; otherwise it ends after the enemies hit back (CombatManager), or once the
	/// next wave is in place. Touch stays off until then.
	/// </summary>
	IEnumerator EndMove()
	{
		GameDirector.instance.GetManager().combatManager.Hero.numberOfItemsPoppedInCascade = 0;
		SwapSpecialObjects swapSpecial = SwapTwoObject.instance.GetComponent<SwapSpecialObjects>();
		swapSpecial.callNow = false;
		yield return StartCoroutine(pegDestroyer.HeroAttack());
		if(swapSpecial.callNow) {
			GameDirector.instance.GetManager().TurnComplete();
			TurnComplete();
		}
	}

	/// <summary>
	/// The end of a turn: the board takes touches again. On a blocking or boss wave the enemy casts
	/// one blocker of a kind picked at random (which holds touch back until it is cast), unless the
	/// wave has just changed (BlockersAddingPermission, cleared by CombatManager.MoveToNextWave,
	/// holds it back once).
	/// </summary>
	public void TurnComplete()
	{
		IsBoardTouchEnabled = true;
		CombatManager combat = GameDirector.instance.GetManager().combatManager;
		if(blockersManager.BlockersAddingPermission && combat.CurrentWaveIndex < combat.LevelWaves.Count && combat.LevelWaves[combat.CurrentWaveIndex].levelType != LevelType.Regular) {
			switch(Random.Range(0, 4)) {
			case 0:
				blockersManager.randomlyDisablePeg();
				break;
			case 1:
				blockersManager.randomlySwapPegs(1);
				break;
			case 2:
				blockersManager.randomlyThugPeg();
				break;
			default:
				blockersManager.randomlyHauntPeg();
				break;
			}
		}
		blockersManager.BlockersAddingPermission = true;
	}
}
