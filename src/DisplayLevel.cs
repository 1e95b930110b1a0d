/*
 * Sets the Animator's PlayAnim flag and fills the first child's UILabel from GameDirector's
 * current level, showing TRAINING for level zero; StopAnimation clears the flag.
 */
using UnityEngine;

public class DisplayLevel : MonoBehaviour {
	private Animator anim;
	private UILabel uiLabel;
	// Use this for initialization
	void Start () {
		anim = gameObject.GetComponent<Animator>();
		anim.SetBool("PlayAnim",true);
		
		uiLabel = gameObject.transform.GetChild(0).GetComponent<UILabel>();
		
		if(GameDirector.instance.currentLevel==0){
			uiLabel.text = "TRAINING";
		}else{
			uiLabel.text = "LEVEL " + GameDirector.instance.currentLevel;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void StopAnimation(){
		anim.SetBool("PlayAnim",false);
	}
}
