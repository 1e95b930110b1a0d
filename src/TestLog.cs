/*
 * Holds public session counters (moves, matches, splashes, health, popped items) behind a static
 * instance set in Awake, so other code can read and write them without a reference.
 */
using UnityEngine;
using I2.Loc;

public class TestLog : MonoBehaviour
{

	public static TestLog instance;
	
	public int totalMoves;
	
	public int totalMatchesAtStart;
	
	public int matchesMade;
	
	public int matchesRemoved;

	public int splashesMade;

	public int splasesRemoved;

	public float heroHealth;

	public float enemyHealth;

	public int numOfItemsPopped;

	public int lastNumOfItemsPopped;

	// Use this for initialization
	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{

	}

	void Update ()
	{

	}
}
