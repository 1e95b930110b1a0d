/*
 * Rotates the inventory's hero carousel one step when a swipe handler sends onLeftClick or
 * onRightClick to it by name through SendMessage. Warrior holds the heroes in slot order, so
 * Warrior[k] always stands at positionk. Each step tweens heroes to their new slots, snaps the one
 * that wraps around, reorders the array to match and tells inventoryController which way the
 * heroes moved. With 31 or more unlocked levels all three heroes cycle; from 11 to 30 only the
 * center and right heroes swap; below 11 nothing moves. The anim flag blocks a new step until the
 * leading tween's OnAnimEnd callback sets it again.
 */
using UnityEngine;


public class InventoryHeroAnimationController : MonoBehaviour {
	
	public GameObject 	LeftWarrior, CenterWarrior, RightWarrior;
	private GameObject 	tempObj;
	
	/// <summary>
	/// Slot order, not hero identity: index 0 is left, 1 center, 2 right, and the click handlers
	/// reorder it after every step.
	/// </summary>
	private GameObject[] Warrior = new GameObject[3];
	
	private Vector3   MinSize, MaxSize;
	private Vector3 position0, position1, position2;
	
	private bool 	anim = true;
	/// <summary>
	/// Length in seconds of every carousel tween.
	/// </summary>
	private float 	time = 0.4f;
	
	private int 	backDepth, frontDepth;
	public GameObject InventoryController;
	

	public  InventoryController inventoryController;
	
	public	UIDraggableCamera dragCameraArmor;
	public	UIDraggableCamera dragCameraWeapon;
	
	private SpringPosition spArmor;
	private SpringPosition spWeapon;
	
	// Use this for initialization
	void Start () {
		
		Warrior[0] = LeftWarrior;
		Warrior[1] = CenterWarrior;
		Warrior[2] = RightWarrior;

		position0 = LeftWarrior.transform.localPosition;	
		position1 = CenterWarrior.transform.localPosition;	
		position2 = RightWarrior.transform.localPosition;
		
		// Springs on both drag cameras are anchored at the cameras' current world positions and
		// switched off below; while either one is enabled, the click handlers refuse to rotate.
		spArmor = SpringPosition.Begin(dragCameraArmor.gameObject, dragCameraArmor.gameObject.transform.position, 13.0f);
		spArmor.ignoreTimeScale = true;
		spArmor.worldSpace = true;
		
		spWeapon = SpringPosition.Begin(dragCameraWeapon.gameObject, dragCameraWeapon.gameObject.transform.position, 13.0f);
		spWeapon.ignoreTimeScale = true;
		spWeapon.worldSpace = true;
		
		// Disable the spring position until the drag starts
		spArmor.enabled = false;
		spWeapon.enabled = false;
		
		// The GameObject field of the same name is the source of this component; OnAnimEnd still
		// messages that GameObject directly.
		inventoryController = InventoryController.GetComponent<InventoryController>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// The click sound plays on every call, even when a guard below rejects the step. A step also
	/// needs both drag cameras nearly still, with horizontal momentum under 0.01, and neither
	/// spring enabled.
	/// </summary>
	public void onRightClick(){
		
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		if(inventoryController.GetPreviewedItem("right")==false){
			
			// Without braces this if governs the whole if/else below it, so with fewer than 11
			// unlocked levels the call only plays the sound.
			if(GameDirector.instance.userModel.GetLevelsUnlocked() >= 11)
				
				if(GameDirector.instance.userModel.GetLevelsUnlocked() >= 31){
					if(anim){
						
						if(Mathf.Abs(dragCameraArmor.currentMomentum.x) < 0.01f){
							if(Mathf.Abs(dragCameraWeapon.currentMomentum.x) < 0.01f){
								
								if(spArmor.enabled == false && spWeapon.enabled == false){
					
									// The ease type is a shared iTween default, so it is set again
									// before every MoveTo.
									iTween.Defaults.easeType = iTween.EaseType.easeOutQuad;
									
									// Three-hero step to the right: the left hero slides to center
									// and the center hero to the right, while the right hero snaps
									// to the left slot. Only this tween reports OnAnimEnd, and
									// both tweens run for the same time.
									iTween.MoveTo( Warrior[0] , iTween.Hash("position", position1, "time", time, "looptype", iTween.LoopType.none , "islocal" , true , "oncompletetarget" , gameObject , "oncomplete" , "OnAnimEnd")); 
									iTween.MoveTo( Warrior[1] , iTween.Hash("position", position2, "time", time, "looptype", iTween.LoopType.none , "islocal" , true));
									
									inventoryController.nextHeroItems("right" , 3);

						        	Warrior[2].transform.localPosition = position0;
						        
									tempObj = Warrior[0];
									
						        	// The new order is old [2], [0], [1], which keeps Warrior[k]
						        	// at positionk.
						        	Warrior[0] = Warrior[2];
						        	Warrior[2] = Warrior[1];
						        	Warrior[1] = tempObj;
									
						        	anim = false;
								}
							}
						}
					}
				}
				else
				{
					Debug.Log("right click"+spWeapon);
					if(anim){
		
						if(Mathf.Abs(dragCameraArmor.currentMomentum.x) < 0.01f){
							if(Mathf.Abs(dragCameraWeapon.currentMomentum.x) < 0.01f){
								
								if(spArmor.enabled == false && spWeapon.enabled == false){
									
									iTween.Defaults.easeType = iTween.EaseType.easeOutQuad;

									// Two-hero step: the right hero slides to center while the
									// center hero snaps to the right slot; the left slot is not
									// touched.
									iTween.MoveTo( Warrior[2] , iTween.Hash("position", position1, "time", time, "looptype", iTween.LoopType.none , "islocal" , true , "oncompletetarget" , gameObject , "oncomplete" , "OnAnimEnd")); 
					      
									Warrior[1].transform.localPosition = position2;

									inventoryController.nextHeroItems("right" , 2);

									tempObj = Warrior[2];
						        	Warrior[2] = Warrior[1];
						        	Warrior[1] = tempObj;
										
						        	anim = false;
								}
							}
						}
					}
				}
		}
	}
	
	public void onLeftClick(){
		
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		if(inventoryController.GetPreviewedItem("left")==false){
			
			if(GameDirector.instance.userModel.GetLevelsUnlocked() >= 11)

				if(GameDirector.instance.userModel.GetLevelsUnlocked() >= 31){
					
					if(anim){
						
						if(Mathf.Abs(dragCameraArmor.currentMomentum.x) < 0.01f){
							if(Mathf.Abs(dragCameraWeapon.currentMomentum.x) < 0.01f){
								
								if(spArmor.enabled == false && spWeapon.enabled == false){
									iTween.Defaults.easeType = iTween.EaseType.easeOutQuad;
									
									// Three-hero step to the left: the left hero snaps to the
									// right slot, the center hero slides left and the right hero
									// slides to center; the new order is old [1], [2], [0].
									Warrior[0].transform.localPosition = position2;
									
									
									iTween.MoveTo( Warrior[1] , iTween.Hash("position", position0, "time", time, "looptype", iTween.LoopType.none , "islocal" , true , "oncompletetarget" , gameObject , "oncomplete" , "OnAnimEnd")); 
									iTween.MoveTo( Warrior[2] , iTween.Hash("position", position1, "time", time, "looptype", iTween.LoopType.none , "islocal" , true));
						
				
									inventoryController.nextHeroItems("left" , 3);
									tempObj = Warrior[0];
									
						        	Warrior[0] = Warrior[1];
						        	Warrior[1] = Warrior[2];
						        	Warrior[2] = tempObj;
										
						        	anim = false;
								}
							}
						}
					}
				}
				else if(anim){
						
						if(Mathf.Abs(dragCameraArmor.currentMomentum.x) < 0.01f){
							if(Mathf.Abs(dragCameraWeapon.currentMomentum.x) < 0.01f){
								
								if(spArmor.enabled == false && spWeapon.enabled == false){
									
									iTween.Defaults.easeType = iTween.EaseType.easeOutQuad;
									
									// Same two-hero swap as the right-hand case; only the
									// direction passed to nextHeroItems differs.
									Warrior[1].transform.localPosition = position2;
									
									
									iTween.MoveTo( Warrior[2] , iTween.Hash("position", position1, "time", time, "looptype", iTween.LoopType.none , "islocal" , true , "oncompletetarget" , gameObject , "oncomplete" , "OnAnimEnd")); 
					      
									inventoryController.nextHeroItems("left" , 2);

									tempObj = Warrior[2];
						        	Warrior[2] = Warrior[1];
						        	Warrior[1] = tempObj;
										
						        	anim = false;
								}
							}
						}
				}
						
		}
	}
	
	
	/// <summary>
	/// Runs when the leading tween ends: it allows the next step and sends the center hero,
	/// Warrior[1], to the InventoryController GameObject as HeroInFront.
	/// </summary>
	public void OnAnimEnd()
	{
		anim = true;
		InventoryController.SendMessage("HeroInFront" , Warrior[1]);
	}
}
