/*
 * Animates a treasure box that hops and shakes on a loop, then plays an opening sequence once
 * other code sets stopAnimation. In that sequence crystals fly from the box to an on-screen
 * crystal counter, the user is credited, and the box shrinks away. Start records the resting local
 * position and launches the loop. Update polls stopAnimation every frame and swaps coroutines
 * once, latched by stoppedAnimation. When crystalCount is 1 or 2, FollowingProcess ends by sending
 * callbackMethod to callbackObject with the name field as argument.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WobbleAfterInterval : MonoBehaviour
{
	/// <summary>
	/// Selects the branch in FollowingProcess: 2 spawns two crystals and 1 spawns one. It is also
	/// the number shown in the label and added to the user's crystals.
	/// </summary>
	public int crystalCount = 2;
	/// <summary>
	/// Seconds waited after the settle tween starts. One hop cycle lasts 0.3 + interval seconds, so
	/// 3.3 s with the default.
	/// </summary>
	public float interval = 3f;
	public float intensity = 10f;
	public float initialJumpHeight = 0.1f;
	public string callbackMethod = string.Empty;
	public string name = string.Empty;
	/// <summary>
	/// Set by other code to end the loop and open the box. stoppedAnimation latches so the switch
	/// happens only once.
	/// </summary>
	public bool stopAnimation;
	public bool stoppedAnimation;
	public GameObject callbackObject;
	/// <summary>
	/// Resting local position captured in Start. Every hop rises from it and returns to it.
	/// </summary>
	public Vector3 position;

	void Start()
	{
		// Captured before any tween moves the box, so hops are measured from the true resting
		// point.
		position = transform.localPosition;
		// Started by name so that Update can stop it with StopCoroutine using the same string.
		StartCoroutine("StartAnimation");
	}

	void Update()
	{
		if (stopAnimation && !stoppedAnimation)
		{
			StopCoroutine("StartAnimation");
			StartCoroutine("FollowingProcess");
			stoppedAnimation = true;
		}


	}

	IEnumerator StartAnimation()
	{
		while (true) {
			// The rise lasts 0.3 s while the z punch rotation runs 0.78 s. The wobble therefore
			// continues through the fall back to rest.
			iTween.MoveTo (gameObject, iTween.Hash ("position", new Vector3 (position.x, position.y + initialJumpHeight, position.z), "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeOutSine));
			iTween.PunchRotation (gameObject, iTween.Hash ("z", intensity, "time", 0.78f, "easetype", iTween.EaseType.linear));
			yield return new WaitForSeconds (0.3f);
			iTween.MoveTo (gameObject, iTween.Hash ("position", position, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeOutSine));
			// The 0.3 s return tween finishes inside this wait only when interval is at least 0.3.
			yield return new WaitForSeconds (interval);
		}
	}


	IEnumerator FollowingProcess()
	{
		// Saved so the closed look can be restored just before the box shrinks away.
		Sprite closedSprite = gameObject.GetComponent<SpriteRenderer> ().sprite;
		SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameButtonClick);
		gameObject.GetComponent<SpriteRenderer> ().sprite = MapScenePrefabs.instance.TreasureBoxOpen;
		// The pingPong loop bobs the box 0.04 units up and down until the sequence scales it away.
		iTween.MoveBy (gameObject, iTween.Hash ("amount", new Vector3 (0, 0.04f, 0), "time", 0.6f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds (0.3f);
		if (crystalCount == 2) {
			// Crystals spawn at the box's world position at 0.3 scale. They are tilted +23° and
			// −23° so the pair fans out.
			GameObject crystal1 = (GameObject)Instantiate (MapScenePrefabs.instance.TreasureCrystal, gameObject.transform.position, Quaternion.identity);
			crystal1.transform.localScale = new Vector3 (0.3f, 0.3f, 1f);
			crystal1.transform.Rotate (new Vector3 (0, 0, 23f));
			GameObject crystal2 = (GameObject)Instantiate (MapScenePrefabs.instance.TreasureCrystal, gameObject.transform.position, Quaternion.identity);
			crystal2.transform.localScale = new Vector3 (0.3f, 0.3f, 1f);
			crystal2.transform.Rotate (new Vector3 (0, 0, -23f));

			GameObject treasureBoxText = transform.FindChild ("TreasureBoxText").gameObject;
			treasureBoxText.transform.GetChild (0).gameObject.GetComponent<UILabel>().text = "+" + crystalCount + " Crystals";
			treasureBoxText.transform.localScale = new Vector3 (0.003823167f, 0.003823167f, 1);
			iTween.MoveBy (treasureBoxText.transform.GetChild (0).gameObject, iTween.Hash ("amount", new Vector3 (0, 1.35f, 0), "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
			iTween.MoveBy (crystal1, iTween.Hash ("amount", new Vector3 (0.4f, 1, 0), "time", 0.7f, "easetype", iTween.EaseType.easeOutBack));
			yield return new WaitForSeconds (0.2f);
			SoundFxManager.instance.PlaySound (SoundFxManager.instance.outgameClosePopup);
			iTween.MoveBy (crystal2, iTween.Hash ("amount", new Vector3 (0.2f, 1, 0), "time", 0.7f, "easetype", iTween.EaseType.easeOutBack));
			gameObject.GetComponent<SpriteRenderer> ().sprite = MapScenePrefabs.instance.TreasureBoxEmpty;
			yield return new WaitForSeconds (0.1f);
			yield return new WaitForSeconds (0.15f);
			// If the counter is not found, the flight, the crediting and the shrink are all
			// skipped, but the callback is still sent.
			GameObject crystalUI = GameObject.Find ("Sprite-CrystalBG");
			if (crystalUI != null) {
				// The counter's position is projected to screen space through the camera beside
				// it, then back into world space through Main Camera. The crystals can then fly in
				// scene space to where the counter appears on screen, stopping 0.8 units to its
				// left.
				Vector3 positionToMoveTo = GameObject.Find ("Main Camera").camera.ScreenToWorldPoint (crystalUI.transform.parent.FindChild ("Camera").camera.WorldToScreenPoint (crystalUI.transform.position));

				SoundFxManager.instance.PlaySound(SoundFxManager.instance.ingameTutorialSlide);
				iTween.MoveTo (crystal1, iTween.Hash ("position", new Vector3(positionToMoveTo.x - 0.8f,positionToMoveTo.y,positionToMoveTo.z), "time", 1.6f, "easetype", iTween.EaseType.easeInBack));
				yield return new WaitForSeconds (0.3f);
				SoundFxManager.instance.PlaySound(SoundFxManager.instance.ingameTutorialSlide);
				// crystal1 flies for 1.6 s and crystal2 starts 0.3 s later with 1.3 s. Both land
				// at the same moment, 1.6 s after crystal1 set off.
				iTween.MoveTo (crystal2, iTween.Hash ("position", new Vector3(positionToMoveTo.x - 0.8f,positionToMoveTo.y,positionToMoveTo.z), "time", 1.3f, "easetype", iTween.EaseType.easeInBack));
				iTween.MoveBy (treasureBoxText.transform.GetChild (0).gameObject, iTween.Hash ("amount", new Vector3 (0, 0.5f, 0), "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
				TweenAlpha.Begin (treasureBoxText.transform.GetChild (0).gameObject, 0.3f, 0f);
				// Matches crystal2's 1.3 s flight, so the following steps run as the crystals
				// arrive.
				yield return new WaitForSeconds (1.3f);
				gameObject.GetComponent<SpriteRenderer> ().sprite = closedSprite;
				iTween.ScaleTo( gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f));
				crystal1.SetActive (false);
				crystal2.SetActive (false);
				iTween.PunchScale (crystalUI, iTween.Hash ("amount", new Vector3 (0.3f, 0.3f, 1f), "time", 0.6f));
				SoundFxManager.instance.PlaySound (SoundFxManager.instance.winFlourish);
				// Crystals are credited only on this path, where the counter exists.
				GameDirector.instance.userModel.AddCrystals (crystalCount);


				iTween.ScaleTo( gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
				yield return new WaitForSeconds (0.3f);

			}

			// Requires callbackObject to be assigned. The name field is passed as the message
			// argument.
			callbackObject.SendMessage(callbackMethod, name);
		}
		else if (crystalCount == 1)
		{


			// The single-crystal path uses the same steps as above with a shorter lift.
			GameObject crystal1 = (GameObject)Instantiate(MapScenePrefabs.instance.TreasureCrystal,gameObject.transform.position,Quaternion.identity);
			crystal1.transform.localScale = new Vector3(0.3f,0.3f,1f);
			crystal1.transform.Rotate (new Vector3(0,0,23f));
			GameObject treasureBoxText = transform.FindChild("TreasureBoxText").gameObject;
			treasureBoxText.transform.GetChild(0).gameObject.GetComponent<UILabel>().text = "+" + crystalCount + " Crystals";
			treasureBoxText.transform.localScale = new Vector3 (0.003823167f, 0.003823167f, 1);
			iTween.MoveBy (treasureBoxText.transform.GetChild (0).gameObject, iTween.Hash ("amount", new Vector3 (0, 1.35f, 0), "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
			iTween.MoveBy (crystal1, iTween.Hash("amount", new Vector3(0.4f,0.75f,0), "time", 0.7f, "easetype", iTween.EaseType.easeOutBack));


			gameObject.GetComponent<SpriteRenderer> ().sprite = MapScenePrefabs.instance.TreasureBoxEmpty;
			yield return new WaitForSeconds (0.2f);
			yield return new WaitForSeconds (0.15f);

			GameObject crystalUI = GameObject.Find ("Sprite-CrystalBG");
			if (crystalUI != null) {
				Vector3 positionToMoveTo = GameObject.Find ("Main Camera").camera.ScreenToWorldPoint (crystalUI.transform.parent.FindChild ("Camera").camera.WorldToScreenPoint (crystalUI.transform.position));

				SoundFxManager.instance.PlaySound(SoundFxManager.instance.ingameTutorialSlide);
				// One 1.5 s flight, matched by the 1.5 s wait below.
				iTween.MoveTo (crystal1, iTween.Hash ("position", new Vector3(positionToMoveTo.x- 0.8f,positionToMoveTo.y,positionToMoveTo.z), "time", 1.5f, "easetype", iTween.EaseType.easeInBack));
				iTween.MoveBy (treasureBoxText.transform.GetChild (0).gameObject, iTween.Hash ("amount", new Vector3 (0, 0.5f, 0), "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
				TweenAlpha.Begin (treasureBoxText.transform.GetChild (0).gameObject, 0.3f, 0f);
				yield return new WaitForSeconds (1.5f);
				gameObject.GetComponent<SpriteRenderer> ().sprite = closedSprite;
				iTween.ScaleTo( gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f));
				crystal1.SetActive (false);
				iTween.PunchScale (crystalUI, iTween.Hash ("amount", new Vector3 (0.3f, 0.3f, 1f), "time", 0.6f));
				SoundFxManager.instance.PlaySound (SoundFxManager.instance.winFlourish);
				GameDirector.instance.userModel.AddCrystals (crystalCount);


				iTween.ScaleTo( gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
				yield return new WaitForSeconds (0.3f);

			
		
			}
			callbackObject.SendMessage(callbackMethod, name);

		}
		// For any crystalCount other than 1 or 2, the coroutine only swaps the sprite, plays a
		// click and starts the bob. It spawns nothing, credits nothing and sends no callback.
		yield return null;
	}

}
