using UnityEngine;

/// <summary>
/// Swaps two pegs on the board; its object also carries the SwapSpecialObjects component.
/// Reached through instance.
/// </summary>
public class SwapTwoObject : MonoBehaviour
{
	public static SwapTwoObject instance = null;

	void Awake()
	{
		instance = this;
	}
}
