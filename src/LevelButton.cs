/*
 * A level button whose object name is both its label and the scene build index it loads.
 */
using UnityEngine;
public class LevelButton : MonoBehaviour {
	
	public int levelNo;
	
	// Use this for initialization
	void Start () {
		
		transform.FindChild ("Text").GetComponent<TextMesh> ().text = name;
	
	}
	
	void OnMouseDown(){
		Application.LoadLevel (int.Parse (name));
	}
}
