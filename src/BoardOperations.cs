using UnityEngine;

/// <summary>
/// The board controller of the Game scene: swaps, matches and refills, and the pegs that the
/// blocker enemies pick as targets. Reached through instance.
/// </summary>
public class BoardOperations : MonoBehaviour
{
	public static BoardOperations instance = null;

	public DifficultyManager difficultyManager;
	public PegDestroyer pegDestroyer;
	public BlockersManager blockersManager;

	/// <summary>
	/// Pegs that BlockersManager swaps or haunts, and disables or thugs, on the next blocker turn.
	/// </summary>
	public PlayingObject PlayingObjectToSwapOrHaunt;
	public PlayingObject PlayingObjectToDisableOrThug;

	/// <summary>
	/// Seconds to wait before the board goes on; PegDestroyer sets it from the bursts it plays.
	/// </summary>
	public float delay;

	public bool IsBoardTouchEnabled;

	void Awake()
	{
		instance = this;
	}

	public void AssignNeighboursForSwap()
	{
	}

	public void TurnComplete()
	{
	}

	public void AddMissingItems()
	{
	}
}
