/*
 * Orders TotalMovesInfo items by their moves field, smallest first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MovesSortingClass : IComparer<TotalMovesInfo>
{
	public int Compare(TotalMovesInfo x, TotalMovesInfo y)
	{
		return x.moves.CompareTo(y.moves);
	}
}
