/*
 * Publishes a GamePrefabs component globally through a static field.
 */
using UnityEngine;

public class GamePrefabs : MonoBehaviour 
{
	public static GamePrefabs instance;
	
	void Awake()
	{
		// Any later-awakened copy overwrites this reference.
		instance = this;
	}

}
