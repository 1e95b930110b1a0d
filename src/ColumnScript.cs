using UnityEngine;
using System.Collections;

/// <summary>
/// One board column. playingObjectsScriptList holds its pegs by row; every caller reads an entry
/// back with a (PlayingObject) cast.
/// </summary>
public class ColumnScript : MonoBehaviour
{
	public int columnIndex;
	public ArrayList playingObjectsScriptList = new ArrayList();
}
