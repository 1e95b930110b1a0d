using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Send-lives popup. It hides other popups while open, sends an app request to the ticked friends,
/// and deletes the handled request ids when the send succeeds.
/// </summary>
public class SendLivesController : MonoBehaviour
{
    private UIButton invite, friend;
    //The Gameobjec that will hold friends cells
    public GameObject FriendObj;
    public GameObject CheckAll;
    public GameObject UnCheckAll;
    //the animation of the scroll indicator
    private Animation scrollView;
    //the empty object that we move in the animation
    public GameObject friendOffset;
    private bool Activefriend;
    //Camera y offset reference
    public GameObject friendCamera;
    private Vector3 OffsetCameraPosition;
    public GameObject ShopAnimation;
    private bool disableClick = false;

    public GameObject ParentObject;

    public UIDraggableCamera dragCamerafriend;

    private int cellSize = 221;
    private float time = .15f;

    private List<string> _requestIds;

    private GameObject[] backgroundPopups;

    void Start ()
    {
        // FindGameObjectsWithTag returns only active objects, so only popups visible now are
        // hidden here and later restored in DestroyScreen.
        backgroundPopups = GameObject.FindGameObjectsWithTag("Popup");
        for (int index = 0; index < backgroundPopups.Length; index++)
        {
            backgroundPopups[index].SetActive(false);
        }

        Activefriend = true;

        //set that the object will start follow with ease out quad
        iTween.Defaults.easeType = iTween.EaseType.easeOutQuad;
    }

    /// <summary>
    /// Runs after AppRequest. The stored request ids are deleted only when the response has no
    /// error and a request id, so a failed or cancelled send leaves them in place.
    /// </summary>
    void LogCallback(FBResult response)
    {
        // Some quick error handling – if something went wrong, and AppRequest returns null,
        // then we just stop, since we don't have anywhere to send the request to. A cancelled
        // dialog answers without a request id.
        if (!String.IsNullOrEmpty(response.Error) || new JSONObject(response.Text)["request"] == null)
        {
            if (GameDirector.instance.gameConstants.DEBUG)
            {
                Debug.Log(response.Error);
            }

            return;
        }

        if (GameDirector.instance.gameConstants.DEBUG)
        {
            Debug.Log(response.Text);
        }

        DeleteRequests(_requestIds);
    }

    private void ClosePopup()
    {
        GenericPopupController.instance.PopupComplete();
    }

    private void DeleteRequests(List<string> requestIds)
    {
        // Each id gets its own DELETE call, and each call reports to DeleteRequestCallback on its
        // own.
        foreach (string requestId in requestIds)
        {
            FB.API("/" + requestId + "?access_token=" + FB.AccessToken,
            Facebook.HttpMethod.DELETE,
            DeleteRequestCallback);
        }
    }

    private void DeleteRequestCallback(FBResult response)
    {
        if (!String.IsNullOrEmpty(response.Error))
        {
            Debug.Log(response.Error);
        }
        else
        {
            Debug.Log(response.Text);
        }
    }

    public void loadFacebookFriends(List<JSONObject> array, List<string> requestIds)
    {
        // Kept for LogCallback, which deletes these ids after the request is sent.
        _requestIds = requestIds;

        friendOffset.GetComponent<SendLivesListViewController>().PopulateListView(array);

        // Vertical dragging is on only when there are more than 8 friends. With 0 to 8, a y scale
        // of 0 keeps the list still.
        if (array.Count > 8)
        {
            friendCamera.GetComponent<UIDraggableCamera>().scale.y = 1;
        }
        else
        {
            friendCamera.GetComponent<UIDraggableCamera>().scale.y = 0;
        }
    }

    private string[] friendFacebookIds;

    public void SendRequest()
    {
        // Rebuilds friendFacebookIds from the current ticks before they are passed to AppRequest.
        getAllCheckFriends();

        // Callback registered here – all new Unity SDK methods take a callback.
        Facebook.FacebookDelegate callback = LogCallback;

        FB.AppRequest(GameDirector.instance.gameConstants.SEND_LIVES_MESSAGE, friendFacebookIds, null, null, null, string.Empty, string.Empty, callback);
    }

    public void getAllCheckFriends()
    {
        // Activefriend is set only in Start, so the ids are rebuilt on every call after Start.
        if (Activefriend)
        {
            int childs = friendOffset.gameObject.transform.childCount;

            List<string> ids = new List<string>();

            for (int i = 0; i < childs; i++)
            {
                if (friendOffset.gameObject.transform.GetChild(i).GetComponent<CellFriend>().tick)
                {
                    ids.Add(friendOffset.gameObject.transform.GetChild(i).GetComponent<CellFriend>().getId());
                }
            }

            // Empty when no friend is ticked.
            friendFacebookIds = ids.ToArray();
        }
    }

    void Update ()
    {
    }

    private void EnableClick ()
    {
        Debug.Log("3");
        disableClick = false;
    }

    private void RemoveItems (GameObject Item)
    {
    }

    public void CheckAllItems()
    {
        // Swaps the two toggle buttons so only the opposite action is offered.
        UnCheckAll.SetActive(true);
        CheckAll.SetActive(false);

        int childs = friendOffset.gameObject.transform.childCount;

        for (int i = 0; i < childs; i++)
        {
            UIButton button = friendOffset.gameObject.transform.GetChild(i).GetComponent<UIButton>();
            // The hover sprite becomes the resting look of a ticked cell. UnCheckAllItems uses the
            // disabled sprite for unticked cells.
            button.normalSprite = button.hoverSprite;

            friendOffset.gameObject.transform.GetChild(i).GetComponent<CellFriend>().Check();
        }
    }

    public void UnCheckAllItems()
    {
        UnCheckAll.SetActive(false);
        CheckAll.SetActive(true);

        int childs = friendOffset.gameObject.transform.childCount;
        if (GameDirector.instance.gameConstants.DEBUG)
        {
            Debug.Log("childCount " + childs);
        }

        for (int i = 0; i < childs; i++)
        {
            UIButton button = friendOffset.gameObject.transform.GetChild(i).GetComponent<UIButton>();
            button.normalSprite = button.disabledSprite;

            friendOffset.gameObject.transform.GetChild(i).GetComponent<CellFriend>().UnCheck();
            if (GameDirector.instance.gameConstants.DEBUG)
            {
                Debug.Log("i " + i);
            }
        }
    }

    public void onClose ()
    {
        //set ease type on the buttons to give a animation feeling
        iTween.Defaults.easeType = iTween.EaseType.easeInSine;
        float tweenTime = 0.182f;
        // Shrinks the popup's y scale to 0 over 0.182 s. The callback target is this object, so
        // DestroyScreen must remain a method here.
        iTween.ScaleTo(ParentObject, iTween.Hash("scale", new Vector3(ParentObject.transform.localScale.x,0, ParentObject.transform.localScale.z), "time", tweenTime, "easeType", iTween.EaseType.easeInBack, "looptype", iTween.LoopType.none, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "DestroyScreen"));

        SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameClosePopup);
    }

    private void DestroyScreen ()
    {
        // Restores the popups hidden in Start before the screen is removed.
        for (int index = 0; index < backgroundPopups.Length; index++)
        {
            backgroundPopups[index].SetActive(true);
        }

        Destroy(ParentObject);
    }
}
