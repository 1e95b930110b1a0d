using UnityEngine;

/// <summary>
/// One column of a level layout; LevelStructure fills itemAvailability from the layout text,
/// one entry per row.
/// </summary>
public class ColumnStructure : MonoBehaviour
{
	public int[] itemAvailability;
}
