/*
 * Holds references for a serpent spit effect; the only working member, DestroySerpent, destroys
 * the assigned serpent object.
 */
using UnityEngine;
using I2.Loc;

public class SerpentsSpitController : MonoBehaviour
{
	public GameObject spitPrefab;
	public GameObject serpent;
	public GameObject spitStartObject;


	void Awake ()
	{

	}

	void Start ()
	{

	}

	void PlayEffect ()
	{
	}

	// Update is called once per frame
	void Update ()
	{

	}


	public void DestroySerpent ()
	{
		Destroy (serpent);
	}

}
