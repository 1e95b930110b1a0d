/*
 * Plays a one-shot lightning strike over up to three targets and then destroys its own GameObject.
 * The beam and hurt objects it uses depend on totalAliveEnemies, which must be set before
 * StartEffect; each strike step calls callbackTarget by the method name held in Hurt1Method,
 * Hurt2Method or Hurt3Method. Any count other than 1, 2 or 3 shows nothing and only waits 0.2 s
 * before destroying.
 */
using UnityEngine;
using System.Collections;

public class MegaLightning : MonoBehaviour {
    public int totalAliveEnemies;
	
	public GameObject callbackTarget;
	public string Hurt1Method;
	public string Hurt2Method;
	public string Hurt3Method;

	public GameObject Beam11;
	public GameObject Beam12;
	public GameObject Hurt11;

	public GameObject Beam21;
	public GameObject Beam22;
	public GameObject Beam23;
	public GameObject Hurt21;
	public GameObject Hurt22;

	public GameObject Beam31;
	public GameObject Beam32;
	public GameObject Beam33;
	public GameObject Beam34;
	public GameObject Hurt31;
	public GameObject Hurt32;
	public GameObject Hurt33;
	// Use this for initialization
	void Start () {
		// One random sign is shared by all beams: scaling y by -1 mirrors every beam the same way,
		// so the strike flips as a whole.
		int dir = Random.Range(-1.0f, 1.0f) >= 0 ? 1 : -1;
		Beam11.transform.localScale = new Vector3(Beam11.transform.localScale.x, Beam11.transform.localScale.y * dir, Beam11.transform.localScale.z);
		Beam12.transform.localScale = new Vector3(Beam12.transform.localScale.x, Beam12.transform.localScale.y * dir, Beam12.transform.localScale.z);

		Beam21.transform.localScale = new Vector3(Beam21.transform.localScale.x, Beam21.transform.localScale.y * dir, Beam21.transform.localScale.z);
		Beam22.transform.localScale = new Vector3(Beam22.transform.localScale.x, Beam22.transform.localScale.y * dir, Beam22.transform.localScale.z);
		Beam23.transform.localScale = new Vector3(Beam23.transform.localScale.x, Beam23.transform.localScale.y * dir, Beam23.transform.localScale.z);

		Beam31.transform.localScale = new Vector3(Beam31.transform.localScale.x, Beam31.transform.localScale.y * dir, Beam31.transform.localScale.z);
		Beam32.transform.localScale = new Vector3(Beam32.transform.localScale.x, Beam32.transform.localScale.y * dir, Beam32.transform.localScale.z);
		Beam33.transform.localScale = new Vector3(Beam33.transform.localScale.x, Beam33.transform.localScale.y * dir, Beam33.transform.localScale.z);
		Beam34.transform.localScale = new Vector3(Beam34.transform.localScale.x, Beam34.transform.localScale.y * dir, Beam34.transform.localScale.z);

	}
	
	// Update is called once per frame
	void Update () {	
	}
	
	public void StartEffect()
	{
		StartCoroutine(StartEffectCoroutine());	
	}

	IEnumerator StartEffectCoroutine()
	{
        // Three targets: hurts fire at 0, 0.1 and 0.2 s, and the object is destroyed at 0.4 s.
        if (totalAliveEnemies == 3)
        {
            Beam31.SetActive(true);
            Beam34.SetActive(true);
            Hurt31.SetActive(true);
			Hurt1();

            yield return new WaitForSeconds(0.10f);

            Beam34.SetActive(false);
            Beam32.SetActive(true);
            Hurt32.SetActive(true);
			Hurt2();

            yield return new WaitForSeconds(0.10f);
            Beam33.SetActive(true);
            Hurt33.SetActive(true);
			Hurt3();
        }
        else if (totalAliveEnemies == 2)
        {
            // Two targets: hurts fire at 0 and 0.1 s, and the object is destroyed at 0.3 s.
            Beam21.SetActive(true);
            Beam23.SetActive(true);
            Hurt21.SetActive(true);
			Hurt1();

            yield return new WaitForSeconds(0.10f);
            Beam21.SetActive(false);
            Beam22.SetActive(true);
            Hurt22.SetActive(true);
			Hurt2();
        }
        else if (totalAliveEnemies == 1)
        {
            Beam11.SetActive(true);
            Beam12.SetActive(true);
			// One target: the first frame shows beams 11 and 12, the next adds beam 21 and the
			// hurt effect, and the hurt callback fires 0.05 s later.
			yield return null;
            Beam21.SetActive(true);
            Hurt11.SetActive(true);
			yield return new WaitForSeconds(0.05f);
            Beam11.SetActive(false);
			Hurt1();
        }
		yield return new WaitForSeconds(0.20f);
		Destroy(gameObject);

		yield return null;
	}

	public void Hurt1()
	{
		// SendMessage calls the named method on every component of callbackTarget, so the string
		// must name a method there.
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
