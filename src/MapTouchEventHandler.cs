/*
 * Turns FingerGestures input into map actions while this component is enabled. Taps pick the
 * object under the finger and route it by name prefix to MapController: a level object loads that
 * level, a castle loads LevelObject0Page1, and a treasure box is passed to TreasureBoxTapped.
 * Drags over map or level objects scroll the map by the finger delta and remember the last
 * vertical delta, and a later swipe moves the map only when that remembered delta exceeds 8. Only
 * the finger that began the current drag can move the map.
 */
using UnityEngine;
using System;
public class MapTouchEventHandler : SampleBase
{
    public GameObject tapObject;
    public GameObject swipeObject;
    public GameObject dragObject;
	public MapController mapController;

	/// <summary>
	/// Vertical part of the last applied drag delta; it is not reset on drag end, so a swipe reads
	/// whatever the most recent drag left.
	/// </summary>
	float lastDragDelta = 0.0f;
    public int requiredTapCount = 1;
    /// <summary>
    /// -1 means no drag is in progress; it is set on drag begin and reset on drag end.
    /// </summary>
    int dragFingerIndex = -1;

	protected override string GetHelpText()
	{
			return "This sample demonstrates some of the supported single-finger gestures:\n\n" +
					"- Drag: press the red sphere and move your finger to drag it around  \n\n" +
					"- LongPress: keep your finger pressed on the cyan sphere for at least " + FingerGestures.Defaults.Fingers[0].LongPress.Duration + " seconds\n\n" +
					"- Tap: rapidly press & release the purple sphere \n\n" +
					"- Swipe: press the yellow sphere and move your finger in one of the four cardinal directions, then release. The speed of the motion is taken into account.";
	}

    void OnEnable()
    {
		// The handlers use mapController, so it is fetched here before subscribing.
		mapController = gameObject.GetComponent<MapController>();
		FingerGestures.OnFingerTap += FingerGestures_OnFingerTap;
		FingerGestures.OnFingerSwipe += FingerGestures_OnFingerSwipe;
		FingerGestures.OnFingerDragBegin += FingerGestures_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd += FingerGestures_OnFingerDragEnd;
    }
	
	void OnDisable()
    {
        // The events are static, so the handlers must be removed here or they keep firing into
        // this disabled component.
        FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap;
        FingerGestures.OnFingerSwipe -= FingerGestures_OnFingerSwipe;
        FingerGestures.OnFingerDragBegin -= FingerGestures_OnFingerDragBegin;
        FingerGestures.OnFingerDragMove -= FingerGestures_OnFingerDragMove;
        FingerGestures.OnFingerDragEnd -= FingerGestures_OnFingerDragEnd;
    }

	void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos, int tapCount)
    {
        // check to ensure we've tapped the required number of times
        if( tapCount >= requiredTapCount && mapController.IsMapTouchEnabled )
        {
	        // attempt to pick the game object at the finger position
	        GameObject pickedObject = PickObject(fingerPos);
	        if( pickedObject )
	        {
				Debug.Log("tapped on " + pickedObject.name);
				// Prefixes are checked in order, so a name starting with LevelObject is handled
				// before the castle and treasure box cases.
				if(pickedObject.name.StartsWith("LevelObject"))
				{
					mapController.LoadLevelWithLevelGameObject(pickedObject);
				}

				else if(pickedObject.name.StartsWith("castle"))
					mapController.LoadLevelWithLevelGameObject(GameObject.Find("LevelObject0Page1"));

				else if(pickedObject.name.StartsWith("TreasureBox"))
				{
					mapController.TreasureBoxTapped(pickedObject);
				}
	        }

            // Runs after the map handling for any qualifying tap; the status text is set only when
            // the tapped object is tapObject itself.
            if (CheckSpawnParticles(fingerPos, tapObject))
            {
                UI.StatusText = "Tapped " + tapCount + " times with finger " + fingerIndex;
            }
        }
    }

    void FingerGestures_OnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
    {


         GameObject pickedObject = SampleBase.PickObject(startPos);
        if (pickedObject && (pickedObject.name.Contains("MapObject") || pickedObject.name.Contains("LevelObject")))
        {
        // Example: a last drag delta of -12 passes (12 > 8) and moves the map by swipe direction
        // and velocity, while 5 is ignored; setting isMapSwiped stops drag moves from scrolling
        // the map.
        if(mapController.IsMapTouchEnabled && Mathf.Abs(lastDragDelta)>8.0f)
        {
			mapController.isMapSwiped = true;
            mapController.MoveMapOnSwipe(direction, velocity);
        }
       
        }
        
    }

    void FingerGestures_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
    {
        dragFingerIndex = fingerIndex;
    }

    void FingerGestures_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        // Moves from any finger other than the one that began the drag are ignored.
        if (fingerIndex != dragFingerIndex)
            return;
       
       if(mapController.IsMapTouchEnabled){
            GameObject pickedObject = PickObject(fingerPos);
			if(pickedObject)
			{

		        if(pickedObject.name.Contains("MapObject")||pickedObject.name.Contains("LevelObject"))
		        {
		            // Once a swipe has set isMapSwiped, drags leave the map alone.
		            if(!mapController.isMapSwiped)
					{
						lastDragDelta = delta.y;
		                mapController.MoveMapWithDelta(delta);
					}
					
		        }
            }
        }
    }

    void FingerGestures_OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
    {
        dragFingerIndex = -1;
    }

    //!! this is a simple utility method that picks an object in the scene at the given finger position, and if it is the required object, spawns its particle emitter
    bool CheckSpawnParticles(Vector2 fingerPos, GameObject requiredObject)
    {
        GameObject pickedObject = PickObject(fingerPos);
        if (!pickedObject || pickedObject != requiredObject)
            return false;

        SpawnParticles(pickedObject);

        return true;
    }

    void SpawnParticles(GameObject obj)
    {
        // Emits once, and only if a legacy ParticleEmitter exists on the object or its children.
        ParticleEmitter pe = obj.GetComponentInChildren<ParticleEmitter>();
        if (pe)
            pe.Emit();
    }
}
