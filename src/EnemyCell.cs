/*
 * Shows one wave in the level-selection list: the wave number, the total wave count and an enemy
 * layout sized to the wave. On Start, the cell hooks its drag handler to the nearest ancestor that
 * has a camera, so dragging a cell scrolls the list. Populate turns on the labels and then turns
 * on exactly one of the three enemy layouts, which fills in its own fields.
 */
using UnityEngine;

public class EnemyCell : MonoBehaviour {
	 public GameObject OneEnemy; 
		public GameObject TwoEnemies; 
		public GameObject ThreeEnemies;
		public GameObject EnemyWaveLabels;
		 public UILabel Wave; 
		public UILabel TotalWaves;
		
		public UILabel EnemyName1;
		public UILabel EnemyName2 ;
		public UILabel EnemyName3 ;
	
	// Use this for initialization
	void Start () {
		// Climbs the parent chain one level at a time and stops at the first object with a camera
		// component.
		GameObject pObj = transform.parent.gameObject;
		
		while ( ! pObj.camera) {
			pObj = pObj.transform.parent.gameObject;
		}
		
		gameObject.GetComponent<UIDragCamera> ().draggableCamera = pObj.GetComponent<UIDraggableCamera> ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}


  public void Populate(LevelWaveModel waveModel, int numberOfWaves)
    {
        EnemyWaveLabels.SetActive(true); 
        Wave.text = waveModel.WaveNumber + ""; 
        TotalWaves.text = numberOfWaves + ""; 
        // The count picks the layout. A wave with zero enemies, or more than three, turns on no
        // layout at all, but its wave labels are still shown.
        if (waveModel.EnemyModels.Count == 3)
        {
            ThreeEnemies.SetActive(true);
            ThreeEnemies.GetComponent<ThreeEnemies>().Populate(waveModel); 
        }
        else if (waveModel.EnemyModels.Count == 2)
        {
            TwoEnemies.SetActive(true);
            TwoEnemies.GetComponent<TwoEnemies>().Populate(waveModel); 
        }
        else if (waveModel.EnemyModels.Count == 1)
        {
            OneEnemy.SetActive(true);
            OneEnemy.GetComponent<OneEnemy>().Populate(waveModel); 
        }
    }

 


}
