/*
 * Drives a wave-progress panel: it places two or three wave icons at marker objects in the scene,
 * moves a hero icon and its platform from marker to marker, and slides and scales the whole panel
 * between a lower and an upper position. ConstructPlatform must run first, because it caches the
 * marker positions and creates the icons the other methods use. The animating flag makes every
 * movement exclusive, and atTop records which end the panel is at. When iTween finishes a tween it
 * calls back into this object, which clears the flags and forwards the event to the
 * CallBackObject's recieverObject through SendMessage with its methodName.
 */
using UnityEngine;

public class WaveUIAnimations : MonoBehaviour
{
    /// <summary>
    /// Set only by the MovedTop and MovedDown handlers, so it reflects where the panel finished,
    /// not where it is heading.
    /// </summary>
    private bool atTop = false;
    /// <summary>
    /// True from the start of any tween until its completion handler runs. Every movement method
    /// checks it and does nothing while it is set.
    /// </summary>
    private bool animating = false;

    /// <summary>
    /// World positions of the markers for the three-wave layout, read once in ConstructPlatform.
    /// </summary>
    private Vector3 waves33;
    private Vector3 waves32;
    private Vector3 waves31;

    /// <summary>
    /// World positions of the markers for the two-wave layout.
    /// </summary>
    private Vector3 waves21;
    private Vector3 waves22;

    private GameObject heroIcon;
    private GameObject heroPlatform;

    /// <summary>
    /// Icons created by ConstructPlatform; wave3 stays null in the two-wave layout.
    /// </summary>
    private GameObject wave1;
    private GameObject wave2;
    private GameObject wave3;

    private GameObject tempForAnimation;

    /// <summary>
    /// Seconds for the hero to reach a marker, and for the panel to slide up or down.
    /// </summary>
    private float heroMovingTime = 2.5f;
    private float movingUpDownTime = 0.5f;

    private void Start()
    {

    }
    public void ConstructPlatform(int wavesCount)
    {
        tempForAnimation = new GameObject();
        heroIcon = GameObject.Find("WaveHero");
        heroPlatform = GameObject.Find("WaveHeroPlatform");

        // All five markers are looked up whatever wavesCount is, so each must exist in the scene
        // or the .transform access throws.
        waves33 = GameObject.Find("3Waves3").transform.position;
        waves32 = GameObject.Find("3Waves2").transform.position;
        waves31 = GameObject.Find("3Waves1").transform.position;

        waves22 = GameObject.Find("2Waves2").transform.position;
        waves21 = GameObject.Find("2Waves1").transform.position;

        // Only 2 and 3 create icons; any other count leaves wave1, wave2 and wave3 null.
        if (wavesCount == 3)
        {
            wave1 = (GameObject)Instantiate(GameScenePrefabs.instance.waveEnemyIcon, waves31, Quaternion.identity);
            wave2 = (GameObject)Instantiate(GameScenePrefabs.instance.waveEnemyIcon, waves32, Quaternion.identity);
            wave3 = (GameObject)Instantiate(GameScenePrefabs.instance.waveEnemyIcon, waves33, Quaternion.identity);

            // Parenting to this object makes the icons follow the panel when MoveTop and MoveDown
            // move and scale it.
            wave1.transform.parent = gameObject.transform;
            wave2.transform.parent = gameObject.transform;
            wave3.transform.parent = gameObject.transform;

            wave1.GetComponent<UISprite>().MakePixelPerfect();
            wave2.GetComponent<UISprite>().MakePixelPerfect();
            wave3.GetComponent<UISprite>().MakePixelPerfect();
        }
        else if (wavesCount == 2)
        {
            wave1 = (GameObject)Instantiate(GameScenePrefabs.instance.waveEnemyIcon, waves21, Quaternion.identity);
            wave2 = (GameObject)Instantiate(GameScenePrefabs.instance.waveEnemyIcon, waves22, Quaternion.identity);

            wave1.transform.parent = gameObject.transform;
            wave2.transform.parent = gameObject.transform;


             wave1.GetComponent<UISprite>().MakePixelPerfect();
             wave2.GetComponent<UISprite>().MakePixelPerfect();
        }
    }
    private void Update()
    {

    }


    private void MovedHero(object callbackObject)
    {
        CallBackObject callback = (CallBackObject)callbackObject;
        animating = false;
        // The layout here comes from the combat manager's LevelWaves count, not from the
        // wavesCount given to ConstructPlatform. Each completed move hides the first still-active
        // icon in the order wave1, wave2, wave3, so the nth arrival hides the nth icon.
        if (GameDirector.instance.GetManager().combatManager.LevelWaves.Count == 3)
        {
            if (wave1.activeSelf)
            {
                wave1.SetActive(false);
            }
            else if (wave2.activeSelf)
            {
                wave2.SetActive(false);
            }
            else if (wave3.activeSelf)
            {
                wave3.SetActive(false);
            }
        }

        if (GameDirector.instance.GetManager().combatManager.LevelWaves.Count == 2)
        {
            if (wave1.activeSelf)
            {
                wave1.SetActive(false);
            }
            else if (wave2.activeSelf)
            {
                wave2.SetActive(false);
            }
        }
        // The receiver is notified only after the flag and icons are updated, so its method can
        // start the next movement at once.
        if (callback != null)
        {
            callback.recieverObject.SendMessage(callback.methodName);
        }
    }
    public void MoveHeroToWave(int waveToMove, int wavesCount, CallBackObject callBackObject)
    {
        // Calls made while animating, or with any other wavesCount, are dropped without invoking
        // the callback.
        if (wavesCount == 3)
        {
            if (!animating)
            {
                Vector3 positionToMove = Vector3.zero;
                // Index 0 goes to the marker itself, and later markers are approached 0.09 lower
                // in y. An index outside the layout leaves positionToMove at Vector3.zero.
                if (waveToMove == 0)
                {
                    positionToMove = waves31;
                }
                else if (waveToMove == 1)
                {
                    positionToMove = waves32;
                    positionToMove.y -= 0.09f;
                }

                else if (waveToMove == 2)
                {
                    positionToMove = waves33;
                    positionToMove.y -= 0.09f;
                }

                animating = true;
                // Hero and platform tween with the same time and a linear ease so they stay
                // together. Only the hero's tween carries oncomplete, so MovedHero runs once per
                // move with callBackObject as its argument.
                iTween.MoveTo(heroIcon, iTween.Hash("position", positionToMove, "time", heroMovingTime, "easetype", iTween.EaseType.linear, "oncompletetarget", this.gameObject, "oncomplete", "MovedHero", "oncompleteparams", callBackObject));
                iTween.MoveTo(heroPlatform, iTween.Hash("position", positionToMove, "time", heroMovingTime, "easetype", iTween.EaseType.linear));
            }
        }

        else if (wavesCount == 2)
        {
            if (!animating)
            {
                Vector3 positionToMove = Vector3.zero;
                if (waveToMove == 0)
                {
                    positionToMove = waves21;
                }
                else if (waveToMove == 1)
                {
                    positionToMove = waves22;
                    positionToMove.y -= 0.09f;
                }

                animating = true;
                iTween.MoveTo(heroIcon, iTween.Hash("position", positionToMove, "time", heroMovingTime, "easetype", iTween.EaseType.linear, "oncompletetarget", this.gameObject, "oncomplete", "MovedHero", "oncompleteparams", callBackObject));
                iTween.MoveTo(heroPlatform, iTween.Hash("position", positionToMove, "time", heroMovingTime, "easetype", iTween.EaseType.linear));
            }
        }
    }

    private void HeroWin()
    {

    }

    /// <summary>
    /// Returns true only if the slide started, which needs the panel to be down and idle. A false
    /// return means no callback will fire.
    /// </summary>
    public bool MoveTop(CallBackObject callBackObject)
    {
        if (!atTop && !animating)
        {
            animating = true;
            SoundFxManager.instance.PlaySound(SoundFxManager.instance.ingameTutorialSlide);
            if (callBackObject != null)
            {
                // Target position and scale are fixed world values. The two branches differ only
                // in which completion handler iTween invokes.
                iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(4.940602f, 0.9562898f, 0.01501465f), "time", movingUpDownTime, "easetype", iTween.EaseType.easeInBack, "oncompletetarget", this.gameObject, "oncomplete", "MovedTop", "oncompleteparams", callBackObject));
            }
            else
            {
                iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(4.940602f, 0.9562898f, 0.01501465f), "time", movingUpDownTime, "easetype", iTween.EaseType.easeInBack, "oncompletetarget", this.gameObject, "oncomplete", "MovedTopNoArgs"));
            }
            // The scale tween shares its duration and ease with the move, so the panel shrinks to
            // 0.6 as it rises.
            iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(0.6f, 0.6f, 1f), "time", movingUpDownTime, "easetype", iTween.EaseType.easeInBack));

            return true;
        }

        return false;
    }
    /// <summary>
    /// The handlers that take an argument forward to the callback after updating the flags; the
    /// NoArgs ones only update the flags.
    /// </summary>
    private void MovedTop(object callbackObject)
    {
        CallBackObject callback = (CallBackObject)callbackObject;
        animating = false;
        atTop = true;
        if (callback != null)
        {
            callback.recieverObject.SendMessage(callback.methodName);
        }
    }
    private void MovedTopNoArgs()
    {
        animating = false;
        atTop = true;
    }


    /// <summary>
    /// Mirrors MoveTop: it is allowed only from the top, returns the panel to its lower position
    /// and restores scale 1.
    /// </summary>
    public bool MoveDown(CallBackObject callBackObject)
    {
        if (atTop && !animating)
        {
            animating = true;
            SoundFxManager.instance.PlaySound(SoundFxManager.instance.ingameTutorialSlide);

            if (callBackObject != null)
            {
                // No easetype is given, so these tweens use iTween.Defaults.easeType, which
                // Utility.AnimateProjectile and AnimateEnemy set to linear.
                iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(4.940602f, 0.7742685f, 0.01501465f), "time", movingUpDownTime, "oncompletetarget", this.gameObject, "oncomplete", "MovedDown", "oncompleteparams", callBackObject));
            }
            else
            {
                iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(4.940602f, 0.7742968f, 0.01501465f), "time", movingUpDownTime, "oncompletetarget", this.gameObject, "oncomplete", "MovedDownNoArgs"));
            }
            iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", movingUpDownTime));

            return true;
        }
        return false;
    }
    private void MovedDown(object callbackObject)
    {
        CallBackObject callback = (CallBackObject)callbackObject;
        animating = false;
        atTop = false;
        if (callback != null)
        {
            callback.recieverObject.SendMessage(callback.methodName);
        }
    }
    private void MovedDownNoArgs()
    {
        animating = false;
        atTop = false;
    }
}
