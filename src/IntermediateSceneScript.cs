using UnityEngine;

public class IntermediateSceneScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Collecting first lets assets held only by dead objects be unloaded. The next level loads
		// 0.1 s later.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		Invoke("LoadLevelToLoad", 0.1f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void LoadLevelToLoad(){
		Application.LoadLevel(GameDirector.instance.levelToLoad);
	}
}
