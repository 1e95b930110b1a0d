/*
 * Holds move results for one combination of three enemies, along with damage and display values.
 */
using UnityEngine;

public class TotalMovesInfo
{
	private int[] enemyCombination;
	public bool isOutbound;
	public int moves;	
	public int displayMoves;
	public float averageDamage;


	public TotalMovesInfo()
	{
		enemyCombination = new int[3];
	}

	/// <summary>
	/// Copies only the first three values into the owned array, so later changes to the caller's
	/// array do not affect it; a shorter array throws.
	/// </summary>
	public void SetEnemyCombination(int[] enemyCombination)
	{		
		this.enemyCombination[0] = enemyCombination[0];
		this.enemyCombination[1] = enemyCombination[1];
		this.enemyCombination[2] = enemyCombination[2];
	}

	/// <summary>
	/// Returns a new copy, so callers cannot change the stored combination.
	/// </summary>
	public int[] GetEnemyCombination()
	{
		int[] finalEnemyCombo = new int[3];
		finalEnemyCombo[0] = enemyCombination[0];
		finalEnemyCombo[1] = enemyCombination[1];
		finalEnemyCombo[2] = enemyCombination[2];
		return finalEnemyCombo;
	}
}
