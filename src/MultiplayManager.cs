using UnityEngine;

/// <summary>
/// This script controls the direction for Versus mode while the game is running. 
/// </summary>
public class MultiplayManager : GameManager {
	/// <summary>
	/// Nothing in this class reads or writes this flag yet.
	/// </summary>
	private bool createTurn; /*!< Bool used to set whether the turn should be created or not*/

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update () {
	}

	/// <summary>
	/// Creates the challenge. Unlike the base class the challenge is currently not created.
	/// </summary>
	public override void CreateChallenge(){
	}

	/// <summary>
	/// Adds the score, depending on the game result.
	/// </summary>
	public override void AddScore()
	{
	}

	/// <summary>
	/// Shows the exit dialog to check if the player wants to STOP their ongoing versus duel
	/// </summary>
	void ShowExitDialog(){
	}
}
