/// <summary>
/// What an in-app item sells. The meta gives it as a number (InAppModel): 0 crystals, 1 coins.
/// </summary>
public enum InAppType {
	Crystals = 0,
	Coins = 1
}
