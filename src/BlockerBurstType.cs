namespace GameEnums.Options {

	/// <summary>
	/// The kind of blocker peg that PegDestroyer counts when it bursts one.
	/// </summary>
	public enum BlockerBurstType {
		Disable,
		Haunt
	}
}
