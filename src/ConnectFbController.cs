/*
 * Shrinks ParentObject's local Y scale to zero with iTween when onClose runs, then destroys
 * ParentObject once the tween finishes.
 */
using UnityEngine;

public class ConnectFbController : MonoBehaviour {

	public GameObject ParentObject;

	void Start () {
	
	}
	
	void Update () {
	
	}
	
	//closing animation events
	public void onClose()
	{
		iTween.Defaults.easeType = iTween.EaseType.easeInSine;
		float time = 0.182f;
		// The oncomplete callback calls DestroyScreen on this object by name, so renaming that
		// method stops the screen from being destroyed.
		iTween.ScaleTo(ParentObject, iTween.Hash("scale", new Vector3(ParentObject.transform.localScale.x,0, ParentObject.transform.localScale.z), "time", time, "easeType", iTween.EaseType.easeInBack,"looptype", iTween.LoopType.none,"islocal", true,"oncompletetarget",this.gameObject,"oncomplete","DestroyScreen"));
	}
	
	private void DestroyScreen()
	{
		Destroy(ParentObject);
	}
	
	
}
