/*
 * Drives a shop popup with two tabs, crystals and coins, each with its own list object filled by
 * ShopListViewController and its own draggable camera. Start hides the other tagged popups, fills
 * the crystal list and plays the opening animation. A tab switch runs only while no switch is in
 * progress and both cameras have almost stopped: the old list slides out with iTween, its
 * oncomplete slides the new list in, and clicks are released after a further `time` seconds.
 * onClose squashes the popup to zero height, and DestroyScreen shows the hidden popups again and
 * destroys the popup.
 */
using System.Collections;
using UnityEngine;

public class ShopController : MonoBehaviour
{
    public GameObject CoinsButton;
    public GameObject CrystalsButton;
    /// <summary>
    /// Cached in Start; their normalSprite is swapped on each switch to mark the active tab.
    /// </summary>
    private UIButton coin, crystal;
    public GameObject ShopCrystal;
    public GameObject ShopCoin;
    //the animation of the scroll indicator
    private Animation scrollView;
    public GameObject CoinOffset;
    public GameObject CrystalOffset;
    //transform.positions that will so used to compare wheter to move the camera north or South
    private Vector3 initialPosition;
    /// <summary>
    /// Both are read in Start before any tween moves the lists: initialPosition from the crystal
    /// list is the spot the active list slides into, and finalPosition from the coin list is where
    /// the coin list is sent when crystals become active.
    /// </summary>
    private Vector3 finalPosition;
    //active objects class
    private bool ActiveCoin, ActiveCrystal;

    public GameObject CrystalCamera;
    public GameObject CoinCamera;
    private Vector3 OffsetCameraPosition;
    public GameObject ShopAnimation;
    /// <summary>
    /// Set when a switch starts and cleared by EnableClick once both slides are done, so a second
    /// click cannot start a tween while one is running.
    /// </summary>
    private bool disableClick = false;

    /// <summary>
    /// Created in Start at each camera's starting world position with strength 13, then disabled at
    /// once.
    /// </summary>
    private SpringPosition spCrystal, spCoins;

    /// <summary>
    /// Width of one list column in local units; a list's slide distance is its column count times
    /// this.
    /// </summary>
    int cellSize = 221;
    /// <summary>
    /// Seconds for each slide tween, and also the delay before clicks are released after the second
    /// slide.
    /// </summary>
    float time = .15f;

    public GameObject ParentObject;

    public UIDraggableCamera dragCameraCrystal;
    public UIDraggableCamera dragCameraCoin;
    /// <summary>
    /// Only popups that are active when Start runs are found by tag, so only those are hidden here
    /// and restored in DestroyScreen.
    /// </summary>
    private GameObject[] backgroundPopups;
    public GameObject AnimationObj;

    void Start ()
    {
        // The other popups are hidden while the shop is open.
        backgroundPopups = GameObject.FindGameObjectsWithTag("Popup");
        for (int index = 0; index < backgroundPopups.Length; index++)
        {
            backgroundPopups[index].SetActive(false);
        }

        spCrystal = SpringPosition.Begin(dragCameraCrystal.gameObject, dragCameraCrystal.gameObject.transform.position, 13);
        spCrystal.ignoreTimeScale = true;
        spCrystal.worldSpace = true;
        // Disabled right after creation so the spring does not pull the camera.
        spCrystal.enabled = false;

        spCoins = SpringPosition.Begin(dragCameraCoin.gameObject, dragCameraCoin.gameObject.transform.position, 13);
        spCoins.ignoreTimeScale = true;
        spCoins.worldSpace = true;
        spCoins.enabled = false;

        // The crystal tab starts active; ActiveCoin keeps its default false, so the first coins
        // click is allowed.
        ActiveCrystal = true;
        coin = CoinsButton.GetComponent<UIButton>();
        crystal = CrystalsButton.GetComponent<UIButton>();
        initialPosition = CrystalOffset.transform.localPosition;
        finalPosition = CoinOffset.transform.localPosition;

        // Only the crystal list is filled at start; the coin list is filled on the first switch to
        // coins.
        CrystalOffset.GetComponent<ShopListViewController>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetInAppsForInAppType(InAppType.Crystals), InAppType.Crystals);
        //Begin position of the camera in X
        OffsetCameraPosition = CrystalCamera.transform.localPosition;

        //set that the object will start follow with ease out quad
        iTween.Defaults.easeType = iTween.EaseType.easeOutQuad;

        Resources.UnloadUnusedAssets();

        // A short delay comes before the animation plays.
        StartCoroutine(PopUpAnimation());
    }

    private IEnumerator PopUpAnimation() {
        // Waits 0.02 seconds, then plays the default clip of the Animation on AnimationObj.
        yield return new WaitForSeconds(.02f);
        AnimationObj.GetComponent<Animation>().Play();
        yield return null;
    }

    void Update ()
    {
    }

    public void onCoinsClick ()
    {
        // The nested checks pass only with no switch running, the coin tab inactive and both
        // cameras' x momentum strictly between -0.01 and 0.01. A momentum of 0.02, from a list
        // still coasting after a drag, makes the click do nothing, not even play the sound.
        if (!disableClick)
        {
            if (!ActiveCoin)
            {
                if (dragCameraCrystal.currentMomentum.x < 0.01f)
                {
                    if (dragCameraCrystal.currentMomentum.x > -0.01f)
                    {
                        if (dragCameraCoin.currentMomentum.x < 0.01f)
                        {
                            if (dragCameraCoin.currentMomentum.x > -0.01f)
                            {
                                SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);

                                // Released only by EnableClick, through OnAnimEndWeaponClick.
                                disableClick = true;
                                //change that the camera is followin armors
                                ActiveCoin = true;
                                // Clearing ActiveCrystal allows a later onCrystalsClick to pass
                                // its check.
                                ActiveCrystal = false;
        //set normal sprite in armors button
                                coin.normalSprite = coin.pressedSprite;
                                //set hover sprite in weapons button
                                crystal.normalSprite = crystal.disabledSprite;
                                //set arrow active
                                ShopCoin.SetActive(true);
                                //animetes the current  (gui context) to the up
                                //remove all childs of weapons
                                RemoveItems(CoinOffset);
                                //get the qt of childs in armorOffset object
                                int count = CrystalOffset.gameObject.transform.childCount;

                                // Integer division rounds the column count up, matching the column
                                // count ShopListViewController sets on the table. For example, 7
                                // crystal cells give (7 + 1) / 2 = 4 columns and 4 * 221 = 884
                                // units, and 6 cells give 3 * 221 = 663, so the crystal list
                                // slides left by its full width. The coin list is emptied first so
                                // repeated switches don't duplicate cells.
                                float offset = (((count + 1) / 2) * cellSize);

                                //add childs on armors object
                                CoinOffset.GetComponent<ShopListViewController>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetInAppsForInAppType(InAppType.Coins), InAppType.Coins);
                                //starts animation
                                iTween.MoveTo(CrystalOffset, iTween.Hash("position", CrystalOffset.transform.localPosition - new Vector3(offset, 0, 0), "time", time, "looptype", iTween.LoopType.none, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "OnAnimEndWeaponClick"));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does the same switch to coins as onCoinsClick, with no sound and no tweens: the lists are
    /// set at their end positions in this call and clicks are released before it returns.
    /// </summary>
    public void coinsActive ()
    {
        if (!disableClick)
        {
            if (!ActiveCoin)
            {
                if (dragCameraCrystal.currentMomentum.x < 0.01f)
                {
                    if (dragCameraCrystal.currentMomentum.x > -0.01f)
                    {
                        if (dragCameraCoin.currentMomentum.x < 0.01f)
                        {
                            if (dragCameraCoin.currentMomentum.x > -0.01f)
                            {
                                disableClick = true;
                                //change that the camera is followin armors
                                ActiveCoin = true;
                                ActiveCrystal = false;
        //set normal sprite in armors button
                                coin.normalSprite = coin.pressedSprite;
                                //set hover sprite in weapons button
                                crystal.normalSprite = crystal.disabledSprite;
                                //set arrow active
                                ShopCoin.SetActive(true);
                                //animetes the current  (gui context) to the up
                                //remove all childs of weapons
                                RemoveItems(CoinOffset);
                                //get the qt of childs in armorOffset object
                                int count = CrystalOffset.gameObject.transform.childCount;

                                float offset = (((count + 1) / 2) * cellSize);

                                //add childs on armors object
                                CoinOffset.GetComponent<ShopListViewController>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetInAppsForInAppType(InAppType.Coins), InAppType.Coins);
                                // The coin camera is put back at its starting offset so the new
                                // list is shown from its start.
                                CoinCamera.transform.localPosition = OffsetCameraPosition;
                                // The crystal list jumps by the same column-based offset that
                                // onCoinsClick tweens.
                                CrystalOffset.transform.localPosition = CrystalOffset.transform.localPosition - new Vector3(offset, 0, 0);

                                CoinOffset.transform.localPosition = initialPosition;

                                ShopCrystal.SetActive(false);

                                // No tween runs here, so the lock is cleared in the same call.
                                disableClick = false;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors onCoinsClick with the same gating. The crystal list is refilled while it still sits
    /// off to the side from the earlier switch, and OnAnimEndArmorClick slides it back.
    /// </summary>
    public void onCrystalsClick ()
    {
        if (!disableClick)
        {
            if (!ActiveCrystal)
            {
                if (dragCameraCrystal.currentMomentum.x < 0.01f)
                {
                    if (dragCameraCrystal.currentMomentum.x > -0.01f)
                    {
                        if (dragCameraCoin.currentMomentum.x < 0.01f)
                        {
                            if (dragCameraCoin.currentMomentum.x > -0.01f)
                            {
                                SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);

                                disableClick = true;

                                //change if folowin the armor object
                                ActiveCrystal = true;
                                // Clearing ActiveCoin allows a later coins switch to pass its
                                // check.
                                ActiveCoin = false;
        //set normal sprite in armors button
                                coin.normalSprite = coin.disabledSprite;
                                //set hover sprite in weapons button
                                crystal.normalSprite = crystal.pressedSprite;
                                //activate arrow
                                ShopCrystal.SetActive(true);
                                //remove current childs in weapon objects
                                RemoveItems(CrystalOffset);

                                //add new childs in Weapon object
                                CrystalOffset.GetComponent<ShopListViewController>().PopulateListView(GameDirector.instance.networkManager.metaManager.GetInAppsForInAppType(InAppType.Crystals), InAppType.Crystals);

                                // The coin list slides back to where it stood at Start; its
                                // oncomplete then brings the crystal list in.
                                iTween.MoveTo(CoinOffset, iTween.Hash("position", finalPosition, "time", time, "looptype", iTween.LoopType.none, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "OnAnimEndArmorClick"));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs when the crystal list has slid out. It resets the coin camera, slides the coin list
    /// into place and hides the crystal arrow.
    /// </summary>
    void OnAnimEndWeaponClick ()
    {
        Debug.Log("2");

        CoinCamera.transform.localPosition = OffsetCameraPosition;
        iTween.MoveTo(CoinOffset, iTween.Hash("position", initialPosition, "time", time, "looptype", iTween.LoopType.none, "islocal", true, "oncompletetarget", this.gameObject));
        ShopCrystal.SetActive(false);

        // The lock is released only after the coin slide, which takes the same `time`, has had
        // time to finish.
        Invoke("EnableClick", time);
    }

    /// <summary>
    /// Mirrors OnAnimEndWeaponClick once the coin list has slid away, bringing the crystal list
    /// back to initialPosition.
    /// </summary>
    void OnAnimEndArmorClick ()
    {
        CrystalCamera.transform.localPosition = OffsetCameraPosition;
        iTween.MoveTo(CrystalOffset, iTween.Hash("position", initialPosition, "time", time, "looptype", iTween.LoopType.none, "islocal", true, "oncompletetarget", this.gameObject));
        ShopCoin.SetActive(false);

        Invoke("EnableClick", time);
    }

    private void EnableClick ()
    {
        Debug.Log("3");
        disableClick = false;
    }

    private void RemoveItems (GameObject Item)
    {
        int count = Item.gameObject.transform.childCount;
        //remove all childs
        for (int i = 0; i < count; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount and the GetChild indices
            // stay valid during the loop.
            Destroy(Item.gameObject.transform.GetChild(i).gameObject);
        }
    }

    public void onClose ()
    {
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameClosePopup);

        //set ease type on the buttons to give a animation feeling
        iTween.Defaults.easeType = iTween.EaseType.easeInSine;
        // The default ease set just above stays in iTween for later tweens that don't give their
        // own; this tween gives easeInBack.
        float duration = 0.182f;
        // Scales only the y axis to 0 over 0.182 seconds, then calls DestroyScreen.
        iTween.ScaleTo(ParentObject, iTween.Hash("scale", new Vector3(ParentObject.transform.localScale.x, 0, ParentObject.transform.localScale.z), "time", duration, "easeType", iTween.EaseType.easeInBack, "looptype", iTween.LoopType.none, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "DestroyScreen"));
    }

    private void DestroyScreen ()
    {
        // In the Game scene, closing the shop also clears the combat manager's
        // isPurchasingCrystalsForRevival flag.
        if (Application.loadedLevelName == "Game")
        {
            GameDirector.instance.GetManager().combatManager.isPurchasingCrystalsForRevival = false;
        }

        // Reactivates the popups hidden in Start.
        for (int index = 0; index < backgroundPopups.Length; index++)
        {
            backgroundPopups[index].SetActive(true);
        }

        Destroy(ParentObject);
    }
}
