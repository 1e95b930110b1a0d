/*
 * Turns single-finger FingerGestures events into game actions, mainly by telling single taps from
 * double taps on picked objects. OnEnable tunes the default tap recogniser and subscribes the
 * handlers to the static FingerGestures events; OnDisable removes them. Each tap records the time
 * and the picked object and starts ForwardTapEvent, which waits out doubleTapDelay before
 * reporting a single tap. A second tap on an object with the same name inside that window stops
 * the waiters and reports a double tap instead. lastTapTime and lastTappedObject are the state
 * shared by the tap handler and the coroutine.
 */
using UnityEngine;
using System.Collections;

public class GameTouchHandler : SampleBase
{
    // Prefabs
    public GameObject longPressObject, tapObject, swipeObject, dragObject;

    public bool longPressed;
    /// <summary>
    /// Time.time of the most recent tap. It starts at 0, so a tap in the first 0.25 s of play
    /// passes the time test, though a double tap also needs a non-null lastTappedObject.
    /// </summary>
    float lastTapTime;
    /// <summary>
    /// The object picked by the latest tap that is still waiting for a decision. It is null after a
    /// single or double tap has been reported, or when the tap hit nothing.
    /// </summary>
    public GameObject lastTappedObject;

    /// <summary>
    /// Window in seconds for the second tap. Taps 0.2 s apart on the same object count as a double
    /// tap; taps 0.3 s apart count as two single taps.
    /// </summary>
    float doubleTapDelay = 0.25f;

    /// <summary>
    /// -1 means no finger is dragging dragObject; otherwise it holds the index of the finger whose
    /// drag began on dragObject.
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
        // Tap events fire for every tap, which the double-tap logic below relies on to see the
        // second tap at all.
        FingerGestures.Defaults.Fingers[0].Tap.RaiseEventOnEachTap = true;
        FingerGestures.Defaults.Fingers[1].Tap.RaiseEventOnEachTap = true;
        Debug.Log("Movemenet " + FingerGestures.Defaults.Fingers[0].Tap.MoveTolerance);
        FingerGestures.Defaults.Fingers[0].Tap.ResetMode = GestureRecognizer.GestureResetMode.AFTER_CONDITIONAL_RESET_TIME;
        FingerGestures.Defaults.Fingers[0].Tap.RequiredTaps = 1;
        FingerGestures.Defaults.Fingers[0].Tap.RequiredFingerCount =1;

        // Handlers are added here and removed in OnDisable in matching pairs; otherwise the static
        // events would keep calling this component after it is disabled.
        FingerGestures.OnFingerLongPress += FingerGestures_OnFingerLongPress;
        FingerGestures.OnFingerTap += FingerGestures_OnFingerTap;
        FingerGestures.OnFingerSwipe += FingerGestures_OnFingerSwipe;

        FingerGestures.OnFingerDragBegin += FingerGestures_OnFingerDragBegin;
        FingerGestures.OnFingerDragMove += FingerGestures_OnFingerDragMove;
        FingerGestures.OnFingerDragEnd += FingerGestures_OnFingerDragEnd;

        FingerGestures.OnFingerUp += FingerGestures_OnFingerUp;
    }

    /// <summary>
    /// A finger is lifted
    /// </summary>
    /// <param name="fingerIndex"></param>
    /// <param name="fingerPos"></param>
    /// <param name="timeHeldDown"></param>
    void FingerGestures_OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
    }

    void OnDisable()
    {
        FingerGestures.OnFingerLongPress -= FingerGestures_OnFingerLongPress;
        FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap;
        FingerGestures.OnFingerSwipe -= FingerGestures_OnFingerSwipe;

        FingerGestures.OnFingerDragBegin -= FingerGestures_OnFingerDragBegin;
        FingerGestures.OnFingerDragMove -= FingerGestures_OnFingerDragMove;
        FingerGestures.OnFingerDragEnd -= FingerGestures_OnFingerDragEnd;

        FingerGestures.OnFingerUp -= FingerGestures_OnFingerUp;
    }

    /// <summary>
    /// Long Press
    /// </summary>
    /// <param name="fingerIndex"></param>
    /// <param name="fingerPos"></param>
    void FingerGestures_OnFingerLongPress(int fingerIndex, Vector2 fingerPos)
    {
    }

    /// <summary>
    /// Waits until the double-tap window has passed since the last tap, then treats the object its
    /// own tap hit as a single tap. The window is measured from lastTapTime, not from when this
    /// started.
    /// </summary>
    IEnumerator ForwardTapEvent(object _fingerPos)
    {
        // The argument arrives boxed as object because StartCoroutine by name accepts a single
        // object parameter.
        Vector2 fingerPos = (Vector2)_fingerPos;
        // Captured now because the tap handler may overwrite or clear lastTappedObject while this
        // coroutine waits.
        GameObject tappedObject = lastTappedObject;
        // lastTapTime is read on every frame. A tap at 10.00 s yields frames until Time.time
        // reaches 10.25 s, and any later tap pushes this wait further out.
        while ((Time.time - lastTapTime) < doubleTapDelay)
        {            
            yield return null;
        }

        Debug.Log("Single Tap");
        // tappedObject may be null when the tap hit nothing; both callees get it unchecked.
        GameDirector.instance.GetManager().combatManager.SelectEnemyManually(tappedObject);
        GameDirector.instance.GetManager().Tapped(tappedObject);
        // Clearing this stops a later tap from pairing with an object whose single tap has already
        // been reported.
        lastTappedObject = null;
        yield return null;

    }

    /// <summary>
    /// Tap
    /// </summary>
    /// <param name="fingerIndex"></param>
    /// <param name="fingerPos"></param>
    /// <param name="tapCount"></param>
    void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos, int tapCount)
    {
        Debug.Log("Tap");
        if (lastTappedObject != null)
        {
            Debug.Log("Tapped object" + lastTappedObject);
        }
        if (PickObject(fingerPos) != null)
        {
            Debug.Log(" Current Object" + PickObject(fingerPos));
        }
            // A double tap needs four things: the tap falls within doubleTapDelay of the previous
            // one (inclusive), an object is picked, a previous object is pending, and the names
            // match. Objects are compared by name, so two distinct objects that share a name also
            // qualify. Example: a tap on X at 5.00 s and another at 5.20 s gives 0.20 <= 0.25, so
            // it is a double tap.
            if ((Time.time - lastTapTime) <= doubleTapDelay && PickObject(fingerPos) != null && lastTappedObject != null && PickObject(fingerPos).name == lastTappedObject.name)
            {
                Debug.Log("Double Tap");

                // Stops the pending waiters so the first tap is not also reported as a single tap.
                // Stopping by name works only because the coroutine is started by name.
                StopCoroutine("ForwardTapEvent");
                GameDirector.instance.GetManager().combatManager.DoubleTapped(lastTappedObject);
                // Resetting the time and the object means a third quick tap starts a fresh
                // single-tap wait rather than a second double tap.
                lastTapTime = Time.time;
                lastTappedObject = null;
                
            }
            else
            {
                lastTapTime = Time.time;
                lastTappedObject = PickObject(fingerPos);
                // Each tap starts a new waiter; an earlier waiter that is still running also fires
                // once the window passes, with the object of its own tap.
                StartCoroutine("ForwardTapEvent", fingerPos);
            }        
    }

    /// <summary>
    /// Swipe
    /// </summary>
    /// <param name="fingerIndex"></param>
    /// <param name="startPos"></param>
    /// <param name="direction"></param>
    /// <param name="velocity"></param>
    void FingerGestures_OnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
    {
        GameObject swipedObject = PickObject(startPos);
        if (swipedObject == swipeObject)
        {

        }
    }

    /// <summary>
    /// Drag
    /// </summary>
    /// <param name="fingerIndex"></param>
    /// <param name="fingerPos"></param>
    /// <param name="startPos"></param>
    void FingerGestures_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
    {
        GameObject obj = PickObject(startPos);

        // Only a drag that starts on dragObject is tracked, and the object is picked at the start
        // position rather than the current one.
        if (obj == dragObject)
        {
            dragFingerIndex = fingerIndex;
        }
    }

    void FingerGestures_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        if (fingerIndex == dragFingerIndex)
        {
        }
    }

    void FingerGestures_OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
    {
        // Only the tracked finger ends the drag; drags by other fingers leave dragFingerIndex
        // unchanged.
        if (fingerIndex == dragFingerIndex)
        {
            dragFingerIndex = -1;
        }
    }

    bool CheckSpawnParticles(Vector2 fingerPos, GameObject requiredObject)
    {
        GameObject obj = PickObject(fingerPos);
        // Returns false when nothing is picked or the picked object is not requiredObject, so
        // particles spawn only on that object.
        if (!obj || obj != requiredObject) return false;

        SpawnParticles(obj);
        return true;
    }

    void SpawnParticles(GameObject obj)
    {
        // Searches obj and its children for a legacy ParticleEmitter; if there is none, nothing is
        // emitted.
        ParticleEmitter p = obj.GetComponentInChildren<ParticleEmitter>();
        if (p) p.Emit();
    }
}
