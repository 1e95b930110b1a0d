using UnityEngine;

/// <summary>
/// One enemy of a level wave, the counterpart of Hero. CombatManager drives it: it attacks, takes
/// damage, can be stunned or made to miss for a number of moves, and reports the end of an
/// animation through a CallBackObject.
/// </summary>
public class Enemy : MonoBehaviour
{
	public EnemyModel enemyModel;
	public LWFSampleObject lwf;

	public float currentHealth;
	public bool isDead;

	/// <summary>
	/// Set by the miss power-up: while missMovesDuration lasts, each turn the enemy misses with
	/// probability missChance. missObject is the effect shown over it meanwhile.
	/// </summary>
	public bool isMissed;
	public float missChance;
	public int missMovesDuration;
	public GameObject missObject;

	/// <summary>
	/// Set by the stun and earthquake power-ups; counted down once per turn.
	/// </summary>
	public bool isStunned;
	public int stunMovesDuration;

	public CallBackObject callback;
	public bool callbackCalled;

	public void SetEventHandlers()
	{
	}

	public void Attack()
	{
	}

	/// <summary>
	/// Takes the hero's hit and returns the damage left over for the next enemy.
	/// </summary>
	public float Hurt()
	{
		return 0f;
	}

	/// <summary>
	/// Takes a spell's damage and returns the damage left over for the next enemy.
	/// </summary>
	public float HurtMagically(float damage)
	{
		return 0f;
	}

	public void SetAnimationCallback(CallBackObject callback)
	{
		this.callback = callback;
	}

	public void SetIdle()
	{
	}

	public void StunObjectInstantiation()
	{
	}

	/// <summary>
	/// Called by name through the CallBackObject that CombatManager sets after a melee attack.
	/// </summary>
	public void JumpBackToOriginalPosition()
	{
	}
}
