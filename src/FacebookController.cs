/*
 * Manages the player's account against Parse and Facebook from a Unity behaviour. At start it
 * loads the saved user model and reconciles it with the copy stored on the Parse user, where the
 * higher version wins. When asked, it links a Facebook login to that Parse user. Each public
 * request stores its reply target and callback method name in shared fields, runs Parse and
 * Facebook tasks polled from coroutines, and answers through SendMessage with a ResponseObject, an
 * ArrayList or a status string. Because those fields are shared, a newer request replaces the
 * reply target of one still running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Parse;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using System;
using System.IO;

public class FacebookController : MonoBehaviour {

	/// <summary>
	/// Set by task continuations or coroutines and polled by WaitForRequestResponce and
	/// CheckUserExist; each request resets them before starting.
	/// </summary>
	private bool _isTaskComplete = false;
	private bool _isErrorOccurred = false;
	/// <summary>
	/// True when a Parse user already carries the Facebook id, so CheckUserExist answers at once
	/// instead of syncing the profile.
	/// </summary>
	private bool _isUserExist = false;
	/// <summary>
	/// Reply destination for the current request; ErrorResponseHandler skips replying while it is
	/// null.
	/// </summary>
	private GameObject _target;
	private string _callbackMethod;
	/// <summary>
	/// Filled in Awake from Utility.GetAndroidId; compared against the Parse username and stored on
	/// the user record.
	/// </summary>
	private string deviceId;

	void Awake () {
		try{
			// Init failures are only logged, so the device id below is still read.
			FB.Init (SetInit, OnHideUnity);
		}catch(Exception e){
			Debug.Log("Exception in login facebook : "+e.Message);
		}
		deviceId = Utility.GetAndroidId ();
	}

	/// <summary>
	/// Unlike Awake, an exception from FB.Init here reaches the caller.
	/// </summary>
	public void InitializeFacebook() {
		FB.Init (SetInit, OnHideUnity);
	}

	private void SetInit() {
		Debug.Log ("init complete");
		// Re-enables this behaviour once the Facebook SDK reports it is ready.
		enabled = true;
	}

	private void OnHideUnity(bool isGameShown) {
		Debug.Log("init Hide unity");
		// Freezes game time while the SDK's own view covers the game and restores normal speed
		// when it returns.
		if (!isGameShown) {
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}
	
	/// <summary>
	/// Builds a six-character id from 0-9, A-Z and a-z: each random byte is reduced modulo 62 and
	/// shifted into one of the three ASCII ranges. Example: byte 200 gives 200 % 62 = 14, which
	/// falls in 10..35, and 14 + 55 = 69, the letter E.
	/// </summary>
	private string CreateRandomUserId(){
		string randomId = string.Empty;
		byte[] randomBytes = new byte[6];
		new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);
		for (uint i = 0; i < 6; i++) {
			// The result is always 0..61, so one of the three branches below always applies.
			int value = randomBytes[i] % 62;
			if (value <= 9)
			{
				value += 48;
			}
			else if (value <= 35)
			{
				value += 55;
			}
			else if (value <= 61)
			{
				value += 61;
			}
			randomId += char.ConvertFromUtf32(value);
		}
		return randomId;
	}

	/// <summary>
	/// Runs the load as a coroutine so Parse tasks can be polled frame by frame.
	/// </summary>
	public void LoadUserState(bool connectFacebook, GameObject target, string callbackMethod) {
		StartCoroutine(LoadUserStateCoroutine(connectFacebook, target, callbackMethod));
	}

	/// <summary>
	/// Logs each inner exception as a ParseException; message, stack, help link, target site and
	/// code appear only when gameConstants.DEBUG is set, while the Data entries are always logged.
	/// </summary>
	void PrintExceptionsRecursively( AggregateException t )
	{
		foreach( var e in t.InnerExceptions )
		{
			ParseException pe = (ParseException)e;
			
			if(GameDirector.instance.gameConstants.DEBUG) Debug.Log( "Error message "+pe.Message );
			if(GameDirector.instance.gameConstants.DEBUG) Debug.Log( "Stack Trace "+pe.StackTrace );
			Debug.Log( "Data Count "+pe.Data.Count );
			foreach( var key in pe.Data.Keys )
			{
				Debug.Log( "Data values "+key );
			}
			foreach( var value in pe.Data.Values )
			{
				Debug.Log( "Data values "+value );
			}
			if(GameDirector.instance.gameConstants.DEBUG) Debug.Log( "Help Link "+pe.HelpLink );
			if(GameDirector.instance.gameConstants.DEBUG) Debug.Log( "Target Site "+pe.TargetSite );
			if(GameDirector.instance.gameConstants.DEBUG) Debug.Log( "Error code: "+pe.Code );
		}
	}

	/// <summary>
	/// Decides which user model becomes GameDirector.instance.userModel. The local file is read, or
	/// seeded with a default model. Online, the Parse side is then prepared: a username equal to
	/// the device id is replaced by a free random id, the user's record is fetched and its userData
	/// parsed, or a fresh Parse user is signed up. The model with the higher GetVersion wins and is
	/// saved. Finally the load either continues into SynchronizeFB or advances
	/// metaManager.stepCompleted.
	/// </summary>
	IEnumerator LoadUserStateCoroutine(bool connectFacebook, GameObject target, string callbackMethod) {
		string userFilename = GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH + "/" + GameDirector.instance.gameConstants.LOCAL_USER_FILENAME;
		
		Debug.Log("userFilename"+userFilename);
		
		// OpenOrCreate followed by Close guarantees the file exists, so the read below sees empty
		// text on first run instead of failing.
		var fs = File.Open(userFilename, FileMode.OpenOrCreate);
		
		fs.Close();
		string userFiledata = Utility.ReadAllText(userFilename);
		UserModel userModelLocal = null;
		
		// Reading local file data
		if(!string.IsNullOrEmpty(userFiledata))
		{
			Debug.Log("Loaded local file");
			userModelLocal = new UserModel();
			JSONObject userJson = new JSONObject(userFiledata);
			userModelLocal.PopulateUserModel(userJson);
		}
		else
		{
			// No saved data: a default model is written so the next launch finds a file.
			userModelLocal = new UserModel();
			string userJsonString = userModelLocal.CreateJsonString();
			Utility.WriteAllText(userFilename,userJsonString);
		}

		// Reading server file data
		UserModel userModelServer = null;
		bool serverModelLoaded = false;

		// Check whether internet connection is available
		if(GameDirector.instance.networkManager.isConnected){
			// Check whether any user is logged in parse
			if(ParseUser.CurrentUser != null){
				Debug.Log("Current user found, DeviceId: "+deviceId);
				// A username equal to the device id gets replaced by a random six-character id
				// that no other Parse user holds.
				if(ParseUser.CurrentUser.Username == deviceId){
					bool uniqueIdAssigned = false; 
					// Each pass tries one candidate; the loop ends once a query finds no user with
					// it, or on a failed query.
					while(!uniqueIdAssigned){
						// assign new user id
						string newUserId = CreateRandomUserId();
						// query with the new id to ensure there is not user with the same id
						var queryUsername = ParseUser.Query.WhereEqualTo("username", newUserId).FindAsync();
						while (!queryUsername.IsCompleted) {
							yield return null;
						}
						// Without an answer the device id stays the username until the next load.
						if(queryUsername.IsFaulted) {
							_isErrorOccurred = true;
							ErrorResponseHandler("User name already exists");
							break;
						} else if(queryUsername.IsCanceled){
							_isErrorOccurred = true;
							ErrorResponseHandler("Task Canceled");
							break;
						} else if(queryUsername.Result.Count() > 0){
							// Taken by another user: try another id
							continue;
						} else {
							// Username is updated
							Debug.Log("UserId Changed");
							uniqueIdAssigned = true;
						}
						
						// Reached only after a free id was found, since the taken and failed cases
						// leave the pass earlier.
						ParseUser.CurrentUser.Username = newUserId;

						// save user data
						var newUserDataSaveTask = ParseUser.CurrentUser.SaveAsync();
						// Waited for, so the lookup below queries by the new username.
						while (!newUserDataSaveTask.IsCompleted) {
							yield return null;
						}
					}
				}

				Debug.Log("UserName"+Parse.ParseUser.CurrentUser.Username);

				// Login again from server to get data from server
				var query = Parse.ParseUser.Query.WhereEqualTo("username",Parse.ParseUser.CurrentUser.Username).FindAsync();
				// A faulted task carries an Exception, so either condition ends the wait.
				while (query.Exception == null && !query.IsCompleted) {
					yield return null;
				}

				Debug.Log("Iscompleted : "+query.IsCompleted);
				Debug.Log("Isfaulted : "+query.IsFaulted);
				
				// Handle exception
				if (query.Exception != null) {
					Debug.Log("Exception finding existing user");
					PrintExceptionsRecursively( query.Exception );
					// The load goes on with the local file, as offline (only the load at start comes here).
					GameDirector.instance.userModel = userModelLocal;
					GameDirector.instance.userModel.SaveJson();
					// Counts this load as a finished start-up step before leaving; the Facebook
					// step is not attempted on this path.
					GameDirector.instance.networkManager.metaManager.stepCompleted++;
					yield break;
				}
				var results = query.Result;
				Debug.Log("result"+results.Count());
				
				// The queried record is preferred; the cached CurrentUser is used only when the
				// query returns nothing or its first result lacks userData.
				if (results.Count() > 0 && results.ElementAt(0).Keys.Contains("userData")) {
					Debug.Log("Current user found and deviceId found");
					string userJsonStringFromParse = results.ElementAt(0)["userData"].ToString();
					Debug.Log("Loaded server file"+ results.ElementAt(0)["userData"]);
					JSONObject userJsonServer = new JSONObject(userJsonStringFromParse);
					userModelServer = new UserModel();
					userModelServer.PopulateUserModel(userJsonServer);
					serverModelLoaded = true;
				}else if(ParseUser.CurrentUser.Keys.Contains("userData")){
					string userJsonStringFromParse = ParseUser.CurrentUser["userData"].ToString();
					Debug.Log("Loaded server file"+ ParseUser.CurrentUser["userData"]);
					JSONObject userJsonServer = new JSONObject(userJsonStringFromParse);
					userModelServer = new UserModel();
					userModelServer.PopulateUserModel(userJsonServer);
					serverModelLoaded = true;
				}else {
					// logout from current session
					ParseUser.LogOut ();
					// Neither copy has userData: the session is dropped and a new random-named
					// user is signed up holding the local model's JSON.
					Debug.Log("Current user found but deviceId not registered");

					// create parse user with default password and a random username
					ParseUser newUser = new ParseUser () {
						Username = CreateRandomUserId (),
						Password = GameDirector.instance.gameConstants.DEFAULT_PASSWORD
					};
					Debug.Log("Current user found but deviceId not registered 1");
					// First time logging into this device
					newUser["userData"] = userModelLocal.CreateJsonString();
					
					// This path completes through a continuation rather than polling, so
					// serverModelLoaded is set from the task and the wait loop further down picks
					// it up; a failed signup starts a fresh load with no Facebook step and no
					// reply target.
					newUser.SignUpAsync().ContinueWith(r => {
						Debug.Log("Signup async complete");
						// Handle error for user signup
						if(!r.IsFaulted && !r.IsCanceled){
							// The server copy is a default model, so the version comparison keeps
							// the local data unless the default's version is higher.
							userModelServer = new UserModel();
							serverModelLoaded = true;
						}else {
							LoadUserState(false,null,null);
						}
					});
					
				}
			}else{
				// works for newly created device
				ParseUser newUser = new ParseUser () {
					Username = CreateRandomUserId (),
					Password = GameDirector.instance.gameConstants.DEFAULT_PASSWORD
				};
				Debug.Log("Current user found but deviceId not registered 1");
				// First time logging into this device
				newUser["userData"] = userModelLocal.CreateJsonString();
				
				// Same signup as above, but polled here so a failure can restart the whole load
				// with the original arguments.
				var r = newUser.SignUpAsync();
				while(!r.IsCompleted){
					yield return null;
				}
				Debug.Log("Signup async complete");
				// Handle error for user signup
				if(!r.IsFaulted && !r.IsCanceled){
					userModelServer = new UserModel();
					serverModelLoaded = true;
				}else {
					// The new load takes over from this one.
					LoadUserState(connectFacebook,target,callbackMethod);
					yield break;
				}
			}
		}else{
			// Offline, the server side is a default model, so the comparison below keeps the local
			// file unless a default model reports a higher version.
			userModelServer = new UserModel();
			serverModelLoaded = true;
		}
		
		// wait for load server file
		while(!serverModelLoaded){
			yield return null;
		}
		
		if(userModelServer != null){
			// Ties go to the local model. Example: local version 4 against server version 4 keeps
			// the local model; local 3 against server 5 takes the server model. Either choice is
			// then written with SaveJson.
			if(userModelLocal.GetVersion() >= userModelServer.GetVersion()){
				Debug.Log("Using local file"+userModelLocal.GetVersion()+" : otherversion  "+userModelServer.GetVersion());
				GameDirector.instance.userModel = userModelLocal;
				GameDirector.instance.userModel.SaveJson();
			}else{
				Debug.Log("Using server file"+userModelServer.GetVersion()+" : otherversion  "+userModelLocal.GetVersion());
				GameDirector.instance.userModel = userModelServer;
				GameDirector.instance.userModel.SaveJson();
			}
		}else{
			Debug.Log("using local file1");
			GameDirector.instance.userModel = userModelLocal;
			GameDirector.instance.userModel.SaveJson();
		}

		if(connectFacebook && ParseUser.CurrentUser == null){
			// Still no Parse user (offline): answered a frame later, as the callers expect.
			yield return null;
			ErrorResponseHandler("Unable to connect. Check your internet connection.");
		}else if(connectFacebook){
			// With a Parse user now present, SynchronizeFB goes straight to the Facebook login, so
			// this does not loop back into another load.
			SynchronizeFB(target,callbackMethod);
		}else{
			Debug.Log("Moving on from User State");
			// Signals the start-up sequence that the user state is ready.
			GameDirector.instance.networkManager.metaManager.stepCompleted++;
		}
		yield return null;
	}

	/// <summary>
	/// Builds a WWW request with the Parse application and REST key headers and a JSON content
	/// type.
	/// </summary>
	public WWW POST(string url, byte[] data)
	{
		Hashtable headers = new Hashtable();
		headers.Add ("X-Parse-Application-Id", "YOUR_PARSE_APPLICATION_ID");
		headers.Add ("X-Parse-REST-API-Key", "YOUR_PARSE_REST_API_KEY");
		headers.Add ("Content-Type", "application/json");
		Debug.Log("url : "+url);
		return new WWW(url, (byte[])null, headers);
	}

	public IEnumerator WaitForRequest(WWW www)
	{
		// Yielding the WWW object suspends the coroutine until the request finishes.
		yield return www;
		if (www.error == null)
		{
		}
	}

	public void LoginUsingDeviceId(){

	}

	/// <summary>
	/// Logs in with a username and password. The waiter coroutine is started first and polls
	/// _isTaskComplete, which the task continuation sets when the login ends, so the reply is sent
	/// from the coroutine rather than from the continuation.
	/// </summary>
	public void GameLogin(string username, string password,GameObject target, string callbackMethod) {
		_isTaskComplete = false;
		_isErrorOccurred = false;
		_target = target;
		_callbackMethod = callbackMethod;
		StartCoroutine(WaitForRequestResponce());
		ParseUser.LogInAsync(username, password).ContinueWith(t => {
			if(t.IsFaulted || t.IsCanceled){
				Debug.Log("UserLogin error");
				_isErrorOccurred = true;
				_isTaskComplete = true;
			}else{
				_isTaskComplete = true;
			}
		});
	}

	/// <summary>
	/// Polls until the shared completion flag is set, then answers _target with a ResponseObject
	/// whose error flag mirrors _isErrorOccurred; the message is empty in both cases.
	/// ResponseObject is filled field by field without construction, so it is a struct.
	/// </summary>
	public IEnumerator WaitForRequestResponce() {
		while(!_isTaskComplete){
			yield return null;
		}
		ResponseObject responseObj;
		if(!_isErrorOccurred) {
			responseObj.error = false;
			responseObj.errorMessage = string.Empty;
		}else{
			responseObj.error = true;
			responseObj.errorMessage = string.Empty;
		}
		_target.SendMessage(_callbackMethod, responseObj);
	}

	/// <summary>
	/// Creates a Parse user with profile fields, then logs in with the same credentials; a failed
	/// login logs the session out again. Completion is flagged only at the end of the chain, so
	/// WaitForRequestResponce replies once.
	/// </summary>
	public void GameSignup(string username, string password,string emailAddress, int avatar, GameObject target, string callbackMethod) {
		_isTaskComplete = false;
		_isErrorOccurred = false;
		_target = target;
		_callbackMethod = callbackMethod;
		StartCoroutine (WaitForRequestResponce ());
		var user = new ParseUser();
		user["username"] = username;
		user["password"] = password;
		user["name"] = username;
		user["deviceId"] = deviceId;
		user["avatar"] = avatar;
		user["isBot"] = false;
		// The email field is written only for a non-empty address.
		if(emailAddress.Length > 0) user["email"] = emailAddress;

		user.SignUpAsync().ContinueWith(t => {
			// Handle error for user signup
			if(t.IsFaulted){
				Debug.Log("Handle error for user signup");
				_isErrorOccurred = true;
				_isTaskComplete = true;
			}else if(t.IsCanceled){
				_isErrorOccurred = true;
				_isTaskComplete = true;
			}else {
				ParseUser.LogInAsync(username, password).ContinueWith(t1 => {
					if(t1.IsFaulted){
						Debug.Log("UserLogin error");
						_isErrorOccurred = true;
						_isTaskComplete = true;
						ParseUser.LogOut ();
					}else if(t1.IsCanceled){
						_isErrorOccurred = true;
						_isTaskComplete = true;
						ParseUser.LogOut ();
					}else {
						Debug.Log("UserLogin Success");
						_isTaskComplete = true;
					}
				});
			}
		});
	}

	/// <summary>
	/// Links Facebook to the current Parse user. Without one, it runs LoadUserState with the
	/// Facebook step requested, which loads or signs up a Parse user and calls back here, or
	/// replies with a connection error.
	/// </summary>
	public void SynchronizeFB(GameObject target, string callbackMethod) {
		
		if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Sych FB");
		
		if(Parse.ParseUser.CurrentUser != null){
			if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Login facebook");
			_target = target;
			_callbackMethod = callbackMethod;
			// The callback then looks up whether another account already holds this Facebook id.
			FB.Login("user_about_me, user_relationships, user_birthday, user_location, user_friends, publish_actions", this.FBLoginSyncCallback);
		}else{
			// login with parse
			
			_target = target;
			_callbackMethod = callbackMethod;
			LoadUserState(true,target,callbackMethod);
		}
	}

	private void FBLoginSyncCallback(FBResult result) {
		// A dismissed or failed Facebook login replies with the cancel message and skips the
		// lookup.
		if (!FB.IsLoggedIn) {
			ErrorResponseHandler(GameDirector.instance.gameConstants.FB_LOGIN_CANCEL);
			return;
		}
		StartCoroutine(FBLoginSyncCallbackCoroutine(result));
	}

	/// <summary>
	/// Looks for a Parse user already holding this Facebook id. None found means the profile is
	/// attached to the current user later. One found means the session switches to that account
	/// with the default password, and its userData replaces the local model. CheckUserExist then
	/// picks the reply.
	/// </summary>
	private IEnumerator FBLoginSyncCallbackCoroutine(FBResult result){
		if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Login facebook successful");
		_isErrorOccurred = false;
		_isTaskComplete = false;
		_isUserExist = false;

		var query = ParseUser.Query;
		var task = query.WhereEqualTo("facebookId", FB.UserId).FindAsync();
		while (!task.IsCompleted) {
			yield return null;
		}

		if(task.IsFaulted || task.IsCanceled){
			_isErrorOccurred = true;
			_isTaskComplete = true;
		}else {
			if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("User counts : "+task.Result.Count());

			if(task.Result.Count() == 0) {
				_isTaskComplete = true;
			} else {

		
				// Set before the login attempt so CheckUserExist sends a success reply for an
				// existing account.
				_isUserExist = true;
				_isTaskComplete = true;
				// The current session is dropped before logging in as the account found by
				// Facebook id.
				ParseUser.LogOut();

				var userResult = task.Result;

				// With several matches, only the first is used.
				ParseUser newUser = userResult.ElementAt(0);
				
				var loginTask = ParseUser.LogInAsync(newUser.Username, 
				                                 GameDirector.instance.gameConstants.DEFAULT_PASSWORD);
				
				while (!loginTask.IsCompleted) {
					yield return null;
				}
					
				if(loginTask.IsFaulted){
					_isErrorOccurred = true;
					ErrorResponseHandler("Cannot login to facebook");
				}else if(loginTask.IsCanceled){
					_isErrorOccurred = true;
					ErrorResponseHandler("Cannot login to facebook");
				}else {
					Debug.Log("Loading again");
					// Overwrites the in-memory model fields from the found account and writes them
					// to the local file.
					GameDirector.instance.userModel.PopulateUserModel(new JSONObject(ParseUser.CurrentUser["userData"].ToString()));
					GameDirector.instance.userModel.SaveJson();
				}
			}
		}
		// Started by name, so renaming CheckUserExist stops this call from finding it.
		StartCoroutine("CheckUserExist");
		yield return null;
	}


	/// <summary>
	/// Waits on _isTaskComplete, then replies with a connection error or a success for an existing
	/// account, or starts profile syncing for a new link.
	/// </summary>
	IEnumerator CheckUserExist() {
		if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("CheckUserExist");
		while(!_isTaskComplete){
			yield return null;
		}
		if(_isErrorOccurred){
			ErrorResponseHandler("Unable to connect. Check your internet connection.");
		}else if(_isUserExist){
			ResponseObject responseObj;
			responseObj = new ResponseObject();
			responseObj.error = false;
			responseObj.errorMessage = string.Empty;
			_target.SendMessage(_callbackMethod, responseObj);
		}else{
			// get fb user data
			Debug.Log("FB Login SYC"); 
			StartCoroutine("ParseSync");
		}
	}

	/// <summary>
	/// Fetches picture, name and cover from the Graph API; FBAPICallback saves them onto the
	/// current Parse user.
	/// </summary>
	IEnumerator ParseSync() {
		FB.API("/me?fields=picture,name,cover", HttpMethod.GET, this.FBAPICallback);
		yield return null;
	}

	/// <summary>
	/// Signs in to Facebook, then to Parse with the Facebook token, ending in the profile save that
	/// replies to target.
	/// </summary>
	public void FBLogin(GameObject target, string callbackMethod) {
		Debug.Log("FBLogin");
		_target = target;
		_callbackMethod = callbackMethod;
		FB.Login("user_about_me, user_relationships, user_birthday, user_location, user_friends, publish_actions", this.FBLoginCallback);
	}

	/// <summary>
	/// Overload for SendMessage, which passes one argument: arr[0] is the reply GameObject and
	/// arr[1] the method name. An existing Facebook session skips the login dialog.
	/// </summary>
	public void FBLogin(object[] arr){
		Debug.Log("FBLogin");
		_target = arr[0] as GameObject;
		_callbackMethod = arr[1] as string;
		if (!FB.IsLoggedIn) {
			FB.Login("user_about_me, user_relationships, user_birthday, user_location, publish_actions", this.FBLoginCallback);
		}else{
			StartCoroutine("ParseLogin");
		}
	}

	private void FBLoginCallback(FBResult result) {
		Debug.Log("FBLoginCallback");
		if (FB.IsLoggedIn) {
			Debug.Log("callback success");
			StartCoroutine("ParseLogin");
		}else{
			Debug.Log("FBLoginCallback: User canceled login");
			ErrorResponseHandler(GameDirector.instance.gameConstants.FB_LOGIN_CANCEL);
		}
	}

	/// <summary>
	/// Logs in to Parse through ParseFacebookUtils with the Facebook id and access token, then
	/// requests the profile; a failed login replies with PARSE_FB_LOGIN_ERROR.
	/// </summary>
	private IEnumerator ParseLogin(){
		Debug.Log("Parse Login");
		if (FB.IsLoggedIn) {
			Task<ParseUser> loginTask = ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, System.DateTime.Now);
			while (!loginTask.IsCompleted) {yield return null;}
			Task<ParseUser> loginTask1 = ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, System.DateTime.Now);
			while (!loginTask1.IsCompleted) {yield return null;}
			if(loginTask.IsFaulted || loginTask.IsCanceled) {
				ErrorResponseHandler(GameDirector.instance.gameConstants.PARSE_FB_LOGIN_ERROR);
			}else {
				FB.API("/me?fields=picture,name,cover", HttpMethod.GET, this.FBAPICallback);
			}
		}
	}

	private void FBLogout() {
		FB.Logout();
	}

	/// <summary>
	/// Replies to target with the string Done or Error rather than a ResponseObject.
	/// </summary>
	public void RecoverAccount(string username, GameObject target, string methodName){
		StartCoroutine(RecoverAccountCoroutine(username, target, methodName));
	}

	/// <summary>
	/// Finds a user by username, parses its userData and logs in to that account with the default
	/// password. The parsed model becomes GameDirector.instance.userModel only after a successful
	/// login. A failed query, no match or a failed login all reply Error.
	/// </summary>
	private IEnumerator RecoverAccountCoroutine(string username, GameObject target, string methodName){
		var task = ParseUser.Query.WhereEqualTo("username", username).FindAsync();
		while (!task.IsCompleted) {
			yield return null;
		}
		
		if(!task.IsFaulted){
			var results = task.Result;
			if(results.Count() > 0){
				UserModel usermodel = new UserModel();
				JSONObject json = new JSONObject(results.ElementAt(0)["userData"].ToString());
				usermodel.PopulateUserModel(json);
				ParseUser.LogOut();
				var loginTask = ParseUser.LogInAsync(results.ElementAt(0)["username"].ToString(),GameDirector.instance.gameConstants.DEFAULT_PASSWORD);
				while (!loginTask.IsCompleted) {
					yield return null;
				}
				
				if(!loginTask.IsFaulted){
					GameDirector.instance.userModel = usermodel;
					target.SendMessage(methodName, "Done");
				}else{
					target.SendMessage(methodName, "Error");
				}
			}else{
				target.SendMessage(methodName, "Error");
			}
		}else{
			target.SendMessage(methodName, "Error");
		}
	}

	private void FBAPICallback(FBResult result) {
		// An error from the Graph call also ends the Facebook session before replying.
		if (!string.IsNullOrEmpty(result.Error)) {
			Debug.Log("FBAPICallback: Error getting user info: + " + result.Error);
			FBLogout();
			ErrorResponseHandler(GameDirector.instance.gameConstants.FB_USER_INFO_ERROR);
		} else {
			Debug.Log("FB graph API success");
			// Save profile info
			Debug.Log(result.Text);
			JSONObject userJson = new JSONObject(result.Text);
			// Started by name with one argument, the only form StartCoroutine(string, object)
			// allows; renaming the method breaks this call.
			StartCoroutine("SaveUserWithFacebookProfileData",userJson);
		}
	}

	/// <summary>
	/// Copies id, name and picture URL from the Graph response, plus the device id, onto the
	/// current Parse user. userData is filled from the game model only when it is empty, and the
	/// save runs only when a field changed. It then marks the model as Facebook-linked and replies
	/// success.
	/// </summary>
	private IEnumerator SaveUserWithFacebookProfileData(JSONObject userJson) {
		string fbId		= userJson["id"].str;
		string fbName	= userJson["name"].str;
		ParseUser user = ParseUser.CurrentUser;
		user["facebookId"]	= fbId;
		user["name"]		= fbName;
		user["deviceId"]	= deviceId;
		user["fbProfilePhoto"] = userJson["picture"]["data"]["url"].str;
		if(string.IsNullOrEmpty(user["userData"].ToString())){
			user["userData"] = GameDirector.instance.userModel.CreateJsonString();
		}
		
		if(user.IsDirty) {
			var saveTask = user.SaveAsync();
			while (!saveTask.IsCompleted) {
				yield return null;
			}
		}

		Debug.Log("save profile success");
		GameDirector.instance.userModel.SetIsFbLogin(true);
		ResponseObject responseObj;
		responseObj.error = false;
		responseObj.errorMessage = string.Empty;
		GameDirector.instance.userModel.SetIsFbLogin(true);
		_target.SendMessage(_callbackMethod, responseObj);
	}

	/// <summary>
	/// Returns the value for key as a string, or an empty string when the key is missing; a
	/// non-string value makes the cast throw.
	/// </summary>
	private string getDataValueForKey(Dictionary<string, object> dict, string key) {
		object value;
		if (dict.TryGetValue(key, out value)) {
			return (string) value;
		} else {
			return string.Empty;
		}
	}

	/// <summary>
	/// Replies with the error flag set and the given message.
	/// </summary>
	private void ErrorResponseHandler(string errorMsg) {
		ResponseObject responseObj;
		responseObj.error = true;
		responseObj.errorMessage = errorMsg;
		// The load at start passes no target: nobody is waiting for an answer.
		if(_target != null) _target.SendMessage(_callbackMethod, responseObj);
	}

	/// <summary>
	/// Opens the Facebook request dialog with up to 50 recipients; AppRequestPosted then replies.
	/// </summary>
	public void inviteFacebookFriends(GameObject target, string callbackMethod) {
		_target = target;
		_callbackMethod = callbackMethod;
		FB.AppRequest(
			"KingdomCome",      // Notification text
			null,           // Recipients
			null,           // To filters
			null,           // Exclude ids
			50,             // Max recipients
			GameDirector.instance.gameConstants.GAME_NAME,// Game data
			string.Empty,   // Title
			this.AppRequestPosted
			);
	}

	/// <summary>
	/// Sends the invite message to the ids listed under to in a request result.
	/// </summary>
	public void FriendsIdsRecieved(FBResult result) {
		
		Debug.Log("result : "+result.Text);
		JSONObject userJson = new JSONObject(result.Text);
		if(userJson["to"] == null){
			// Cancelled or failed: no friends were picked.
			ErrorResponseHandler(result.Error);
			return;
		}
		// Each entry of to is read as a string id.
		List<JSONObject> friends = userJson["to"].list;
		List<string> friendIds = new List<string>();
		for(int i=0;i<friends.Count;i++){
			friendIds.Add(friends[i].str);
		}
		string[] arrFriends = friendIds.ToArray();
		FB.AppRequest(
			GameDirector.instance.gameConstants.INVITE_MESSAGE,// Notification text
			arrFriends,// Recipients
			null,// To filters
			null,// Exclude ids
			50,// Max recipients
			string.Empty,// Game data
			GameDirector.instance.gameConstants.GAME_NAME,// Title
			this.AppRequestPosted
			);
	}

	/// <summary>
	/// Always replies success; the result is not examined.
	/// </summary>
	public void AppRequestPosted(FBResult result) {
		ResponseObject responseObj;
		responseObj.error = false;
		responseObj.errorMessage = string.Empty;
		_target.SendMessage(_callbackMethod, responseObj);
	}

	/// <summary>
	/// Replies to target with an ArrayList of friend JSON objects, logging in to Facebook first
	/// when needed.
	/// </summary>
	public void GetFacebookFriends(GameObject target, string callbackMethod) {
		Debug.Log("get friends");
		_target = target;
		_callbackMethod = callbackMethod;
		if(FB.IsLoggedIn) {
			FB.API("/me/friends?fields=picture,name", HttpMethod.GET, this.FriendResponse);
		} else {
			FB.Login("user_about_me, user_relationships, user_birthday, user_location, user_friends, publish_actions",this.FBLoginFriendCallback);
		}
	}

	public void FBLoginFriendCallback(FBResult result) {
		if (FB.IsLoggedIn) {
            			FB.API("/me/friends?fields=picture,name", HttpMethod.GET, this.FriendResponse);
		}else{
			Debug.Log("FBLoginCallback: User canceled login");
			ErrorResponseHandler(GameDirector.instance.gameConstants.FB_LOGIN_CANCEL);
		}
	}

	private void FriendResponse(FBResult result)
	{
		JSONObject userJson = new JSONObject(result.Text);
		// An error answer holds no friends: the caller gets an empty list.
		List<JSONObject> friends = string.IsNullOrEmpty(result.Error) ? userJson["data"].list : new List<JSONObject>();

		// Each friend becomes a JSON object with id, name and the picture URL read from
		// picture.data.url.
		ArrayList arrFriends = new ArrayList();
		foreach(JSONObject user in friends) {
			JSONObject friend = new JSONObject();
			friend.AddField("id", user["id"].str);
			friend.AddField("name", user["name"].str);
			friend.AddField("picture", user["picture"]["data"]["url"].str);
			arrFriends.Add(friend);
		}
		_target.SendMessage(_callbackMethod, arrFriends);
	}

	/// <summary>
	/// Ends both the Facebook and the Parse sessions.
	/// </summary>
	private void ParseFBLogout() {
		FB.Logout();
		ParseUser.LogOut();
	}
}
