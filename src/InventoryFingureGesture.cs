using UnityEngine;

/// <summary>
/// Turns left and right swipes on swipeObject into the same rotate messages the arrow buttons send
/// to WarriorAnimation.
/// </summary>
public class InventoryFingureGesture : SampleBase
{
	public GameObject swipeObject, offset;
	public GameObject WarriorAnimation;
	
	public int requiredTapCount = 2;
	
	void OnEnable()
	{
	        Debug.Log("Registering finger gesture events from C# script");
		
		// listen to events
		FingerGestures.OnFingerSwipe += FingerGestures_OnFingerSwipe;
		
	}
	
	void OnDisable()
	{
		// unlisten to events
		FingerGestures.OnFingerSwipe -= FingerGestures_OnFingerSwipe;
	}
	
	/// <summary>
	/// Only swipes that start on swipeObject rotate the heroes. A swipe that starts over nothing
	/// makes PickObject's result null.
	/// </summary>
	void FingerGestures_OnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
	{
		GameObject selection = PickObject(startPos);
		
		Debug.Log("selection"+(selection != null ? selection.name : null));
		if(selection == swipeObject)
		{
			//Sending moves to inventoryheroAnimation script
			if(direction == FingerGestures.SwipeDirection.Left)
			{
				WarriorAnimation.SendMessage("onLeftClick");
			}
			else if(direction == FingerGestures.SwipeDirection.Right)
			{
				WarriorAnimation.SendMessage("onRightClick");
			}
		}
		
	}
	
}
