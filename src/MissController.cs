/*
 * Pops a floating miss marker in from zero scale over 0.1 s, then drifts it up a four-point path
 * while fading it out over 1.2 s, and then destroys it.
 */
using UnityEngine;
using System.Collections;

public class MissController : MonoBehaviour {
	Vector3[] path;
	
	// Use this for initialization
	void Start () {
		path = new Vector3[4];

		transform.localScale = Vector3.zero;
		
		// The coroutine runs only to its first wait here, so the path points set below are ready
		// before the move starts 0.1 s later.
		StartCoroutine(MissTextCoroutine());
		
		GetComponent<SpriteRenderer>().sortingOrder = 1;
		// Points rise from 0.34 to 1.2 units above the spawn point while x sways left and right.
		path [0] = new Vector3 (transform.position.x + 0.07F, transform.position.y + 0.34F, transform.position.z);
		path [1] = new Vector3 (transform.position.x - 0.05F, transform.position.y + 0.8F, transform.position.z);
		path [2] = new Vector3 (transform.position.x + 0.04F, transform.position.y + 1, transform.position.z);
		path [3] = new Vector3 (transform.position.x - 0.02F, transform.position.y + 1.2F, transform.position.z);

	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private IEnumerator MissTextCoroutine()
	{
		iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1, 1, 1), "time", 0.1f));
		
		yield return new WaitForSeconds(0.1f);

		iTween.MoveTo(gameObject, iTween.Hash("path",path, "time", 1.2f, "easetype", iTween.EaseType.linear));
		iTween.FadeTo(gameObject, iTween.Hash("amount", 0f, "time", 1.2f, "easetype", iTween.EaseType.easeInOutCubic));
		
		yield return new WaitForSeconds(1.2f);
		
		Destroy(gameObject);
	}
}
