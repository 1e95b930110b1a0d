/// <summary>
/// The kind of match PlayingObject.CheckIfInSomeMatch looks for.
/// </summary>
public enum MatchType {
	MatchGeneric
}
