/*
 * Drives the map screen's header: it shows coins, crystals and lives from the shared user model,
 * counts down to the next regenerated life once a second, and opens popups for inventory, shop,
 * settings and lives from button handlers. On start it fetches the player's Facebook app requests
 * twice in turn: first those carrying the send-lives message, whose callback opens an accept popup
 * and sets showSendLives, then, once that flag is set, those carrying the ask-lives message, which
 * open a send popup. Connecting to Facebook from the header ends by reconciling the saved local
 * user with the Parse server copy, keeping the higher version, and reloading the Map scene.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook;
using Parse;

public class MapHUDController : MonoBehaviour {

	/// <summary>
	/// Seconds needed to regenerate one life; UpdateTimeCoroutine divides elapsed seconds by it, so
	/// it must be set and non-zero before that coroutine first runs.
	/// </summary>
	private int lifeRegenTime;
	/// <summary>
	/// Life count up to which the timer refills; at or above it no lives are credited and the timer
	/// label shows the full text.
	/// </summary>
	private int lifeRegenCap;

	public UILabel crystalsLabel;
	public UILabel coinsLabel;
	public UILabel livesLabel;
	public UILabel timerLabel;
	public UILabel themeNameLabel;

	public UIButton pointerButton;
	public GameObject footer;

	/// <summary>
	/// Guards Update so the footer branch runs only once per instance, after the loading screen has
	/// left.
	/// </summary>
	private bool isFooterAnimationPlayed;
	/// <summary>
	/// Set 0.2 s after the footer animation starts, or at once when fewer than four levels are
	/// unlocked.
	/// </summary>
	public bool isFooterAnimationCompleted;
	/// <summary>
	/// Gate between the two request fetches: SendLivesCheck waits on it, and only the success path
	/// of FBRecievedLifeRequestsCallback and ClosePopupGetLife set it.
	/// </summary>
	private bool showSendLives;

	/// <summary>
	/// Public, but Start overwrites it by finding the scene object by name, which GameObject.Find
	/// does only for active objects, and then hides it.
	/// </summary>
	public GameObject _activityIndicator;
	
	// Use this for initialization
	void Start () {
		// Constants are copied before UpdateTimeCoroutine starts because its first pass runs
		// during this call, up to its first yield, and divides by lifeRegenTime.
		GameDirector.instance.localNotificationsController.dailyNotifications();
		lifeRegenTime = GameDirector.instance.gameConstants.LIFE_REGEN_TIME;
		lifeRegenCap = GameDirector.instance.gameConstants.LIFE_REGEN_CAP;
        livesLabel.text = GameDirector.instance.userModel.GetLivesRemaining().ToString ();
        coinsLabel.text = GameDirector.instance.userModel.GetCoins().ToString();
        crystalsLabel.text = GameDirector.instance.userModel.GetCrystals().ToString();
        StartCoroutine("UpdateTimeCoroutine");

        GameDirector.instance.userModel.AddSubscribers(gameObject);

		// Flags on GameDirector open the inventory or the ask-lives popup on entry;
		// AskForLivesButtonPressed clears askForLives, while InventoryButtonPressed clears
		// OpenInventoryForNewUpgrades and leaves loadInventory as it is.
		if(GameDirector.instance.loadInventory)
		{
			InventoryButtonPressed();
		}

		if(GameDirector.instance.askForLives)
		{
			AskForLivesButtonPressed();
		}
        // Both fetches start together, but SendLivesCheck holds its request until the first
        // callback sets showSendLives, so the accept popup is created before the send popup.
        StartCoroutine(RecievedLife());
        StartCoroutine(SendLivesCheck());

        _activityIndicator = GameObject.Find("ActivityIndicator");
        _activityIndicator.SetActive(false);
       
	}

   /// <summary>
   /// Issues the first app-request fetch when logged in; the graph call answers later in
   /// FBRecievedLifeRequestsCallback, and this coroutine itself ends after one frame.
   /// </summary>
   IEnumerator RecievedLife()
   {
         if (FB.IsLoggedIn)
        {
            Debug.Log("Access token " + (string.IsNullOrEmpty(FB.AccessToken) ? "missing" : "present"));
            FB.API("/me/apprequests?access_token=" + FB.AccessToken, HttpMethod.GET, FBRecievedLifeRequestsCallback);
        }

        yield return null;
    }
    /// <summary>
    /// Waits until FBRecievedLifeRequestsCallback sets showSendLives, then fetches the requests in
    /// which friends ask for lives.
    /// </summary>
    IEnumerator SendLivesCheck()
    {
        // Not being logged in, or an error in the first callback, leaves showSendLives false, so
        // this loop keeps yielding every frame until ClosePopupGetLife sets it.
        while(showSendLives == false)
        {
            yield return null;
        }

        if(FB.IsLoggedIn)
        {
            Debug.Log("Access token " + (string.IsNullOrEmpty(FB.AccessToken) ? "missing" : "present"));
            FB.API("/me/apprequests?access_token=" + FB.AccessToken, HttpMethod.GET, FBRequestsCallback);
        }

        yield return null;
    }
    
    void FBRecievedLifeRequestsCallback(FBResult result)
    {
        // On error nothing is shown and showSendLives stays false.
        if (!String.IsNullOrEmpty(result.Error))
        {
            Debug.Log("FBAPICallback: Error getting requests: + " + result.Error);
            return;
        }

        Debug.Log("FB graph API success");
        Debug.Log(result.Text);
        JSONObject response = new JSONObject(result.Text);
        var facebookFriendsSendLife = new List<JSONObject>();
        // Each item in data is one app request; only its message, its id and its from fields are
        // read.
        var friends = response.GetField("data").list;
        var requestIds = new List<string>();
        for( int i = 0; i < friends.Count; i++ )
        {
            Debug.Log("FB requests for ask lives" + friends[i].GetField("message").str);
            // Only requests whose message equals SEND_LIVES_MESSAGE count; every matching request
            // id is kept but each sender appears once, e.g. two requests from A and one from B
            // give three ids and two friends.
            if (friends[i].GetField("message").str == GameDirector.instance.gameConstants.SEND_LIVES_MESSAGE)
            {
                 string senderId = friends[i].GetField("from").GetField("id").str;
                    requestIds.Add(friends[i].GetField("id").str);
                if (!ContainsFriendHavingId(facebookFriendsSendLife, senderId))
                    {
                        JSONObject sendLifeFriend = new JSONObject(JSONObject.Type.OBJECT);
                        sendLifeFriend.AddField("name",friends[i].GetField("from").GetField("name").str);
                        sendLifeFriend.AddField("id", friends[i].GetField("from").GetField("id").str);
                        facebookFriendsSendLife.Add(sendLifeFriend);
                    }
            }
        }
        
         
        // The accept popup appears only when at least one matching request exists; the flag below
        // is set either way, which releases SendLivesCheck.
        if (facebookFriendsSendLife.Count > 0)
        {
            GameObject sendLifesFacebookObject = (GameObject)Instantiate(MapScenePrefabs.instance.AcceptLivesFacebook);
            sendLifesFacebookObject.GetComponentInChildren<AcceptLivesController>().loadFacebookFriends(facebookFriendsSendLife, requestIds);
        }
        // AcceptLivesController credits one life per distinct sender; the friends' own requests
        // for lives are fetched after these.
        showSendLives = true;
    }
    
    /// <summary>
    /// Sends one graph DELETE per request id; each answer goes to DeleteRequestCallback, which only
    /// logs the error or the body.
    /// </summary>
    void DeleteRequests(List<string> requestIds)
    {
        foreach(string requestId in requestIds)
        {
            FB.API("/" + requestId + "?access_token=" + FB.AccessToken, HttpMethod.DELETE, DeleteRequestCallback);
        }
    }
    
    void DeleteRequestCallback(FBResult result)
    {
        if (!String.IsNullOrEmpty(result.Error))
        {
            Debug.Log(result.Error);
            return;
        }
        Debug.Log(result.Text);
    }
    
    
    /// <summary>
    /// Closes the current generic popup and releases the wait in SendLivesCheck.
    /// </summary>
    void ClosePopupGetLife()
    {
        GenericPopupController.instance.PopupComplete();
        showSendLives = true;
    }
    
    
    /// <summary>
    /// Works like FBRecievedLifeRequestsCallback but keeps requests carrying ASK_LIVES_MESSAGE and
    /// opens the send-lives popup; it does not touch showSendLives, so it ends the request chain.
    /// </summary>
    void FBRequestsCallback (FBResult result) {
        if (!String.IsNullOrEmpty(result.Error)) {
            Debug.Log("FBAPICallback: Error getting requests: + " + result.Error);
            return;
        }
        
        Debug.Log("FB graph API success");
        Debug.Log(result.Text);
        JSONObject response = new JSONObject(result.Text);
		var facebookFriendsSendLife = new List<JSONObject>();
        var friends = response.GetField("data").list;
        var requestIds = new List<string>();
        for( int i = 0; i < friends.Count; i++ )
        {
            Debug.Log("FB requests for ask lives" + friends[i].GetField("message").str);
            if (friends[i].GetField("message").str == GameDirector.instance.gameConstants.ASK_LIVES_MESSAGE)
            {
                    string senderId = friends[i].GetField("from").GetField("id").str;
                    requestIds.Add(friends[i].GetField("id").str);
                    // Same de-duplication: all matching ids go to the controller, with one list
                    // entry per sender.
                    if (!ContainsFriendHavingId(facebookFriendsSendLife, senderId))
                    {
                        JSONObject sendLifeFriend = new JSONObject(JSONObject.Type.OBJECT);
                        sendLifeFriend.AddField("name",friends[i].GetField("from").GetField("name").str);
                        sendLifeFriend.AddField("id", friends[i].GetField("from").GetField("id").str);
                        facebookFriendsSendLife.Add(sendLifeFriend);
                    }
                
                
            }
        }
        
        if (facebookFriendsSendLife.Count > 0)
        {
            GameObject sendLifesFacebookObject = (GameObject)Instantiate(MapScenePrefabs.instance.SendLivesFacebook);
            sendLifesFacebookObject.GetComponentInChildren<SendLivesController>().loadFacebookFriends(facebookFriendsSendLife, requestIds);
        }
       
    }

    /// <summary>
    /// Linear scan by id, so building a list of n senders takes on the order of n squared
    /// comparisons; an empty list returns false.
    /// </summary>
    bool ContainsFriendHavingId(List<JSONObject> facebookFriendIdsToSendLives, string id)
    {
       foreach(var friend in facebookFriendIdsToSendLives)
       {
           if(friend.GetField("id").str == id)
            {
                return true;
            }
       }
         return false;
    }

    void Update() {
        // Waits for the loading screen to leave before deciding, and the flag makes the branch run
        // only once.
        if(!GameDirector.instance.LoadingScreenInFront && !isFooterAnimationPlayed)
		{
			// With four or more levels unlocked the footer is shown and animated, and completion
			// is marked 0.2 s later through Invoke by method name; otherwise completion is marked
			// at once and the footer is not shown.
			if(GameDirector.instance.userModel.GetLevelsUnlocked()>=4)
			{
           		footer.SetActive(true);
           		isFooterAnimationPlayed = true;
           		footer.GetComponent<Animation>().Play();
           		Invoke("OnFooterAnimationCompletion", 0.2f);
			}
			else
			{
				isFooterAnimationPlayed = true;
				OnFooterAnimationCompletion();
			}
        }
    }

    public void OnFooterAnimationCompletion()
    {
        isFooterAnimationCompleted = true;
    }
	
	/// <summary>
	/// Runs for the life of this component, once a second: credits the lives earned since the
	/// stored last-update time and shows the countdown to the next one.
	/// </summary>
	IEnumerator UpdateTimeCoroutine()
   {
		while(true)
		{
			 TimeSpan timePassedSinceLastUpdate = DateTime.Now.Subtract(GameDirector.instance.userModel.GetLastLifeUpdateTime());
			 // A stored time in the future, such as after the device clock is set back, is reset
			 // to now so the elapsed time starts from zero instead of being negative.
			 if(timePassedSinceLastUpdate.Ticks<0)
			 {
			 	GameDirector.instance.userModel.SetLastLifeUpdateTime(DateTime.Now);
				timePassedSinceLastUpdate = DateTime.Now.Subtract(GameDirector.instance.userModel.GetLastLifeUpdateTime());
			 }

             double timePassedInSeconds = timePassedSinceLastUpdate.TotalSeconds;
             // Whole lives earned, clamped to the room left under the cap; e.g. regen time 1800 s,
             // 4000 s elapsed, 2 lives of a cap of 5: 4000/1800 gives 2, and min(2, 3) keeps 2. At
             // or above the cap the min is zero or less, so nothing is credited.
             int livesEarned = (int)(timePassedInSeconds / lifeRegenTime);
             livesEarned = Mathf.Min(livesEarned, (lifeRegenCap - GameDirector.instance.userModel.GetLivesRemaining()));
 			 
 			 // The label is set before the credit below, so a newly credited life shows on the
 			 // next tick at the latest.
 			 livesLabel.text = GameDirector.instance.userModel.GetLivesRemaining().ToString();

             if (livesEarned > 0)
             {
               GameDirector.instance.userModel.UpdateLivesRemaining(livesEarned, true);
			 }
			 
			 // Removes the time used by the lives just credited; in the example 4000 - 3600 leaves
			 // 400 s toward the next life.
			 TimeSpan timeToSubtract = new TimeSpan(TimeSpan.TicksPerSecond * livesEarned * lifeRegenTime);
			 timePassedSinceLastUpdate = timePassedSinceLastUpdate.Subtract(timeToSubtract);

             TimeSpan lifeReplenishDuration = new TimeSpan(TimeSpan.TicksPerSecond * lifeRegenTime); // to convert seconds in second unit of Timespan

             // Continuing the example, 1800 - 400 = 1400 s, shown as 23m: 20s.
             TimeSpan timeToNextLife = lifeReplenishDuration.Subtract(timePassedSinceLastUpdate);
 			 if (GameDirector.instance.userModel.GetLivesRemaining() < lifeRegenCap)
             {
				 // Uses only the Minutes and Seconds components, so a regen time of an hour or
				 // more would not show its hours.
				 timerLabel.text = string.Empty + (timeToNextLife.Minutes) + "m: " + (timeToNextLife.Seconds) + "s";
			 }
			 else
             {
				 timerLabel.text = GameDirector.instance.gameConstants.LIFE_REGEN_FULL;
			 }
             yield return new WaitForSeconds(1.0f);
		}
    }

	/// <summary>
	/// Opens the inventory at the origin with no rotation; Start calls it when loadInventory is
	/// set.
	/// </summary>
	public void InventoryButtonPressed()
	{
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgamePopupWindow);
		GameDirector.instance.OpenInventoryForNewUpgrades = false;
        GameObject InventoryScreenObject = (GameObject)Instantiate(
                                            MapScenePrefabs.instance.InventoryScreen,
                                                new Vector3(0f, 0f, 0f),
                                                Quaternion.Euler(0, 0, 0));

	}

	/// <summary>
	/// Clearing askForLives means a later Start does not reopen this popup.
	/// </summary>
	public void AskForLivesButtonPressed()
	{
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		 SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgamePopupWindow);
        GameObject askLifesFacebookObject = (GameObject)Instantiate(
            MapScenePrefabs.instance.AskLivesFacebook);
		GameDirector.instance.askForLives = false;
	}

    /// <summary>
    /// Re-reads coins, crystals and lives from the shared user model into the three labels.
    /// </summary>
    public void UserModelUpdated()
    {
        coinsLabel.text = GameDirector.instance.userModel.GetCoins().ToString();
        crystalsLabel.text = GameDirector.instance.userModel.GetCrystals().ToString();
        livesLabel.text = GameDirector.instance.userModel.GetLivesRemaining().ToString();
    }
    
    public void OnAddLivesClick()
    {
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgamePopupWindow);
      GameObject addLivesScreenObject = (GameObject)Instantiate(MapScenePrefabs.instance.AddLivesScreen);
    }

    public void OnShopButtonClick()
    {
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgamePopupWindow);

        GameObject shopPopupObject = (GameObject)Instantiate(MapScenePrefabs.instance.ShopPopup);
    }
    
    public void OnShopButtonCoinsClick()
    {
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgamePopupWindow);
        
        GameObject shopPopupObject = (GameObject)Instantiate(MapScenePrefabs.instance.ShopPopup);
        // The 0.1 s delay lets the new popup start before HelperOnShopButtonCoinsClick finds
        // "ShopController" by name and switches it to coins.
        Invoke("HelperOnShopButtonCoinsClick",0.1f);
    }
    
    public void HelperOnShopButtonCoinsClick()
    {
        // GameObject.Find returns null if no active object has that name, and the next line would
        // then throw.
        GameObject shopController =  GameObject.Find("ShopController");
        shopController.GetComponent<ShopController>().coinsActive();
    }

    public void OnSettingsButtonClick()
    {
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
        SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgamePopupWindow);
        GameObject settingsPopupObject = (GameObject)Instantiate(
            MapScenePrefabs.instance.SettingsPopup);
    }

	/// <summary>
	/// Logged-in users go straight to the ask-lives popup; others get a connect prompt whose
	/// callbacks name ConnectFacebook and ClosePopup as strings, so renaming those methods means
	/// updating the strings. Exceptions here are logged and swallowed.
	/// </summary>
	public void OnFacebookClick()
	{
        try
        {
            if (FB.IsLoggedIn)
            {
                AskForLivesButtonPressed();
            }

            else
            {
                GenericPopupController.instance.ShowTwoButtonPopup(
                new PopupCallback(gameObject, "ConnectFacebook", "ClosePopup", "ClosePopup"),
                "Do you want to connect to facebook?",
                "NOT CONNECTED",
                "Connect",
                "Cancel",
		        2,
		        true);
            }
        }
        catch(Exception e)
        {
            Debug.Log("Exception occured" + e.Message);
        }
	}

    /// <summary>
    /// Starts the sync with FacebookConnected named as the result callback, and closes the prompt
    /// without waiting for that result.
    /// </summary>
    public void ConnectFacebook()
    {
        GameDirector.instance.facebookController.SynchronizeFB(this.gameObject, "FacebookConnected");
        GenericPopupController.instance.PopupComplete();
    }

    public void FacebookConnected(object _responseObject)
    {
        // The callback argument must be a ResponseObject; any other type makes this cast throw.
        var _fbResponseObject = (ResponseObject)_responseObject;
        if (!_fbResponseObject.error)
        {
            // Its OK button leads to OnLoginClosePopup, which reconciles the saved user state and
            // reloads the map.
            GenericPopupController.instance.ShowSingleButtonPopup(
                 new PopupCallback(gameObject, "OnLoginClosePopup", "ClosePopup", "ClosePopup"),
                "You are logged into facebook now",
                "CONNECTED",
                "OK",false,
		        2, false);

            
        }

        else
        {

            GenericPopupController.instance.ShowSingleButtonPopup(
                new PopupCallback(gameObject, "ClosePopup", "ClosePopup", "ClosePopup"),
                _fbResponseObject.errorMessage,
                "CANNOT CONNECT",
                "OK",false,
		        2, false);
        }
    }

    /// <summary>
    /// LoadLevel is called straight after the load coroutine starts, without waiting for it to
    /// finish.
    /// </summary>
    public void OnLoginClosePopup()
    {
        GenericPopupController.instance.PopupComplete();
         LoadOrSaveUserState();
        Debug.Log("Loading  map again ");
         GameDirector.instance.LoadLevel("Map");
    }


	public void ClosePopup()
	{
		GenericPopupController.instance.PopupComplete();
	}


	public void PointerButtonPressed()
	{
		gameObject.GetComponent<MapController>().MoveMapToCurrentLevel();
	}

    void LoadOrSaveUserState()
    {
        StartCoroutine(LoadUserStateCoroutine());
       
    }



    /// Load User Model from the server, falling back to the local file
    /// 
    IEnumerator LoadUserStateCoroutine()
    {

        // Chooses between the local file and a server copy: the local model is always built, the
        // server one comes from Parse when online and signed in, or is blank when online but not
        // signed in; the higher version wins, with local winning a tie.
        Debug.Log("Load started");
        string userFilename = GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH + "/" +         GameDirector.instance.gameConstants.LOCAL_USER_FILENAME;
        // Opening with OpenOrCreate and closing at once ensures the file exists before it is read,
        // so a first run reads an empty string.
        File.Open(userFilename, FileMode.OpenOrCreate).Close();
        string userFiledata = Utility.ReadAllText(userFilename);
        UserModel userModelLocal = null;
        if (userFiledata != string.Empty)
        {
            Debug.Log("Loaded local file");
            userModelLocal = new UserModel();
            JSONObject userJson = new JSONObject(userFiledata);
            userModelLocal.PopulateUserModel(userJson);
        }
        else
        {
            // An empty file gets a fresh default model, which is written back so the next load
            // finds data.
            userModelLocal = new UserModel();
            string userJsonString = userModelLocal.CreateJsonString();
            Utility.WriteAllText(userFilename, userJsonString);

        }
        bool serverModelLoaded = false;
        UserModel userModelServer = null;
        if(GameDirector.instance.networkManager.isConnected)
        {
            Debug.Log("connected");
            if(ParseUser.CurrentUser != null)
            {
                Debug.Log("current user");
            // The query is asynchronous; its continuation sets userModelServer and
            // serverModelLoaded, which the loop below polls, and every branch sets the flag, with
            // faulted or cancelled queries falling back to a blank model.
            ParseUser.Query.WhereEqualTo("objectId",ParseUser.CurrentUser.ObjectId).FindAsync().ContinueWith(t =>
            {
                    Debug.Log("tdsasd"+t.Status);
                if (!t.IsFaulted && !t.IsCanceled)
                {
                    var result = t.Result;
                    Debug.Log("result"+result);
                    if (result.Count() > 0 &&      result.ElementAt(0).Keys.Contains("userData"))
                    {
                        string serverUserData = result.ElementAt(0)["userData"].ToString();
                        Debug.Log("Loaded server file"+result.ElementAt(0)["userData"].ToString());
                        JSONObject serverUserJson = new JSONObject(serverUserData);
                        userModelServer = new UserModel();
                        userModelServer.PopulateUserModel(serverUserJson);
                        serverModelLoaded = true;
                    }
                    else
                    {
                        userModelServer = new UserModel();
                        serverModelLoaded = true;
                    }
                }
                else
                {
                    userModelServer = new UserModel();
                    serverModelLoaded = true;
                }
            });
            }
            else
            {
                 userModelServer = new UserModel();
                serverModelLoaded = true;
            }
        }
        else
        {
            // Offline, no server model is made, so the null check below picks the local one
            // without saving it.
            serverModelLoaded = true;
        }
        

        // Yields one frame at a time until the query continuation has set the flag.
        while(serverModelLoaded == false)
        {
            yield return null;
        }
        if (userModelServer != null)
        {
            // Higher version wins and ties go to local, e.g. local 7 over server 5, server 5 over
            // local 3; the chosen model is then saved.
            if (userModelLocal.GetVersion() >= userModelServer.GetVersion())
            {
                Debug.Log("Using local file");
                
                GameDirector.instance.userModel = userModelLocal;
                GameDirector.instance.userModel.SaveJson();
            }
            else
            {
                Debug.Log("Using server file");
                GameDirector.instance.userModel = userModelServer;
                GameDirector.instance.userModel.SaveJson();
            }
        }
        else
        {
            Debug.Log("using local file1");
            GameDirector.instance.userModel = userModelLocal;
        }
        yield return null;
    }
}
