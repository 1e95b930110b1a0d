/// <summary>
/// The kind of burst PlayingObject.CheckIfCanBrustNewlyAddedExcludeNew looks for.
/// </summary>
public enum BurstType {
	Burst3Excluded
}
