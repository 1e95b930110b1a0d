using UnityEngine;

/// <summary>
/// The earthquake effect of the stun power-up, placed under the enemy it hits.
/// </summary>
public class EarthquakeSpell : MonoBehaviour
{
	public Enemy enemy;
}
