/*
 * Each time the object is enabled, turns on the bolt and then three strikes one by one, each after
 * a random delay of up to 0.05 seconds, so all appear within 0.15 seconds.
 */
using UnityEngine;
using System.Collections;

public class ChainBeam : MonoBehaviour
{
	public GameObject bolt;
	public GameObject strike1;
	public GameObject strike2;
	public GameObject strike3;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	void OnEnable()
	{
		StartCoroutine(InitializeCoroutine());
	}
	
	IEnumerator InitializeCoroutine()
	{
		bolt.SetActive(true);
		yield return new WaitForSeconds(Random.Range(0f, 0.05f));
		strike1.SetActive(true);
		yield return new WaitForSeconds(Random.Range(0f, 0.05f));
		strike2.SetActive(true);
		yield return new WaitForSeconds(Random.Range(0f, 0.05f));
		strike3.SetActive(true);
		yield return null;
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
