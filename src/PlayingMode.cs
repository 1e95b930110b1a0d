/// <summary>
/// The kind of match the Game scene plays. The value is the index of the manager prefab in
/// GameDirector.managerPrefabs.
/// </summary>
public enum PlayingMode {
	Single = 0,
	Challenge = 1,
	Training = 2
}
