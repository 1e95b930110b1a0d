/*
 * Shows the friends who sent lives, credits one life per entry and deletes the matching requests
 * on the server. Start hides every active object tagged Popup. loadFacebookFriends fills the list,
 * decides whether it can be dragged, adds the lives and sends one DELETE per request id. onClose
 * shrinks ParentObject, and the tween's oncomplete then runs DestroyScreen, which shows the popups
 * again and destroys ParentObject. Start must run before DestroyScreen, because backgroundPopups
 * is only filled in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook;

public class AcceptLivesController : MonoBehaviour 
{
	public GameObject FriendObj;		
	private Animation scrollView;	
	private int cellSize = 221;//210;
	public GameObject friendOffset;	
	private bool Activefriend;
	private float time = 0.15f;
	public GameObject friendCamera;
	private Vector3 OffsetCameraPosition;
	public GameObject ShopAnimation;
	
	private bool disableClick;
	
	public GameObject ParentObject;
	
	/// <summary>
	/// Kept by loadFacebookFriends so LogCallback can delete the same requests after a successful
	/// reply.
	/// </summary>
	List<string> _requestIds;
	
	GameObject[] backgroundPopups;
	
	
	private string[] friendFacebookIds;
	
	void Start () 
	{
		// FindGameObjectsWithTag returns only active objects, so only the popups visible now are
		// hidden here and brought back in DestroyScreen.
		backgroundPopups = GameObject.FindGameObjectsWithTag("Popup");
		
		for(int i = 0; i < backgroundPopups.Length; i++) {
			
			backgroundPopups[i].SetActive(false);
			
		}
		
		Activefriend = true;			
		iTween.Defaults.easeType = iTween.EaseType.easeOutQuad;	
	}
	
	void LogCallback(FBResult response)
	{		
		if (!string.IsNullOrEmpty(response.Error))
		{
			if(GameDirector.instance.gameConstants.DEBUG) { 
			    Debug.Log(response.Error);			
			}		
		}
		else
		{			
			if(GameDirector.instance.gameConstants.DEBUG) { 
			    Debug.Log(response.Text);
			}
			
			// Delete the requests.
			DeleteRequests(_requestIds);
		}
	}
	
	void ClosePopup()
	{
		GenericPopupController.instance.PopupComplete();
	}
	
	// Deletes all requests for this user.
    private void DeleteRequests(List<string> requestIds)
    {
        foreach (string requestId in requestIds)
        {
            // Sends one HTTP DELETE per id on the path "/<id>?access_token=<token>", and each
            // reply reaches DeleteRequestCallback separately. An empty list sends nothing, and a
            // null list makes the foreach throw.
            FB.API("/" + requestId + "?access_token=" + FB.AccessToken, HttpMethod.DELETE, DeleteRequestCallback);
        }
    }

    void DeleteRequestCallback(FBResult response)
    {
        if (!string.IsNullOrEmpty(response.Error))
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
		_requestIds = requestIds;
		
		friendOffset.GetComponent<SendLivesListViewController>().PopulateListView(array);
		
		// More than 8 entries set the drag camera's vertical scale to 1 so the list scrolls. With
		// 9 friends the list scrolls; with 8 it stays fixed at 0.
		if(array.Count > 8) {
			friendCamera.GetComponent<UIDraggableCamera>().scale.y = 1;
		}
		else {
			friendCamera.GetComponent<UIDraggableCamera>().scale.y = 0;
		}
		
		// One life per received entry, so 3 entries pass 3.
		GameDirector.instance.userModel.UpdateLivesRemaining(array.Count, false);
		// Requests are deleted right after the lives are added, without waiting for any reply.
		DeleteRequests(_requestIds);
	}
	
	public void SendRequest() {
		onClose();
		
	}		
	
	public void getAllCheckFriends() 
	{
		if (Activefriend==true) 
		{
			
			UIButton	Button;
			int totCount	=	friendOffset.gameObject.transform.childCount;
			
			List<string> selectedFacebookIdForInvite = new List<string>();
			
			for (int n=0; n<totCount; n++)
			{
				// Every child of friendOffset must carry a CellFriend. Each ticked child adds its
				// id, and if none are ticked the result is an empty array, not null.
				bool tick	=	friendOffset.gameObject.transform.GetChild(n).GetComponent<CellFriend>().tick;
				
				
				if (tick) {
				  selectedFacebookIdForInvite.Add(friendOffset.gameObject.transform.GetChild(n).GetComponent<CellFriend>().getId());					
				}				
			}
			friendFacebookIds = selectedFacebookIdForInvite.ToArray();
		}		
	}	
	
	// Update is called once per frame
	void Update () 
	{
	}

	private void EnableClick() {
		
		Debug.Log ("3");
		
		disableClick = false;
		
	}
	
	
	public void onClose() {
		iTween.Defaults.easeType = iTween.EaseType.easeInSine;
		float TweenTime = 0.182f;
		// Scales only Y to 0 over 0.182 s, then iTween calls DestroyScreen by name on this object.
		iTween.ScaleTo(ParentObject, iTween.Hash("scale", new Vector3(ParentObject.transform.localScale.x, 0, ParentObject.transform.localScale.z), "time", TweenTime, "easeType", iTween.EaseType.easeInBack, "looptype", iTween.LoopType.none, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "DestroyScreen"));
		
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameClosePopup);
		
	}
	
	private void DestroyScreen() {
		
		for(int i = 0; i < backgroundPopups.Length; i++) {
			
			backgroundPopups[i].SetActive(true);
			
		}
		
		Destroy(ParentObject);
	}
}
