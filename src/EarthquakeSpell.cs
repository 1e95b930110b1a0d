using UnityEngine;

/// <summary>
/// The earthquake effect of the stun power-up, placed under the enemy it hits. It stays while that
/// enemy is stunned and alive.
/// </summary>
public class EarthquakeSpell : MonoBehaviour
{
	public Enemy enemy;

	void Update()
	{
		if(enemy == null || !enemy.isStunned || enemy.isDead) {
			Destroy(gameObject);
		}
	}
}
