using UnityEngine;
using System.Collections;

/// <summary>
/// Shows the help text of a power-up; CombatManager sets text and transparentOverlay, then calls
/// startEffect. The text grows in, stays a moment and shrinks away; then the overlay the spell
/// showed is hidden and the help text popup removed.
/// </summary>
public class PowerupHelpTextController : MonoBehaviour
{
	public string text;
	public GameObject transparentOverlay;

	public void startEffect()
	{
		StartCoroutine("EffectCoroutine");
	}

	IEnumerator EffectCoroutine()
	{
		GetComponent<UILabel>().text = text;
		transform.localScale = Vector3.zero;
		iTween.ScaleTo(gameObject, Vector3.one, 0.3f);
		yield return new WaitForSeconds(2.5f);
		iTween.ScaleTo(gameObject, Vector3.zero, 0.3f);
		yield return new WaitForSeconds(0.3f);
		transparentOverlay.SetActive(false);
		Destroy(transform.parent.gameObject);
	}
}
