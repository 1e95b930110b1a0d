using UnityEngine;
using System.Collections;

/// <summary>
/// Overlay alpha animation. This animates a screen overlay used to fade the main screen - Attached to the overlay underneath the main user interface
/// </summary>
public class OverlayAlphaAnimation : MonoBehaviour {
	SpriteRenderer sr; 		/*!< Reference to the sprite renderer*/
	float alphaValue;		/*!< How far to fade*/
	float speed;			/*!< Fade speed*/
	bool activate;			/*!< Whether a new overlay should be brought in*/

	/// <summary>
	/// Start is called just before any of the
	/// Update methods is called the first time.
	/// </summary>
	void Start()
	{
		// Like AnimateToAlpha, this expects the SpriteRenderer on the first child.
		sr = transform.GetChild(0).GetComponent<SpriteRenderer>();
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update () 
	{
	}

	/// <summary>
	/// Animates to the alpha value at a certain speed - attached to each script that wishes to show or hide themselves
	/// </summary>
	/// <param name="alphaValue">The fade value between 0 and 1(transparent / opaque respectively)</param>
	/// <param name="speed">The fade speed</param>
	/// <param name="activate">Whether or not the item should stay shown after the operation completes</param>
	public void AnimateToAlpha(float alphaValue,float speed, bool activate)
	{
		//Set the local parameters
		this.alphaValue = alphaValue;
		// A speed of zero or less never closes the gap, so the coroutine loops forever and the
		// object is never hidden.
		this.speed = speed;
		this.activate = activate;

		//if we activating, we need to show the overlay immediatly
		if(activate)
		{
			// Must happen before the activeSelf check below, since coroutines cannot start on an
			// inactive object.
			this.gameObject.SetActive(true);
		}

		//A fade still running is stopped, so only one coroutine steps the alpha
		StopCoroutine("animateAlphaCoroutine");

		//Check to see if the gameobject is active and start coroutine
		if(this.gameObject.activeSelf){
			// Start may not have run yet when this is called on an object that was just activated,
			// so sr is fetched here if still null.
			if(sr!=null)
			{	
				//Start the animation coroutine
				StartCoroutine("animateAlphaCoroutine");	
			} 
			else 
			{
				sr = transform.GetChild(0).GetComponent<SpriteRenderer>();	
				
				//Start the animation coroutine
				StartCoroutine("animateAlphaCoroutine");	
			}
		}
	}

	/// <summary>
	/// The Indefinite coroutine controlling the fading alpha until the value is reached
	/// </summary>
	IEnumerator animateAlphaCoroutine()
	{
		// Stops within 0.01 of the target; the clamps below usually land it exactly. Example:
		// alpha 0.5, target 1, speed 0.2 gives 0.7, 0.9, then 1.0.
		while(Mathf.Abs(sr.color.a-alphaValue)>0.01f)
		{
			//If we increasing the alpha value, we move towards the value
			if(alphaValue > sr.color.a)
			{
				//If the new value exceeds the target then set it to that. Otherwise increase by an incremental value
				if(sr.color.a+speed>alphaValue){
					sr.color = new Color(sr.color.r,sr.color.g,sr.color.b,alphaValue);
				}
				else{
					sr.color = new Color(sr.color.r,sr.color.g,sr.color.b,sr.color.a+speed);
				}
			}
			//Otherwise decreasing
			if(alphaValue < sr.color.a)
			{
				//If the new value exceeds the target then set it to that. Otherwise decrease by an incremental value
				if(sr.color.a-speed<alphaValue){
					sr.color = new Color(sr.color.r,sr.color.g,sr.color.b,alphaValue);
				}
				else{
					sr.color = new Color(sr.color.r,sr.color.g,sr.color.b,sr.color.a-speed);
				}
			}
			//Repeat with a certain delay till we reach the target
			yield return new WaitForSeconds(.03f);
		}

		//if it was not a fade in, then fade and disable
		if(activate == false)
		{
			// Hides the object only after a fade that did not ask to stay shown, whatever the
			// target alpha.
			this.gameObject.SetActive(false);
		}
		yield return null;
	}
}
