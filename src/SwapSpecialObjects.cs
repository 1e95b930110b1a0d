using UnityEngine;

/// <summary>
/// Handles a swap of two special pegs; CombatManager and PegDestroyer set callNow when the turn
/// may go on to it.
/// </summary>
public class SwapSpecialObjects : MonoBehaviour
{
	public bool callNow;
}
