using UnityEngine;

/// <summary>
/// This script controls the users walking across the field to their designated place during the day selection screen
/// </summary>
public class MoveIn : MonoBehaviour {

	Animator anim;	/*!< A connection to the character Animator to animate their movement*/
	public float speed=0.05f;	/*!< The speed the users travel towards their destination. Can be negative or positive to control the travelling direction*/

	/// <summary>
	/// Start is called just before any of the Update methods is called the first time. Sets the character walking.
	/// </summary>
	void Start()
	{
		// Assumes the Animator sits on the first child; with no child, GetChild throws and the
		// character never starts walking.
		anim = this.gameObject.transform.GetChild(0).gameObject.GetComponent<Animator>();
		anim.SetBool("Walking",true);
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update () 
	{
		//if the travel speed is positive we are walking right, otherwise left
		if(speed>0)
		{
			//if the position is still less than the total distance to travel. The players exact destination is .3 so .2999 minimum for positive
			if(transform.position.x<0.3f)
			{
				// The step is per frame, not scaled by time, so walking speed follows the frame
				// rate. The last step can overshoot 0.3 by up to one speed.
				transform.position = new Vector3(transform.position.x+speed,transform.position.y,transform.position.z);
			} 
			else 
			{
				//if we are at the destination, stop walking
				anim.SetBool("Walking",false);
			}
		}

		//otherwise, if the position is greater than the total distance to travel. The players exact destination is -.3 so -.2999 maximum for negative
		else
		{
			// A speed of exactly zero lands here; the character then never moves and keeps the
			// walking animation while x is above -0.3.
			if(transform.position.x>-0.3f)
			{
				transform.position = new Vector3(transform.position.x+speed,transform.position.y,transform.position.z);
			} 
			else 
			{
				//if we are at the destination, stop walking
				anim.SetBool("Walking",false);
			}
		}
	}
}
