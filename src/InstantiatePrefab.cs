/*
 * Spawns one unrotated copy of prefab at position each time CreatePrefab is called.
 */
using UnityEngine;

public class InstantiatePrefab : MonoBehaviour {

	public GameObject prefab;
	public Vector3 position;

	private void Start(){
	}

	void Update () {
	}

	public void CreatePrefab(){
		Instantiate(prefab, position, Quaternion.identity);
	}
}
