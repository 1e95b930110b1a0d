/*
 * Turns touch gestures on the level-selection screen into messages. Touching down on, or lifting
 * off, the tap object sends stopDragAnimation to the Offset object. Swiping from the warrior
 * collider sends onRightClick or onLeftClick to the warrior animation object. The targets are
 * looked up by name when the script is enabled, so objects with those names must exist in the
 * scene. The gesture handlers are added on enable and removed on disable, so a disabled or
 * destroyed instance receives no events.
 */
using UnityEngine;

// This shows how to setup event listeners for polling events in C#
public class LevelSelectionFingerGesture : SampleBase
{
	void OnEnable()
	{
		Debug.Log( "Registering finger gesture events from C# script" );

		offset = GameObject.Find("Offset");
        WarriorAnimation = GameObject.Find("Animation-Warrior");
        swipeObject = GameObject.Find("AnimationWarriorCollider");
		// The static FingerGestures events outlive this component. Each += here needs the matching
		// -= in OnDisable.
		FingerGestures.OnFingerDown += FingerGestures_OnFingerDown;
		FingerGestures.OnFingerUp +=FingerGestures_OnFingerUp;
		FingerGestures.OnFingerSwipe += FingerGestures_OnFingerSwipe;

    }


	void OnDisable()
	{
		FingerGestures.OnFingerDown -= FingerGestures_OnFingerDown;
		FingerGestures.OnFingerUp -=FingerGestures_OnFingerUp;
		FingerGestures.OnFingerSwipe -= FingerGestures_OnFingerSwipe;

	}

	/// <summary>
	/// tapObject is not looked up in OnEnable. It is set only from the Inspector.
	/// </summary>
	public GameObject tapObject;
	public GameObject swipeObject;
	public GameObject offset;
	public GameObject WarriorAnimation;



	void FingerGestures_OnFingerUp (int fingerIndex, Vector2 fingerPos, float timeHeldDown) {
		print("FingerUp LevelSelection");
		GameObject beingHit = PickObject( fingerPos );
		if(beingHit == tapObject){
			print("FingerUp On Collider LevelSelection");
			offset.SendMessage ("stopDragAnimation");
		}
	}

	void FingerGestures_OnFingerDown(int fingerIndex, Vector2 fingerPos){
		    GameObject beingHit = PickObject( fingerPos );
		if(beingHit == tapObject){
			offset.SendMessage ("stopDragAnimation");
		}
		
	}
	
	void FingerGestures_OnFingerSwipe (int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity){
		// The swipe is matched by where it started, not where it ended.
		GameObject beingHit = PickObject( startPos );
	 	if(beingHit == swipeObject){
			if(direction == FingerGestures.SwipeDirection.Right){   
				WarriorAnimation.SendMessage("onRightClick");
			}else if(direction == FingerGestures.SwipeDirection.Left){
				WarriorAnimation.SendMessage("onLeftClick");
			}
		}   
	}

	public int requiredTapCount = 2;

}
