/*
 * Exercises the Facebook features through their screens and popups: asking friends for lives,
 * accepting and sending lives, inviting, connecting from the splash, map and win screens, and
 * keeping the save in step between the local user file and the Parse user. FBGraph holds the
 * friends, requests and login outcomes the game sees, and ParseStore holds the server's users and
 * whether it can be reached; each test sets these before or right after launch, presses buttons
 * through LivesScreens and reads the popup's title.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook;
using Parse;
using UnityEngine;
using Xunit;

public class FacebookTests
{
	/// <summary>
	/// The player with friends Bob, Carol and Dan, signed in to Facebook since an earlier session, on the Map.
	/// </summary>
	static MapHUDController OpenMapSignedIn(int lives)
	{
		FBGraph.AddFriend("201", "Bob");
		FBGraph.AddFriend("202", "Carol");
		FBGraph.AddFriend("203", "Dan");
		FB.Login("user_friends", null);
		// Lives start full at five, as the LIVES FULL check at five shows, so adding lives - 5
		// leaves the wanted count: 2 adds -3 and leaves two.
		return LivesTests.OpenMap(user => user.UpdateLivesRemaining(lives - 5, false)).GetComponent<MapHUDController>();
	}

	/// <summary>
	/// Friend names in the order their cells sit in the list's hierarchy.
	/// </summary>
	static string[] Names(GameObject list)
	{
		return list.GetComponentsInChildren<CellFriend>().Select(c => c.FriendName.text).ToArray();
	}

	/// <summary>
	/// Requests the player sent: "message to recipient".
	/// </summary>
	static string[] Sent()
	{
		// Only requests sent by the player count, each as its message, " to " and the recipient's
		// name.
		return FBGraph.RequestsFrom(FBGraph.Player.id).Select(r => r.message + " to " + r.toName).ToArray();
	}

	[Fact]
	public void FriendsAreAskedForLivesOnlyWhenLivesAreNotFull()
	{
		Host.Run(() => {
			OpenMapSignedIn(5);
			GameConstants gc = GameDirector.instance.gameConstants;
			LivesScreens.Press("FacebookButton");
			EngineHost.RunFrames(2);
			AskLivesController ask = GameObject.Find("AskLivesFacebook(Clone)").GetComponent<AskLivesController>();
			Assert.Equal(new[] { "Bob", "Carol", "Dan" }, Names(ask.friendOffset));
			Assert.False(ask.SendRequestButton.isEnabled);

			// OnChange on the second cell checks that friend, which enables the send button.
			ask.friendOffset.transform.GetChild(1).SendMessage("OnChange");
			EngineHost.Frame();
			Assert.True(ask.SendRequestButton.isEnabled);
			// At full lives the ask shows LIVES FULL and sends nothing; after one life is lost the
			// same press sends the ask to the checked friend only, and the screen closes within 10
			// frames.
			LivesScreens.Press("AskSendButton");
			Assert.Equal("LIVES FULL", LivesScreens.Popup()._popupTitle.text);
			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			Assert.Empty(Sent());

			GameDirector.instance.userModel.UpdateLivesRemaining(-1, false);
			LivesScreens.Press("AskSendButton");
			Assert.Equal(new[] { gc.ASK_LIVES_MESSAGE + " to Carol" }, Sent());
			EngineHost.RunFrames(10);
			Assert.Null(GameObject.Find("AskLivesFacebook(Clone)"));
		});
	}

	[Fact]
	public void AFriendsListThatFailsToLoadLeavesTheAskScreenEmpty()
	{
		Host.Run(() => {
			OpenMapSignedIn(3);
			// The next graph call fails, so the friend list stays empty and the send button stays
			// off.
			FBGraph.NextApiError = "An unexpected error has occurred.";
			LivesScreens.Press("FacebookButton");
			EngineHost.RunFrames(2);
			AskLivesController ask = GameObject.Find("AskLivesFacebook(Clone)").GetComponent<AskLivesController>();
			Assert.Empty(Names(ask.friendOffset));
			Assert.False(ask.SendRequestButton.isEnabled);
		});
	}

	[Fact]
	public void LivesSentByFriendsAreCreditedOncePerSenderAndFriendsWhoAskedGetLivesSent()
	{
		Host.Run(() => {
			GameConstants constants = new GameConstants();
			// The inbox: two life gifts from the first friend, a gift and an ask from the second,
			// and an ask from the third.
			FBGraph.AddIncomingRequest("201", "Bob", constants.SEND_LIVES_MESSAGE);
			FBGraph.AddIncomingRequest("201", "Bob", constants.SEND_LIVES_MESSAGE);
			FBGraph.AddIncomingRequest("202", "Carol", constants.SEND_LIVES_MESSAGE);
			FBGraph.AddIncomingRequest("202", "Carol", constants.ASK_LIVES_MESSAGE);
			FBGraph.AddIncomingRequest("203", "Dan", constants.ASK_LIVES_MESSAGE);
			MapHUDController hud = OpenMapSignedIn(2);
			UserModel user = GameDirector.instance.userModel;
			AcceptLivesController accept = GameObject.Find("AcceptLivesFacebook(Clone)").GetComponent<AcceptLivesController>();
			Assert.Equal(new[] { "Bob", "Carol" }, Names(accept.friendOffset));
			// Three gifts from two senders add two lives, 2 to 4, and the gifts are gone from the
			// inbox once the accept screen opens.
			Assert.Equal(4, user.GetLivesRemaining());
			Assert.DoesNotContain(FBGraph.RequestsTo(FBGraph.Player.id), r => r.message == constants.SEND_LIVES_MESSAGE);

			EngineHost.Frame();
			SendLivesController send = GameObject.Find("SendLivesFacebook(Clone)").GetComponent<SendLivesController>();
			// A frame later the send screen lists the two friends who asked.
			Assert.Equal(new[] { "Carol", "Dan" }, Names(send.friendOffset));
			LivesScreens.Press("CheckAll");
			// A cancelled send dialog sends nothing and keeps the friends' asks.
			FBGraph.NextRequestCancelled = true;
			LivesScreens.Press("SendLivesButton");
			Assert.Empty(Sent());
			// After the cancel both asks are still in the inbox; the next press sends one gift to
			// each and empties it.
			Assert.Equal(2, FBGraph.RequestsTo(FBGraph.Player.id).Count);
			LivesScreens.Press("SendLivesButton");
			Assert.Equal(new[] { constants.SEND_LIVES_MESSAGE + " to Carol", constants.SEND_LIVES_MESSAGE + " to Dan" }, Sent());
			Assert.Empty(FBGraph.RequestsTo(FBGraph.Player.id));
			LivesScreens.Press("SendLivesCloseButton");
			LivesScreens.Press("AcceptButton");
			EngineHost.RunFrames(10);
			Assert.Null(GameObject.Find("SendLivesFacebook(Clone)"));
			Assert.Null(GameObject.Find("AcceptLivesFacebook(Clone)"));
			Assert.Equal("4", hud.livesLabel.text);

			// Reloading the Map neither shows the accept screen again nor credits the lives a
			// second time.
			GameDirector.instance.LoadLevel("Map");
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map" && !GameDirector.instance.LoadingScreenInFront, 300));
			Assert.Null(GameObject.Find("AcceptLivesFacebook(Clone)"));
			Assert.Equal(4, user.GetLivesRemaining());
		});
	}

	[Fact]
	public void FromTheLivesScreenFriendsAreInvitedWithOneRequestEach()
	{
		Host.Run(() => {
			OpenMapSignedIn(3);
			LivesScreens.Press("AddLivesButton");
			EngineHost.Frame();
			LivesScreens.Press("AskFriendsButton");
			EngineHost.RunFrames(2);
			// The add-lives screen closes when the ask screen opens; the invite button then sends
			// one request to each of the three friends.
			Assert.Null(GameObject.Find("AddLivesScreen(Clone)"));
			LivesScreens.Press("InviteButton");
			Assert.Equal(new[] { "KingdomCome to Bob", "KingdomCome to Carol", "KingdomCome to Dan" }, Sent());
			Assert.NotNull(GameObject.Find("AskLivesFacebook(Clone)"));
		});
	}

	/// <summary>
	/// Launches with the Parse server reachable, on a device that already holds the current content (config
	/// ContentVersion 1), so no content is fetched from it.
	/// </summary>
	static BootScene LaunchOnline()
	{
		ParseStore.Offline = false;
		PlayerPrefs.SetInt("contentVersion", 1);
		return Host.Launch();
	}

	static string Title()
	{
		return LivesScreens.Popup()._popupTitle.text;
	}

	/// <summary>
	/// Parses the value's text as JSON and returns the string under key.
	/// </summary>
	static string Field(object json, string key)
	{
		return new JSONObject(json.ToString())[key].str;
	}

	static string UserFile()
	{
		return File.ReadAllText(Path.Combine(Application.persistentDataPath, "user"));
	}

	[Fact]
	public void ConnectingFromTheSplashLinksTheNewFacebookAccountToTheParseUserAndItsSave()
	{
		Host.Run(() => {
			BootScene boot = LaunchOnline();
			boot.splash.LoginFacebook();
			// Within 120 frames the CONNECTED popup appears with no loading screen in front, the
			// play button shown and the connect button hidden.
			Assert.True(EngineHost.RunUntil(() => LivesScreens.Popup() != null, 120));
			Assert.Equal("CONNECTED", Title());
			Assert.Null(GameObject.Find("LoadingScreen(Clone)"));
			Assert.True(boot.playButton.activeSelf);
			Assert.False(boot.connectButton.activeSelf);

			UserModel user = GameDirector.instance.userModel;
			ParseUser account = ParseStore.Users().Single();
			// Exactly one Parse user was made, holding the player's Facebook id and name, and its
			// userData is the local user file's exact text with IsFbLogin True and the current
			// Version.
			Assert.Equal(new object[] { FBGraph.Player.id, FBGraph.Player.name }, new[] { account["facebookId"], account["name"] });
			Assert.True(user.GetIsFbLogin());
			Assert.Equal(UserFile(), account["userData"]);
			Assert.Equal(new[] { "True", user.GetVersion().ToString() }, new[] { Field(account["userData"], "IsFbLogin"), Field(account["userData"], "Version") });
		});
	}

	[Fact]
	public void ConnectingFromTheMapToAnExistingAccountLoadsItsSaveAndReloadsTheMap()
	{
		Host.Run(() => {
			BootScene boot = LaunchOnline();
			// The seeded account has the player's Facebook id and a save with level 3, 900 coins
			// and Version 40, while the local save has one level unlocked.
			ParseStore.SeedUser("account", GameDirector.instance.gameConstants.DEFAULT_PASSWORD, new Dictionary<string, object> {
				{ "facebookId", FBGraph.Player.id }, { "userData", "{\"LevelsUnlocked\":\"3\",\"Coins\":\"900\",\"Version\":\"40\"}" } });
			boot.director.userModel.SetLevelsUnlocked(1);
			MapScene.Play(boot);
			LivesScreens.Press("FacebookButton");
			// The first popup asks to connect; after OK, the next frame shows CONNECTED as the
			// seeded account.
			Assert.Equal("NOT CONNECTED", Title());
			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			Assert.Null(LivesScreens.Popup());
			EngineHost.Frame();
			Assert.Equal("CONNECTED", Title());
			Assert.Equal("account", ParseUser.CurrentUser.Username);

			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			// OK goes through IntermediateScene back to the Map with the account's level and
			// coins, a Version above 40, and the server copy equal to the local file.
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "IntermediateScene", 100));
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map" && !GameDirector.instance.LoadingScreenInFront, 300));
			UserModel user = GameDirector.instance.userModel;
			Assert.Equal(new[] { 3, 900 }, new[] { user.GetLevelsUnlocked(), user.GetCoins() });
			Assert.True(user.GetVersion() > 40);
			Assert.Equal("900", GameObject.Find("Main").GetComponent<MapHUDController>().coinsLabel.text);
			Assert.Equal(UserFile(), ParseStore.Users().Single(u => u.Username == "account")["userData"]);
		});
	}

	[Fact]
	public void ConnectingFromTheMapWithTheServerOutOfReachSaysSoAndTheMapGoesOn()
	{
		Host.Run(() => {
			// This test does not set ParseStore.Offline to false; connecting ends in CANNOT
			// CONNECT and no current user.
			MapController map = MapTests.OpenMap(1, 1);
			LivesScreens.Press("FacebookButton");
			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			EngineHost.Frame();
			Assert.Equal("CANNOT CONNECT", Title());
			Assert.Equal("Unable to connect. Check your internet connection.", LivesScreens.Popup()._popupMessage.text);
			Assert.Null(ParseUser.CurrentUser);

			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			Assert.Null(LivesScreens.Popup());
			// After that popup closes the Map stays loaded and touch is enabled again.
			EngineHost.RunFrames(30);
			Assert.Equal("Map", EngineHost.LoadedLevelName);
			Assert.True(map.IsMapTouchEnabled);
		});
	}

	[Fact]
	public void ConnectingFromTheWinScreenShowsACancelledLoginAndThenConnects()
	{
		Host.Run(() => {
			LaunchOnline();
			EngineHost.LoadLevel("Game");
			EngineHost.Frame();
			WinController win = ((GameObject)Object.Instantiate(LivesScreens.WinPopUp())).GetComponent<WinController>();
			UILabel share = win.shareButton.GetComponentInChildren<UILabel>();
			EngineHost.Frame();
			LivesScreens.Press("ShareButton");
			Assert.Equal("NOT CONNECTED", Title());
			// Only the next login is cancelled: while it waits the share label reads CONNECTING...
			// and OK is off, and afterwards both are restored under a CANNOT CONNECT popup with
			// FB_LOGIN_CANCEL.
			FBGraph.NextLoginCancelled = true;
			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			Assert.Equal("CONNECTING...", share.text);
			Assert.False(win.okButton.enabled);
			EngineHost.Frame();
			Assert.Equal("CANNOT CONNECT", Title());
			Assert.Equal(GameDirector.instance.gameConstants.FB_LOGIN_CANCEL, LivesScreens.Popup()._popupMessage.text);
			Assert.Equal("SHARE", share.text);
			Assert.True(win.okButton.enabled);

			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			// The second try logs in and links the Facebook id to the one Parse user; once its
			// popup closes, the share button is enabled.
			LivesScreens.Press("ShareButton");
			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			EngineHost.Frame();
			Assert.Equal("CONNECTED", Title());
			Assert.Equal(FBGraph.Player.id, ParseStore.Users().Single()["facebookId"]);
			LivesScreens.Popup().SendMessage("OnOkButtonClick");
			Assert.Null(LivesScreens.Popup());
			Assert.True(win.shareButton.enabled);
		});
	}

	[Fact]
	public void EverySaveGoesToTheFileAndTheParseUserAndOnStartTheNewerCopyWins()
	{
		Host.Run(() => {
			ParseStore.Offline = false;
			// One SetCoins writes the same text to the user file and to the Parse user's userData.
			Host.Launch().director.userModel.SetCoins(777);
			ParseUser account = ParseStore.Users().Single();
			Assert.Equal(UserFile(), account["userData"]);
			Assert.Equal("777", Field(account["userData"], "Coins"));

			// Another device saves a newer copy to the account.
			int version = GameDirector.instance.userModel.GetVersion();
			// Version + 10 makes the server copy newer; after Reset and a new launch its 900 coins
			// win and are written to the file.
			account["userData"] = "{\"Coins\":\"900\",\"Version\":\"" + (version + 10) + "\"}";
			account.SaveAsync();
			EngineHost.Reset();
			Host.Launch();
			Assert.Equal(900, GameDirector.instance.userModel.GetCoins());
			Assert.Equal("900", Field(UserFile(), "Coins"));

			// This device saves while the server is out of reach, so its copy is the newer one.
			ParseStore.Offline = true;
			// Offline, this save reaches only the file; the next online launch keeps the local 50
			// and copies the file to the Parse user.
			GameDirector.instance.userModel.SetCoins(50);
			ParseStore.Offline = false;
			EngineHost.Reset();
			Host.Launch();
			Assert.Equal(50, GameDirector.instance.userModel.GetCoins());
			Assert.Equal(UserFile(), ParseStore.Users().Single()["userData"]);
			Assert.Equal("50", Field(UserFile(), "Coins"));
		});
	}

	[Fact]
	public void AParseUserWithoutASaveOnTheServerIsReplacedByANewOneHoldingTheLocalSave()
	{
		Host.Run(() => {
			ParseStore.Offline = false;
			// The seeded user has no userData; after launch the current user is a different one
			// whose userData is the local file.
			ParseStore.SeedUser("nosave", "secret");
			ParseUser.LogInAsync("nosave", "secret");
			Host.Launch();
			Assert.NotEqual("nosave", ParseUser.CurrentUser.Username);
			Assert.Equal(UserFile(), ParseStore.Users().Single(u => u.Username == ParseUser.CurrentUser.Username)["userData"]);
		});
	}
}
