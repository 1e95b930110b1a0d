/// <summary>
/// An enemy's characteristic. The value is the column of GameConstants.DAMAGE_MULTIPLIERS
/// (0..2). It matches the hero it is weak against: hero 2 (Mage) against Agility, hero 0
/// (Agility) against Strength, hero 1 (Strength) against Mage.
/// </summary>
public enum EnemyType {
	Agility = 0,
	Strength = 1,
	Mage = 2
}
