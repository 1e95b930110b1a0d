/// <summary>
/// A level's kind, read from the meta codes 0, 1 and 2 (LevelWaveModel).
/// </summary>
public enum LevelType {
	Regular = 0,
	Blocking = 1,
	Boss = 2
}
