/// <summary>
/// Records one blocker on the board: its cell, blocker type, piece, damage and a move counter that
/// can mirror itself into a label.
/// </summary>
public class BlockerInfo
{
	public int rowIndex;
	public int colIndex;
	private int movesLeft;
	private UILabel movesLabel;
	public float damage;
	public ObjectType blockerType;
	public PlayingObject blockerPeg;
	
	public BlockerInfo()
	{
	}
	
	public BlockerInfo(int rowIndex, int colIndex, int movesLeft, float damage, ObjectType blockerType, PlayingObject peg)
	{
		this.rowIndex = rowIndex;
		this.colIndex = colIndex;
		this.movesLeft = movesLeft;
		this.damage = damage;
		this.blockerType = blockerType;
		this.blockerPeg = peg;
	}
	
	public int getMoves()
	{
		return this.movesLeft;
	}
	
	public void setMoves(int moves)
	{
		// The label is only updated here, so a label attached by setUILabel shows nothing new
		// until the next setMoves.
		this.movesLeft = moves;
		
		if(movesLabel != null) {
			
			movesLabel.text = this.movesLeft.ToString();
			
		}
	}
	
	public void setUILabel(UILabel uiLabel)
	{
		movesLabel = uiLabel;
	}
}
