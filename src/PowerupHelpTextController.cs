using UnityEngine;

/// <summary>
/// Shows the help text of a power-up; CombatManager sets text and transparentOverlay, then calls
/// startEffect.
/// </summary>
public class PowerupHelpTextController : MonoBehaviour
{
	public string text;
	public GameObject transparentOverlay;

	public void startEffect()
	{
	}
}
