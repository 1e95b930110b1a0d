using UnityEngine;
using System.Collections;

/// <summary>
/// Builds and fills the board columns of the Game scene. Reached through instance. The columns
/// stay hidden until GameManager.DisplayColumns shows them; then they fill from the top.
/// </summary>
public class ColumnsManager : MonoBehaviour
{
	public static ColumnsManager instance = null;

	public ColumnScript[] gameColumns;

	/// <summary>
	/// Becomes true once every column is filled; tutorial coroutines wait on it before they point
	/// at pegs.
	/// </summary>
	public bool ColumnPopulationDone;

	private bool populationStarted;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		if(!populationStarted && gameColumns[0].gameObject.activeInHierarchy) {
			populationStarted = true;
			StartCoroutine(PopulateColumns());
		}
	}

	/// <summary>
	/// Fills every row of every column. A level that LevelStructure read from a file fixes the
	/// colour of each cell it gives (shifted by its constantOffset); other cells get FreeColour's.
	/// A cell's tens digit, when given, is the ObjectType of a special peg there and its ones digit
	/// the colour: 13 is a horizontal peg of colour 3, 20 a vertical one of any colour.
	/// Once the pegs have fallen, a board with no move left is recoloured before touch is given.
	/// </summary>
	IEnumerator PopulateColumns()
	{
		int colours = GameScenePrefabs.instance.playingObjectPrefabs.Length;
		for(int row = 0; row < LevelStructure.instance.numberOfRows; row++) {
			foreach(ColumnScript column in gameColumns) {
				int cell = LevelStructure.instance.columnStructures[column.columnIndex].itemAvailability[row];
				int colour = cell % 10;
				if(colour > 0) {
					colour = (colour - 1 + LevelStructure.instance.constantOffset) % colours + 1;
				} else {
					colour = FreeColour(column.columnIndex, row);
				}
				DropPeg(AddPeg((ObjectType)(cell / 10), colour, column, row, row - LevelStructure.instance.numberOfRows), row);
			}
		}
		BoardOperations.instance.AssignNeighboursForSwap();
		yield return new WaitForSeconds(GameDirector.instance.gameConstants.OBJECT_FALLING_DURATION);
		BoardOperations.instance.RecolourUntilMove();
		ColumnPopulationDone = true;
		BoardOperations.instance.IsBoardTouchEnabled = true;
	}

	/// <summary>
	/// A random colour that makes no line of three with the pegs around the cell, tried at most
	/// TRIES_TO_REMOVE_MATCHES times.
	/// </summary>
	public int FreeColour(int column, int row)
	{
		int colours = GameScenePrefabs.instance.playingObjectPrefabs.Length;
		int colour = Random.Range(1, colours + 1);
		for(int tries = 0; tries < GameDirector.instance.gameConstants.TRIES_TO_REMOVE_MATCHES && PlayingObject.MakesLine(colour, column, row, null, null); tries++) {
			colour = Random.Range(1, colours + 1);
		}
		return colour;
	}

	/// <summary>
	/// The peg at a cell, or null outside the board.
	/// </summary>
	public PlayingObject PegAt(int column, int row)
	{
		if(column < 0 || column >= gameColumns.Length || row < 0 || row >= gameColumns[column].playingObjectsScriptList.Count) {
			return null;
		}
		return (PlayingObject)gameColumns[column].playingObjectsScriptList[row];
	}

	GameObject PrefabOf(ObjectType type, int colour)
	{
		switch(type) {
		case ObjectType.Horizontal:
			return GameScenePrefabs.instance.horizontalPrefabs[colour - 1];
		case ObjectType.Vertical:
			return GameScenePrefabs.instance.verticalPrefabs[colour - 1];
		case ObjectType.Blast:
			return GameScenePrefabs.instance.blastPrefabs[colour - 1];
		case ObjectType.Universal:
			return GameScenePrefabs.instance.universalPlayingObjectPrefab;
		default:
			return GameScenePrefabs.instance.playingObjectPrefabs[colour - 1];
		}
	}

	/// <summary>
	/// Puts a new peg of that type and colour into the column at row, drawn at startRow (negative
	/// above the column) until it is dropped.
	/// </summary>
	public PlayingObject AddPeg(ObjectType type, int colour, ColumnScript column, int row, int startRow)
	{
		PlayingObject peg = ((GameObject)Instantiate(PrefabOf(type, colour))).GetComponent<PlayingObject>();
		peg.objectType = type;
		peg.transform.parent = column.transform;
		peg.transform.localPosition = new Vector3(0, -startRow * GameDirector.instance.gameConstants.GAP_BETWEEN_OBJECTS, 0);
		peg.transform.localScale = new Vector3(0.9f, 0.9f, 1);
		peg.myColumnScript = column;
		peg.indexInColumn = row;
		if(row < column.playingObjectsScriptList.Count) {
			column.playingObjectsScriptList[row] = peg;
		} else {
			column.playingObjectsScriptList.Add(peg);
		}
		return peg;
	}

	/// <summary>
	/// Sets the peg's row and lets it fall to its place in OBJECT_FALLING_DURATION.
	/// </summary>
	public void DropPeg(PlayingObject peg, int row)
	{
		Vector3 place = new Vector3(0, -row * GameDirector.instance.gameConstants.GAP_BETWEEN_OBJECTS, 0);
		peg.indexInColumn = row;
		if(peg.transform.localPosition != place) {
			iTween.MoveTo(peg.gameObject, iTween.Hash("position", place, "islocal", true, "time", GameDirector.instance.gameConstants.OBJECT_FALLING_DURATION, "easetype", iTween.EaseType.easeInQuad));
		}
	}

	/// <summary>
	/// The number of pegs of each ObjectType on the board, indexed by the type.
	/// </summary>
	public int[] GetSpecialPegsCountArray()
	{
		int[] counts = new int[System.Enum.GetValues(typeof(ObjectType)).Length];
		foreach(ColumnScript column in gameColumns) {
			foreach(PlayingObject peg in column.playingObjectsScriptList) {
				counts[(int)peg.objectType]++;
			}
		}
		return counts;
	}
}
