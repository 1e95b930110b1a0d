// Stand-in for SampleBase (FingerGestures samples): the base of the game's gesture handlers; gives a SampleUI for
// status text, the help text hook, and PickObject (the object under a screen point, through Camera.main's ray and
// Physics.Raycast).
using UnityEngine;

public class SampleBase : MonoBehaviour
{
	SampleUI mUI;

	/// <summary>The SampleUI on this object (added on first use).</summary>
	protected SampleUI UI
	{
		get
		{
			if (mUI == null) {
				mUI = GetComponent<SampleUI>();
				if (mUI == null) mUI = gameObject.AddComponent<SampleUI>();
				mUI.HelpText = GetHelpText();
			}
			return mUI;
		}
	}

	protected virtual string GetHelpText()
	{
		return "";
	}

	/// <summary>The object hit by the ray from the main camera through this screen point, or null.</summary>
	public static GameObject PickObject(Vector2 screenPos)
	{
		Camera cam = Camera.main;
		if (cam == null) return null;
		Ray ray = cam.ScreenPointToRay(screenPos);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit) && hit.transform != null) return hit.transform.gameObject;
		return null;
	}
}
