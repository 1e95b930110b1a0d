using System;
using UnityEngine;

public class LevelStructure : MonoBehaviour 
{
	public static LevelStructure instance;

	internal int numberOfColumns;
	 
	public int numberOfRows=5;

    internal ColumnStructure[] columnStructures;
	
	public int constantOffset;
	
	void Awake()
	{
		instance = this;

		// Counts every child transform, which may differ from the number of ColumnStructure
		// components found.
		numberOfColumns = transform.GetChildCount();
		columnStructures = GetComponentsInChildren<ColumnStructure>();
	}

	// Use this for initialization
	void Start () {

		// Random value from 0 to 5 inclusive; the int overload excludes the max.
		constantOffset = UnityEngine.Random.Range(0, 6);
		FillColumnsFromFileForLevel ( GameDirector .instance .currentLevel );
	}
	
	private void FillColumnsFromFileForLevel(int level)
	{
		// Only listed levels load a file named "Level" plus the level number from Resources.
		if (GameDirector.instance.hardCodedLevels.Contains( level )) {
						string levelFileName = "Level" + level;

						TextAsset CSV = (TextAsset)Resources.Load (levelFileName, typeof(TextAsset));

						string stats = CSV.text;

						string[] allLines = stats.TrimEnd ().Split ('\n');

						int count, count2;


						char[] delimiterChars = {
							','
						};
			
						// Line n fills itemAvailability[n] for each column. Column order is
						// reversed, so the first CSV value goes to the last column. Trailing
						// newlines are trimmed first, so no empty line reaches int.Parse.
						for (count = 0; count < allLines.Length; count++) {
								string[] allElements = allLines [count].Split (delimiterChars);

								for (count2 = 0; count2 < columnStructures.Length; count2++) {

										columnStructures [columnStructures.Length - count2 - 1].itemAvailability [count] = int.Parse (allElements [count2]);

								}
			
						}

				}
	}
}
