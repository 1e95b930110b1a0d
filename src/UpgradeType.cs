/// <summary>
/// The slot an upgrade fills, matched by name with the meta "UpgradeType" text. Sorting by type
/// puts swords before armour, as their ids do (x01.. and x51..).
/// </summary>
public enum UpgradeType {
	SwordUpgrade,
	ArmorUpgrade
}
