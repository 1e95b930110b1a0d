using UnityEngine;
using LWF;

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
	/// <summary>
	/// True once the callback set for this animation has been sent.
	/// </summary>
	public bool callbackCalled;

	private Vector3 originalPosition;
	private GameObject stunObject;

	/// <summary>
	/// Must run after lwf is assigned. "impactPoint" (the hit of an attack) and "finished" both
	/// send the callback; it is cleared as it is sent, so a callback set by its receiver waits for
	/// the next event. A finished clip goes back to idle first, so a clip the callback starts
	/// (a ranged enemy's attack after its hurt clip) plays on.
	/// </summary>
	public void SetEventHandlers()
	{
		lwf.AddEventHandler("finished", delegate(Movie movie, Button button) {
			SetIdle();
			CallCallbackMethod();
		}, null);

		lwf.AddEventHandler("impactPoint", delegate(Movie movie, Button button) {
			CallCallbackMethod();
		}, null);
	}

	void Update()
	{
		// The stun effect goes once the stun is over or the enemy died.
		if(stunObject != null && (!isStunned || isDead)) {
			Destroy(stunObject);
		}
	}

	/// <summary>
	/// A melee enemy jumps to the hero and strikes, a ranged one strikes from its place. The
	/// callback CombatManager set (HeroHurt or HeroEvaded) is sent at the hit.
	/// </summary>
	public virtual void Attack()
	{
		if(isDead) {
			return;
		}
		originalPosition = transform.position;
		if(enemyModel.attackType == AttackType.Melee) {
			Vector3 heroPosition = GameDirector.instance.GetManager().combatManager.Hero.transform.position;
			lwf.PlayClip("Run");
			iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(heroPosition.x + 1.5f, heroPosition.y, transform.position.z), "time", 0.3f, "oncompletetarget", gameObject, "oncomplete", "PlayAttackClip"));
		} else {
			PlayAttackClip();
		}
	}

	void PlayAttackClip()
	{
		lwf.PlayClip("Attack");
	}

	/// <summary>
	/// Called by name through the CallBackObject that CombatManager sets after a melee attack.
	/// </summary>
	public void JumpBackToOriginalPosition()
	{
		if(isDead) {
			return;
		}
		lwf.PlayClip("ReverseJump");
		iTween.MoveTo(gameObject, iTween.Hash("position", originalPosition, "time", 0.3f, "oncompletetarget", gameObject, "oncomplete", "SetIdle"));
	}

	/// <summary>
	/// Takes the hero's hit, the hero's damage times the hero-against-enemy multiplier, and returns
	/// the damage left over for the next enemy.
	/// </summary>
	public float Hurt()
	{
		Hero hero = GameDirector.instance.GetManager().combatManager.Hero;
		return ReduceHealth(hero.damage * GameDirector.instance.gameConstants.DAMAGE_MULTIPLIERS[(int)hero.heroModel.heroType, (int)enemyModel.enemyType]);
	}

	/// <summary>
	/// Takes a spell's damage and returns the damage left over for the next enemy.
	/// </summary>
	public float HurtMagically(float damage)
	{
		return ReduceHealth(damage);
	}

	private float ReduceHealth(float damage)
	{
		float remainingDamage = damage - currentHealth;
		if(remainingDamage >= 0) {
			currentHealth = 0;
			isDead = true;
			lwf.PlayClip("Dying");
			return remainingDamage;
		}
		currentHealth -= damage;
		lwf.PlayClip("Hurt");
		return 0;
	}

	public void SetAnimationCallback(CallBackObject callback)
	{
		this.callback = callback;
		callbackCalled = false;
	}

	protected void CallCallbackMethod()
	{
		if(callback != null) {
			CallBackObject sent = callback;
			callback = null;
			callbackCalled = true;
			sent.recieverObject.SendMessage(sent.methodName);
		}
	}

	/// <summary>
	/// Picks the idle clip from the health left: under 25% IdleHurt2, under 50% IdleHurt1, else
	/// Idle. A dead enemy stays on its last Dying frame.
	/// </summary>
	public void SetIdle()
	{
		if(isDead) {
			return;
		}
		float healthPercent = currentHealth / enemyModel.totalHealth;
		if(healthPercent < 0.25f) {
			lwf.PlayClip("IdleHurt2");
		} else if(healthPercent < 0.5f) {
			lwf.PlayClip("IdleHurt1");
		} else {
			lwf.PlayClip("Idle");
		}
	}

	/// <summary>
	/// Shows the sleeping effect over a stunned enemy until the stun ends.
	/// </summary>
	public void StunObjectInstantiation()
	{
		if(stunObject == null) {
			stunObject = (GameObject)Instantiate(GameScenePrefabs.instance.zzzAnimation, new Vector3(transform.position.x, transform.position.y + 1.5f, transform.position.z - 1f), Quaternion.identity);
			stunObject.GetComponent<ZzzAnimation>().enemy = this;
		}
	}
}
