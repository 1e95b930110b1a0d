using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One peg on the match-3 board, held by its column at row indexInColumn (row 0 on top). Its
/// colour is the digit at character 15 of its name, as PegDestroyer reads it to pick the
/// explosion; a universal peg has none. Pegs of one colour match whatever their type.
/// </summary>
public class PlayingObject : MonoBehaviour
{
	public ObjectType objectType;
	public ColumnScript myColumnScript;
	public int indexInColumn;

	/// <summary>
	/// The four direct neighbours: left, right, up, down (PegDestroyer reads 0/1 as the row and 2/3
	/// as the column); an entry is null at the board edge.
	/// </summary>
	public PlayingObject[] adjacentItems = new PlayingObject[4];

	public bool isBurstEffectPlayed;
	public bool isDestroyed;
	/// <summary>
	/// What burst this peg: "normal" for a plain match, else the type of the special peg whose
	/// burst takes it.
	/// </summary>
	public string burstBy;

	public int GetColour()
	{
		if(objectType == ObjectType.Universal) {
			return 0;
		}
		return int.Parse(name[15].ToString());
	}

	/// <summary>
	/// True when trading places with one of its neighbours puts this peg in a line of three. The
	/// blockers then aim at that move: this peg is the one to swap or haunt, the neighbour the one
	/// to disable or thug.
	/// </summary>
	public bool CheckIfInSomeMatch(MatchType matchType)
	{
		foreach(PlayingObject other in adjacentItems) {
			if(other != null && objectType != ObjectType.Disabled && other.objectType != ObjectType.Disabled
				&& MakesLine(GetColour(), other.myColumnScript.columnIndex, other.indexInColumn, this, other)) {
				BoardOperations.instance.PlayingObjectToSwapOrHaunt = this;
				BoardOperations.instance.PlayingObjectToDisableOrThug = other;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when this peg stands in a line of three or more of its colour as the board is now.
	/// </summary>
	public bool CheckIfCanBrustNewlyAddedExcludeNew(BurstType burstType)
	{
		return MakesLine(GetColour(), myColumnScript.columnIndex, indexInColumn, null, null);
	}

	/// <summary>
	/// True when colour at (column, row) would stand in a line of three, the cells of first and
	/// second read as traded.
	/// </summary>
	public static bool MakesLine(int colour, int column, int row, PlayingObject first, PlayingObject second)
	{
		return colour > 0 && (Run(colour, column, row, 1, 0, first, second) + Run(colour, column, row, -1, 0, first, second) >= 2
			|| Run(colour, column, row, 0, 1, first, second) + Run(colour, column, row, 0, -1, first, second) >= 2);
	}

	static int Run(int colour, int column, int row, int dx, int dy, PlayingObject first, PlayingObject second)
	{
		int count = 0;
		for(PlayingObject peg = ColumnsManager.instance.PegAt(column + dx, row + dy); peg != null; peg = ColumnsManager.instance.PegAt(column + dx * (count + 1), row + dy * (count + 1))) {
			if(peg == first) {
				peg = second;
			} else if(peg == second) {
				peg = first;
			}
			if(peg.GetColour() != colour) {
				break;
			}
			count++;
		}
		return count;
	}

	/// <summary>
	/// The pegs around this one, diagonals included.
	/// </summary>
	public List<PlayingObject> GetEightNonNullAdjacentItems()
	{
		List<PlayingObject> items = new List<PlayingObject>();
		for(int dx = -1; dx <= 1; dx++) {
			for(int dy = -1; dy <= 1; dy++) {
				PlayingObject peg = ColumnsManager.instance.PegAt(myColumnScript.columnIndex + dx, indexInColumn + dy);
				if(peg != null && peg != this) {
					items.Add(peg);
				}
			}
		}
		return items;
	}
}
