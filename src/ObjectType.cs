/// <summary>
/// The kind of a board peg. None is the plain peg: blockers pick pegs of type None and set a
/// peg back to None when the blocker wears off (BlockersManager).
/// </summary>
public enum ObjectType {
	None,
	Horizontal,
	Vertical,
	Blast,
	Universal,
	Disabled,
	Haunted,
	Thugged
}
