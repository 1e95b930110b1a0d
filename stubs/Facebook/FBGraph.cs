// Stand-in for the Facebook service side (Graph API and login server): the small in-memory graph behind FB that hosts and tests fill.
using System;
using System.Collections.Generic;

/// <summary>
/// The player (who FB.Login signs in), the player's friends, app requests between people, feed posts, and
/// one-shot switches for the next call. Everything answers at once, inside the FB call.
/// </summary>
public static class FBGraph
{
	/// <summary>The local player; FB.Login signs this person in.</summary>
	public static FBGraphUser Player = DefaultPlayer();

	public static List<FBGraphUser> Friends = new List<FBGraphUser>();

	/// <summary>Every app request, to anyone (one entry per recipient).</summary>
	public static List<FBAppRequest> Requests = new List<FBAppRequest>();

	public static List<FBFeedPost> Posts = new List<FBFeedPost>();

	/// <summary>The game's Facebook app, as named in app requests' "application" field.</summary>
	public static string AppName = "KingdomCome";
	public static string AppId = "000000000000000";

	/// <summary>Test switch: the next FB.Login is cancelled by the user (not logged in, no error). Cleared when used.</summary>
	public static bool NextLoginCancelled;

	/// <summary>Test switch: the next FB.API or FB.AppRequest answers with this error. Cleared when used.</summary>
	public static string NextApiError;

	/// <summary>Test switch: the user cancels the next FB.AppRequest dialog (nothing sent, no error). Cleared when used.</summary>
	public static bool NextRequestCancelled;

	/// <summary>One line per FB call, e.g. "init", "login user_about_me, ...", "api GET /me?fields=picture,name,cover".</summary>
	public static List<string> Calls = new List<string>();

	internal static bool initialized;
	internal static bool loggedIn;
	internal static string userId = string.Empty;
	internal static string accessToken = string.Empty;
	private static int idCounter;

	/// <summary>Default player, no friends, requests or posts, logged out, not initialised, switches off.</summary>
	public static void Reset() {
		Player = DefaultPlayer();
		Friends.Clear();
		Requests.Clear();
		Posts.Clear();
		Calls.Clear();
		AppName = "KingdomCome";
		AppId = "000000000000000";
		NextLoginCancelled = false;
		NextApiError = null;
		NextRequestCancelled = false;
		initialized = false;
		loggedIn = false;
		userId = string.Empty;
		accessToken = string.Empty;
		idCounter = 0;
	}

	public static FBGraphUser AddFriend(string id, string name) {
		FBGraphUser friend = new FBGraphUser(id, name);
		Friends.Add(friend);
		return friend;
	}

	/// <summary>A friend (or anyone) sends the player an app request; returns it (its id is what DELETE takes).</summary>
	public static FBAppRequest AddIncomingRequest(string fromId, string fromName, string message, string data = "") {
		return AddRequest(NewRequestId(), fromId, fromName, Player.id, Player.name, message, data, string.Empty);
	}

	/// <summary>Requests whose recipient is this id.</summary>
	public static List<FBAppRequest> RequestsTo(string id) {
		return Requests.FindAll(r => r.toId == id);
	}

	/// <summary>Requests sent by this id.</summary>
	public static List<FBAppRequest> RequestsFrom(string id) {
		return Requests.FindAll(r => r.fromId == id);
	}

	internal static FBAppRequest AddRequest(string requestId, string fromId, string fromName, string toId, string toName, string message, string data, string title) {
		FBAppRequest r = new FBAppRequest();
		r.requestId = requestId;
		r.id = requestId + "_" + toId;
		r.fromId = fromId;
		r.fromName = fromName;
		r.toId = toId;
		r.toName = toName;
		r.message = message;
		r.data = data;
		r.title = title;
		r.createdTime = DateTime.UtcNow;
		Requests.Add(r);
		return r;
	}

	internal static string NewRequestId() {
		idCounter++;
		return (700000000000000 + idCounter).ToString();
	}

	internal static string NewPostId() {
		idCounter++;
		return Player.id + "_" + (800000000000000 + idCounter);
	}

	internal static string NameOf(string id) {
		if (Player != null && Player.id == id)
			return Player.name;
		FBGraphUser friend = Friends.Find(f => f.id == id);
		return friend == null ? null : friend.name;
	}

	private static FBGraphUser DefaultPlayer() {
		return new FBGraphUser("100000000000001", "Local Player");
	}
}
