using UnityEngine;

/// <summary>
/// Animations of the Game scene's UI (on "UI Root (2D)"): the boss-fight intro and the enemy
/// health bar.
/// </summary>
public class GameUIAnimations : MonoBehaviour
{
	public void AnimateBossFight()
	{
	}

	public void AnimateEnemyHealthBar()
	{
	}
}
