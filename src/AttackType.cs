/// <summary>
/// How a hero or an enemy attacks, matched by name with the meta "AttackType" text.
/// </summary>
public enum AttackType {
	Melee,
	Ranged,
	RangedChain
}
