using UnityEngine;
using System.Collections;

/// <summary>
/// Spawns three children of one prefab and raises them along tapered cosine paths, which gives a
/// helix funnel.
/// </summary>
public class BlockerCastSacredEffect : MonoBehaviour {

     public GameObject prefab;
	 public GameObject inst1;
	 public GameObject inst2;
	 public GameObject inst3;

	 public float height1 = 0.0f;
	 public float height2 = 0.0f;
	 public float height3 = 0.0f;
	
	 public float maxHeight;
	 public float maxWidth;
	 public float minWidth;
	 public float maxWaveLength;
	 public float minWaveLength;
	 
	
	 //In case we want to empeirically modify these values later
	 public float randHeight1;
	 public float randHeight2;
	 public float randHeight3;
	 
	 public float randWaveLength1;
	 public float randWaveLength2;
	 public float randWaveLength3;
	 
	
	 public float _randomPhase;
	 
	 public float startTime;
	
	
	

	// Use this for initialization
	public void Start () {
		// This world position is overwritten right away by the parenting and the localPosition
		// below.
		inst1 = (GameObject)Instantiate (prefab, new Vector3(0, 0, -18), Quaternion.identity);
		inst2 = (GameObject)Instantiate (prefab, new Vector3(-0, 0, -18), Quaternion.identity);
		inst3 = (GameObject)Instantiate (prefab, new Vector3(0, 0, -18), Quaternion.identity);
		
		inst1.transform.parent = gameObject.transform;
		inst2.transform.parent = gameObject.transform;
		inst3.transform.parent = gameObject.transform;
		
		inst1.transform.localPosition = new Vector3 (0, 0, -1);
		inst2.transform.localPosition = new Vector3 (0, 0, -1);
		inst3.transform.localPosition = new Vector3 (0, 0, -1);

		// These fixed per-frame rise steps replace whatever the inspector set. Because they
		// differ, the three particles climb at different speeds.
		randHeight1 = 0.06f;
		randHeight2 = 0.07f;
		randHeight3 = 0.08f;
		
		randWaveLength1 = Random.Range (minWaveLength, maxWaveLength);
		randWaveLength2 = Random.Range (minWaveLength,maxWaveLength);
		randWaveLength3 = Random.Range (minWaveLength,maxWaveLength);

		// Measuring time from here starts each cosine at its phase offset.
		startTime = Time.time;

		StartCoroutine ("DNAHelix");


	}

	public IEnumerator DNAHelix() {

		// One random phase, from 0 to about 2π, is shared by all three so they stay evenly spread.
		_randomPhase = Random.Range(0,6.283f);

		StartCoroutine("WhileLoop");
		
		// Allow the rest of the game to continue for one frame before continuing      
		yield return null; 
	}

	
	public IEnumerator WhileLoop() {
		

		// Only height1 ends the climb. height2 and height3 rise faster, so they reach maxHeight
		// sooner and wait there, at the funnel's tip.
		if (height1 < maxHeight) {
			
			height1 += randHeight1;
			height2 = Mathf.Min(height2 + randHeight2, maxHeight);
			height3 = Mathf.Min(height3 + randHeight3, maxHeight);
			
            //Modulate it by a cosine function with a random wave length to get a natural
            // helical type pattern. 
			float pos1 = Mathf.Cos ((Time.time - startTime)*randWaveLength1 + (2.094f) + _randomPhase);
			float pos2 = Mathf.Cos ((Time.time - startTime)*randWaveLength2 - (2.094f) + _randomPhase);
			float pos3 = Mathf.Cos ((Time.time - startTime)*randWaveLength3 + _randomPhase);
			
			//Max the degree sway randomly
			pos1 *= maxWidth;
			pos2 *= maxWidth;
			pos3 *= maxWidth;
			
			//Taper to funnel
			pos1 *= (maxHeight - height1);
			pos2 *= (maxHeight - height2);
			pos3 *= (maxHeight - height3);
			inst1.transform.localPosition = new Vector3(pos1,height1,-1);
			inst2.transform.localPosition = new Vector3(pos2,height2,-1);
			inst3.transform.localPosition = new Vector3(pos3,height3,-1);
            // Each step waits one frame and then starts a fresh coroutine. With maxHeight 3 and
            // step 0.06, that is about 50 nested coroutines.
            yield return null;
			StartCoroutine(WhileLoop());
		}
        yield return null;       
	}

    

	public void Update() {
		
	}
}
