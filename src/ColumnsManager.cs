using UnityEngine;

/// <summary>
/// Builds and fills the board columns of the Game scene. Reached through instance.
/// </summary>
public class ColumnsManager : MonoBehaviour
{
	public static ColumnsManager instance = null;

	public ColumnScript[] gameColumns;

	/// <summary>
	/// Becomes true once every column is filled; tutorial coroutines wait on it before they point
	/// at pegs.
	/// </summary>
	public bool ColumnPopulationDone;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Returns the number of special pegs on the board, one entry per kind.
	/// </summary>
	public int[] GetSpecialPegsCountArray()
	{
		return null;
	}
}
