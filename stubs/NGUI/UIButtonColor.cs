// Stand-in for UIButtonColor (NGUI 3.0.x): the base of UIButton; names the object whose look the button changes.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	/// <summary>The object whose sprite shows the button state; the button's own object when left empty.</summary>
	public GameObject tweenTarget;
}
