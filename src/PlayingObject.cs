using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One peg on the match-3 board, held by its column at row indexInColumn.
/// </summary>
public class PlayingObject : MonoBehaviour
{
	public ObjectType objectType;
	public ColumnScript myColumnScript;
	public int indexInColumn;

	/// <summary>
	/// The four direct neighbours; an entry is null at the board edge.
	/// </summary>
	public PlayingObject[] adjacentItems = new PlayingObject[4];

	public bool isBurstEffectPlayed;
	public bool isDestroyed;
	/// <summary>
	/// What burst this peg: "normal" for a plain match.
	/// </summary>
	public string burstBy;

	public bool CheckIfInSomeMatch(MatchType matchType)
	{
		return false;
	}

	public bool CheckIfCanBrustNewlyAddedExcludeNew(BurstType burstType)
	{
		return false;
	}

	public List<PlayingObject> GetEightNonNullAdjacentItems()
	{
		return null;
	}
}
