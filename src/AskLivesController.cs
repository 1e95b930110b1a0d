/*
 * Lets the player pick friends and ask them for lives. Start hides active Popup-tagged objects,
 * disables the send button and asks facebookController for the friend list, naming
 * loadFacebookFriends as the method to call back. The list is made of CellFriend children of
 * friendOffset. Update enables SendRequestButton while any cell is ticked, SearchForFriend shows
 * only matching names, and CheckAllItems and UnCheckAllItems set every cell. SendRequest gathers
 * the ticked ids and sends one app request to all of them unless lives are at the cap. Closing
 * shrinks ParentObject, then restores the hidden popups and destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;

public class AskLivesController : MonoBehaviour 
{
	public GameObject InviteButton;
	UIButton friend;
	public GameObject FriendObj;
	public GameObject CheckAll;
	public GameObject UnCheckAll;
	public UILabel searchName;
	public UIButton SendRequestButton;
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
	public UIDraggableCamera dragCamerafriend;
	
	GameObject[] backgroundPopups;
	
	/// <summary>
	/// Null until getAllCheckFriends first runs; after that it holds the ticked ids, which may be
	/// none.
	/// </summary>
	private string[] friendFacebookIds;
	
	void Start () 
	{
		backgroundPopups = GameObject.FindGameObjectsWithTag("Popup");
		
		for(int i = 0; i < backgroundPopups.Length; i++) {
			
			backgroundPopups[i].SetActive(false);
			
		}
		
		Activefriend = true;
		
		SendRequestButton.isEnabled = false;
		
		GameDirector.instance.facebookController.GetFacebookFriends(this.gameObject,"loadFacebookFriends");
		
		iTween.Defaults.easeType = iTween.EaseType.easeOutQuad;	
		
	}
	
	/// <summary>
	/// Closes the screen whatever the reply, error or success; the text is only logged when DEBUG
	/// is on.
	/// </summary>
	void LogCallback(FBResult response)
	{
		onClose();
		if(GameDirector.instance.gameConstants.DEBUG) { 
		    Debug.Log(response.Text);
		}
	}
	
	public void loadFacebookFriends(ArrayList array) 
	{		
		friendOffset.GetComponent<AskLivesListViewController>().PopulateListView(array);
		
		
		
		// The threshold here is 6. Seven friends enable vertical dragging (scale.y 1), and 6 or
		// fewer lock it at 0.
		if(array.Count > 6) {			
			friendCamera.GetComponent<UIDraggableCamera>().scale.y = 1;
		}
		else {						
			friendCamera.GetComponent<UIDraggableCamera>().scale.y = 0;
		}				
	}
	
	void ClosePopup() 
	{
		Debug.Log("ClosePopup");
		GenericPopupController.instance.PopupComplete();
	}
	
	public void SendRequest() {
		
		// The ids are gathered first so the null check below sees the current ticks.
		getAllCheckFriends();
		
		
		// Only a lives count exactly equal to LIFE_REGEN_CAP takes the lives-full branch.
		if(GameDirector.instance.userModel.GetLivesRemaining() != GameDirector.instance.gameConstants.LIFE_REGEN_CAP) {
			if(friendFacebookIds != null){
				
				FacebookDelegate callback = this.LogCallback;
				
				// One request goes to every selected id at once, and LogCallback then closes the
				// screen.
				FB.AppRequest (GameDirector.instance.gameConstants.ASK_LIVES_MESSAGE, friendFacebookIds, null, null, null,"", "", callback);
			}
			else {
				GenericPopupController.instance.ShowSingleButtonPopup(new PopupCallback(this.gameObject, "LifeFullOkButtonPressed", "LifeFullOkButtonPressed", "LifeFullOkButtonPressed"), "You must select ", "LIVES FULL", "OK", true, 2, true);
			}
		}
		else {
			// All three callback names point to LifeFullOkButtonPressed, so any way of dismissing
			// the popup runs it.
			GenericPopupController.instance.ShowSingleButtonPopup(new PopupCallback(this.gameObject, "LifeFullOkButtonPressed", "LifeFullOkButtonPressed", "LifeFullOkButtonPressed"), "You already have maximum lives.", "LIVES FULL", "OK", true, 2, true);
		}
	}
	
	private void LifeFullOkButtonPressed() {
		if(GameDirector.instance.gameConstants.DEBUG) { 
		    Debug.Log("LifeFullOkButtonPressed");
		}
		// Dismisses only the generic popup; this screen stays open for another try.
		GenericPopupController.instance.PopupComplete();
	}
	
	public void InviteFriends()
	{
		GameDirector.instance.facebookController.inviteFacebookFriends(this.gameObject, "ResponseFriends");
	}
	
	public void ResponseFriends(ResponseObject response)
	{		
		// The invite reply is only logged, and nothing on this screen changes.
		Debug.Log("error code" + response.error);
		Debug.Log("error message" + response.errorMessage);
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
				bool tick	=	friendOffset.gameObject.transform.GetChild(n).GetComponent<CellFriend>().tick;
				
				
				if (tick)
				{
				  selectedFacebookIdForInvite.Add(friendOffset.gameObject.transform.GetChild(n).GetComponent<CellFriend>().getId());					
				}
				
			}
			
			friendFacebookIds = selectedFacebookIdForInvite.ToArray();
		}		
	}	
	
	// Update is called once per frame
	void Update () 
	{
		// Runs every frame. It stops at the first ticked cell and enables the button; with none
		// ticked, or no children, it disables the button.
		int totCount	=	friendOffset.gameObject.transform.childCount;
		
		bool keepButtonDisabled = true;
		
		for (int n=0; n < totCount; n++)
		{
			bool tick = friendOffset.gameObject.transform.GetChild(n).GetComponent<CellFriend>().tick;
				
				
			if (tick == true)
			{
				SendRequestButton.isEnabled = true;
				keepButtonDisabled = false;
				break;
			}
		}	
		
		if(keepButtonDisabled) {
			SendRequestButton.isEnabled = false;
		}
	}
	
	public void SearchForFriend() 
	{		
		if (Activefriend==true) 
		{			
			int totCount	=	friendOffset.gameObject.transform.childCount;
			
			List<string> selectedFacebookIdForInvite = new List<string>();
			
			for (int n=0; n<totCount; n++)
			{
				string facebookName = friendOffset.gameObject.transform.GetChild(n).GetComponent<CellFriend>().FriendName.text;
				
				// Case-insensitive substring match. An empty search text matches every name, so
				// all cells show again.
				if(facebookName.ToLower().Contains(searchName.text.ToLower())) {
					friendOffset.gameObject.transform.GetChild(n).gameObject.SetActive(true);
				}
				else {
					friendOffset.gameObject.transform.GetChild(n).gameObject.SetActive(false);
				}
				
			}
			
			// Lays the cells out again after their visibility changes.
			friendOffset.GetComponent<AskLivesListViewController>().RepositionCells();
		}
		
		
	}
	
	public void CheckAllItems() 
	{
		UnCheckAll.SetActive(true);		
		CheckAll.SetActive(false);
		
		UIButton buttonFriend;
			
		int totCount =	friendOffset.gameObject.transform.childCount;
		
		for (int i = 0; i < totCount ; i++)
		{		
			buttonFriend			= friendOffset.gameObject.transform.GetChild(i).GetComponent<UIButton>();
			// Each cell's hover sprite becomes its normal sprite as the checked look;
			// UnCheckAllItems uses the disabled sprite instead.
			buttonFriend.normalSprite = buttonFriend.hoverSprite;
			
			friendOffset.gameObject.transform.GetChild(i).GetComponent<CellFriend>().Check();;	
			
			
		}
	}
	
	public void UnCheckAllItems() 
	{		
		UnCheckAll.SetActive(false);
		CheckAll.SetActive(true);
		
		UIButton buttonFriend;
		
		int totCount =	friendOffset.gameObject.transform.childCount;
		if(GameDirector.instance.gameConstants.DEBUG) { 
		    Debug.Log("childCount " + totCount);
		}
		
		for (int i = 0; i < totCount ; i++)
		{			
			buttonFriend = friendOffset.gameObject.transform.GetChild(i).GetComponent<UIButton>();		
			buttonFriend.normalSprite = buttonFriend.disabledSprite;
						
			friendOffset.gameObject.transform.GetChild(i).GetComponent<CellFriend>().UnCheck();;
			
			if(GameDirector.instance.gameConstants.DEBUG) { 
			    Debug.Log("i " + i);			
			}
			
		}
		
	}
	
	public void onClose() {
		iTween.Defaults.easeType = iTween.EaseType.easeInSine;
		float TweenTime = 0.182f;
		// Shrinks Y to 0 over 0.182 s and calls DestroyScreen by name when done.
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
