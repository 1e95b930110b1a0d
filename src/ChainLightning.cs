/*
 * Plays a chain lightning effect across one to three enemies, then destroys itself. Start mirrors
 * the beams by one shared random sign. StartEffect runs a timed sequence chosen by
 * totalAliveEnemies, which must be set first. It turns on beam and hurt objects hop by hop and
 * sends the configured Hurt method name to callbackTarget as each enemy is hit.
 */
using UnityEngine;
using System.Collections;

public class ChainLightning : MonoBehaviour
{
	public int totalAliveEnemies;
	public GameObject callbackTarget;
	public string Hurt1Method;
	public string Hurt2Method;
	public string Hurt3Method;
	
	//3 enemies
	public GameObject Beam31;
	public GameObject Beam32;
	public GameObject Beam33;	
	public GameObject Hurt31;
	public GameObject Hurt32;
	public GameObject Hurt33;
	
	//2 enemies
	public GameObject Beam21;
	public GameObject Beam22;
	public GameObject Hurt21;
	public GameObject Hurt22;
	
	//1 enemies
	public GameObject Beam11;
	public GameObject Hurt11;
	
	// Use this for initialization
	void Start ()
	{
		//Flip the beams according to random values
		int flipBeams = (Random.Range(-1f, 1f) >= 0) ? 1 : -1;
		
		// All six beams get the same sign on their y scale, so either the whole chain is mirrored
		// vertically or none of it is.
		Beam11.transform.localScale = new Vector3(Beam11.transform.localScale.x, Beam11.transform.localScale.y*flipBeams, Beam11.transform.localScale.z);
		Beam21.transform.localScale = new Vector3(Beam21.transform.localScale.x, Beam21.transform.localScale.y*flipBeams, Beam21.transform.localScale.z);
		Beam22.transform.localScale = new Vector3(Beam22.transform.localScale.x, Beam22.transform.localScale.y*flipBeams, Beam22.transform.localScale.z);
		Beam31.transform.localScale = new Vector3(Beam31.transform.localScale.x, Beam31.transform.localScale.y*flipBeams, Beam31.transform.localScale.z);
		Beam32.transform.localScale = new Vector3(Beam32.transform.localScale.x, Beam32.transform.localScale.y*flipBeams, Beam32.transform.localScale.z);
		Beam33.transform.localScale = new Vector3(Beam33.transform.localScale.x, Beam33.transform.localScale.y*flipBeams, Beam33.transform.localScale.z);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void StartEffect(int power)
	{
		StartCoroutine(StartEffectCoroutine(power));
	}
	
	IEnumerator StartEffectCoroutine(int power)
	{
		// Power 1 hides each hurt object's afterSmoke child. Any count other than 1, 2 or 3 goes
		// straight to the final 0.2 second wait and the destroy.
		if(totalAliveEnemies == 3)
		{
			Beam31.SetActive(true);
			Hurt31.SetActive(true);
			if(power==1)
				Hurt31.transform.FindChild("afterSmoke").gameObject.SetActive(false);
			Hurt1();
			yield return new WaitForSeconds(0.1f);
			
			Beam31.SetActive(false);
			Beam32.SetActive(true);
			Hurt32.SetActive(true);
			if(power==1)
				Hurt32.transform.FindChild("afterSmoke").gameObject.SetActive(false);
			Hurt2();
			yield return new WaitForSeconds(0.1f);
			
			// Beam32 stays on while Beam33 appears, so the last two segments show together; this
			// case lasts about 0.4 seconds.
			Beam33.SetActive(true);
			Hurt33.SetActive(true);
			if(power==1)
				Hurt33.transform.FindChild("afterSmoke").gameObject.SetActive(false);
			Hurt3();
		}
		else if(totalAliveEnemies == 2)
		{
			Beam21.SetActive(true);
			Hurt21.SetActive(true);
			if(power==1)
				Hurt21.transform.FindChild("afterSmoke").gameObject.SetActive(false);
			Hurt1();
			yield return new WaitForSeconds(0.1f);
			
			Beam21.SetActive(false);
			Beam22.SetActive(true);
			Hurt22.SetActive(true);
			if(power==1)
				Hurt22.transform.FindChild("afterSmoke").gameObject.SetActive(false);
			Hurt2();
		}
		else if(totalAliveEnemies == 1)
		{
			// With one enemy, Beam11 shows for one frame before Beam21 and Hurt11 join it; Hurt1
			// is sent only after a further 0.05 seconds, once Beam11 is off.
			Beam11.SetActive(true);
			yield return null;
			
			Beam21.SetActive(true);
			Hurt11.SetActive(true);
			if(power==1)
				Hurt11.transform.FindChild("afterSmoke").gameObject.SetActive(false);
			yield return new WaitForSeconds(0.05f);
			
			Beam11.SetActive(false);
			Hurt1();
		}
		
		yield return new WaitForSeconds(0.2f);
		// Because the object is destroyed here, each instance plays its effect only once.
		Destroy(gameObject);
		yield return null;
	}
	
	public void Hurt1()
	{
		// SendMessage calls the method named in the inspector on callbackTarget, so callbackTarget
		// must be set.
		callbackTarget.SendMessage(Hurt1Method);
	}
	
	public void Hurt2()
	{
		callbackTarget.SendMessage(Hurt2Method);
	}
	
	public void Hurt3()
	{
		callbackTarget.SendMessage(Hurt3Method);
	}
}
