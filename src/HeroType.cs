/// <summary>
/// A hero's characteristic, matched by name with the meta "Characteristic" text. The value equals
/// the hero id (0 Agility, 1 Strength, 2 Mage) and indexes the rows of
/// GameConstants.DAMAGE_MULTIPLIERS and the per-hero sound arrays.
/// </summary>
public enum HeroType {
	Agility = 0,
	Strength = 1,
	Mage = 2
}
