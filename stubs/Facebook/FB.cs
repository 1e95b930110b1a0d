// Stand-in for FB (Facebook Unity SDK ~v5/6): sign-in, Graph API and app requests answered at once from the in-memory FBGraph.
using System;
using System.Collections.Generic;
using System.Globalization;
using Facebook;

/// <summary>
/// Every callback runs inside the call, except the login dialog's (next frame). API answers "/me", "/me/friends",
/// "/me/apprequests" (GET), "/&lt;request id&gt;" (DELETE) and "/me/feed" (POST), with the Graph API's JSON shapes;
/// "?fields=" picks the fields and other query parameters (access_token) are ignored. Any other path, or a call while
/// logged out, answers with an error.
/// </summary>
public static class FB
{
	public static bool IsInitialized {
		get { return FBGraph.initialized; }
	}

	public static bool IsLoggedIn {
		get { return FBGraph.loggedIn; }
	}

	/// <summary>The signed-in player's id; "" when logged out.</summary>
	public static string UserId {
		get { return FBGraph.userId; }
	}

	/// <summary>"" when logged out.</summary>
	public static string AccessToken {
		get { return FBGraph.accessToken; }
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity) {
		FBGraph.Calls.Add("init");
		FBGraph.initialized = true;
		if (onInitComplete != null)
			onInitComplete();
	}

	/// <summary>Signs in FBGraph.Player at once, unless FBGraph.NextLoginCancelled is set (then stays logged out); the
	/// login dialog's answer reaches the callback on the next frame (FBDialog).</summary>
	public static void Login(string scope, FacebookDelegate callback) {
		FBGraph.Calls.Add("login " + scope);
		JSONObject reply = new JSONObject(JSONObject.Type.OBJECT);
		if (FBGraph.NextLoginCancelled || FBGraph.Player == null) {
			FBGraph.NextLoginCancelled = false;
			reply.AddField("is_logged_in", FBGraph.loggedIn);
			reply.AddField("cancelled", true);
		} else {
			FBGraph.loggedIn = true;
			FBGraph.userId = FBGraph.Player.id;
			// The token is a fixed pattern built from the player's id, not a token issued by
			// Facebook as the real SDK returns after sign-in.
			FBGraph.accessToken = "local-token-" + FBGraph.Player.id;
			reply.AddField("is_logged_in", true);
			reply.AddField("user_id", FBGraph.userId);
			reply.AddField("access_token", FBGraph.accessToken);
		}
		if (callback != null)
			FBDialog.Answer(() => callback(new FBResult(reply.ToString())));
	}

	public static void Logout() {
		FBGraph.Calls.Add("logout");
		FBGraph.loggedIn = false;
		FBGraph.userId = string.Empty;
		FBGraph.accessToken = string.Empty;
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null) {
		FBGraph.Calls.Add("api " + method + " " + query);
		FBResult result = Answer(query ?? string.Empty, method, formData);
		if (callback != null)
			callback(result);
	}

	/// <summary>
	/// Sends one request to each id of "to" (from the player). With to == null the request dialog is taken to pick
	/// every friend not in excludeIds, up to maxRecipients. Answers {"request":"&lt;id&gt;","to":["id",...]}, or
	/// {"cancelled":true} with nothing sent when FBGraph.NextRequestCancelled is set.
	/// </summary>
	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients,
			string data, string title, FacebookDelegate callback) {
		FBGraph.Calls.Add("apprequest " + message);
		FBResult result;
		if (FBGraph.NextApiError != null) {
			result = ErrorResult(FBGraph.NextApiError);
			FBGraph.NextApiError = null;
		} else if (!FBGraph.loggedIn) {
			result = ErrorResult("The user is not logged in.");
		} else if (FBGraph.NextRequestCancelled) {
			FBGraph.NextRequestCancelled = false;
			result = new FBResult("{\"cancelled\":true}");
		} else {
			List<string> recipients = new List<string>();
			if (to != null) {
				recipients.AddRange(to);
			} else {
				foreach (FBGraphUser friend in FBGraph.Friends) {
					if (excludeIds == null || Array.IndexOf(excludeIds, friend.id) < 0)
						recipients.Add(friend.id);
				}
				if (maxRecipients.HasValue && recipients.Count > maxRecipients.Value)
					recipients.RemoveRange(maxRecipients.Value, recipients.Count - maxRecipients.Value);
			}
			string requestId = FBGraph.NewRequestId();
			JSONObject toJson = new JSONObject(JSONObject.Type.ARRAY);
			foreach (string id in recipients) {
				FBGraph.AddRequest(requestId, FBGraph.Player.id, FBGraph.Player.name, id, FBGraph.NameOf(id), message, data, title);
				toJson.Add(id);
			}
			JSONObject reply = new JSONObject(JSONObject.Type.OBJECT);
			reply.AddField("request", requestId);
			reply.AddField("to", toJson);
			result = new FBResult(reply.ToString());
		}
		if (callback != null)
			callback(result);
	}

	// ---- Graph API answers ----

	private static FBResult Answer(string query, HttpMethod method, Dictionary<string, string> formData) {
		if (FBGraph.NextApiError != null) {
			string error = FBGraph.NextApiError;
			FBGraph.NextApiError = null;
			return ErrorResult(error);
		}
		if (!FBGraph.loggedIn)
			return ErrorResult("An active access token must be used to query information about the current user.");

		string path = query;
		string queryString = string.Empty;
		int q = query.IndexOf('?');
		if (q >= 0) {
			path = query.Substring(0, q);
			queryString = query.Substring(q + 1);
		}
		path = path.Trim('/');
		List<string> fields = FieldsOf(queryString);

		if (method == HttpMethod.GET && path == "me")
			return new FBResult(UserJson(FBGraph.Player, fields).ToString());
		if (method == HttpMethod.GET && path == "me/friends")
			return new FBResult(FriendsJson(fields).ToString());
		if (method == HttpMethod.GET && path == "me/apprequests")
			return new FBResult(RequestsJson(FBGraph.userId).ToString());
		if (method == HttpMethod.POST && path == "me/feed") {
			FBFeedPost post = new FBFeedPost();
			post.id = FBGraph.NewPostId();
			post.userId = FBGraph.userId;
			if (formData != null)
				post.formData = new Dictionary<string, string>(formData);
			FBGraph.Posts.Add(post);
			JSONObject reply = new JSONObject(JSONObject.Type.OBJECT);
			reply.AddField("id", post.id);
			return new FBResult(reply.ToString());
		}
		if (method == HttpMethod.DELETE && path.Length > 0 && path.IndexOf('/') < 0) {
			int removed = FBGraph.Requests.RemoveAll(r => r.id == path || (r.requestId == path && r.toId == FBGraph.userId));
			if (removed == 0)
				return ErrorResult("(#803) Some of the aliases you requested do not exist: " + path);
			return new FBResult("true");
		}
		return ErrorResult("Unsupported " + method + " request: /" + path);
	}

	private static List<string> FieldsOf(string queryString) {
		List<string> fields = new List<string>();
		foreach (string part in queryString.Split('&')) {
			int eq = part.IndexOf('=');
			if (eq < 0 || part.Substring(0, eq) != "fields")
				continue;
			foreach (string f in Uri.UnescapeDataString(part.Substring(eq + 1)).Split(','))
				if (f.Trim().Length > 0)
					fields.Add(f.Trim());
		}
		return fields;
	}

	// id always; with no fields asked: id and name (plus nothing else), as the Graph API does.
	private static JSONObject UserJson(FBGraphUser user, List<string> fields) {
		JSONObject o = new JSONObject(JSONObject.Type.OBJECT);
		bool all = fields.Count == 0;
		if (all || fields.Contains("name"))
			o.AddField("name", user.name);
		if (fields.Contains("picture")) {
			JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
			// is_silhouette is always false in this stub, while the Graph API sets it true for a
			// user who still has the default picture.
			data.AddField("is_silhouette", false);
			data.AddField("url", user.pictureUrl);
			JSONObject picture = new JSONObject(JSONObject.Type.OBJECT);
			picture.AddField("data", data);
			o.AddField("picture", picture);
		}
		if (fields.Contains("cover") && user.coverUrl != null) {
			JSONObject cover = new JSONObject(JSONObject.Type.OBJECT);
			// The cover id is the user id with "1" appended and offset_y is always 0, while the
			// Graph API gives the cover photo's own id and its real offset.
			cover.AddField("id", user.id + "1");
			cover.AddField("offset_y", 0);
			cover.AddField("source", user.coverUrl);
			o.AddField("cover", cover);
		}
		o.AddField("id", user.id);
		return o;
	}

	private static JSONObject FriendsJson(List<string> fields) {
		JSONObject data = new JSONObject(JSONObject.Type.ARRAY);
		foreach (FBGraphUser friend in FBGraph.Friends)
			data.Add(UserJson(friend, fields));
		JSONObject summary = new JSONObject(JSONObject.Type.OBJECT);
		summary.AddField("total_count", FBGraph.Friends.Count);
		JSONObject o = new JSONObject(JSONObject.Type.OBJECT);
		o.AddField("data", data);
		o.AddField("summary", summary);
		return o;
	}

	private static JSONObject RequestsJson(string toId) {
		JSONObject data = new JSONObject(JSONObject.Type.ARRAY);
		foreach (FBAppRequest r in FBGraph.RequestsTo(toId)) {
			JSONObject item = new JSONObject(JSONObject.Type.OBJECT);
			JSONObject application = new JSONObject(JSONObject.Type.OBJECT);
			application.AddField("name", FBGraph.AppName);
			application.AddField("id", FBGraph.AppId);
			item.AddField("application", application);
			item.AddField("created_time", r.createdTime.ToString("yyyy-MM-dd'T'HH:mm:ss+0000", CultureInfo.InvariantCulture));
			if (!string.IsNullOrEmpty(r.data))
				item.AddField("data", r.data);
			item.AddField("from", Person(r.fromId, r.fromName));
			item.AddField("message", r.message);
			item.AddField("to", Person(r.toId, r.toName));
			item.AddField("id", r.id);
			data.Add(item);
		}
		JSONObject o = new JSONObject(JSONObject.Type.OBJECT);
		o.AddField("data", data);
		return o;
	}

	private static JSONObject Person(string id, string name) {
		JSONObject p = new JSONObject(JSONObject.Type.OBJECT);
		p.AddField("id", id);
		p.AddField("name", name ?? string.Empty);
		return p;
	}

	private static FBResult ErrorResult(string message) {
		JSONObject error = new JSONObject(JSONObject.Type.OBJECT);
		error.AddField("message", message);
		error.AddField("type", "OAuthException");
		// Every error from this stub carries code 100 and type OAuthException, whatever its
		// message. The Graph API sets the code by cause, as the "(#803)" in the failed DELETE's
		// message shows.
		error.AddField("code", 100);
		JSONObject body = new JSONObject(JSONObject.Type.OBJECT);
		body.AddField("error", error);
		return new FBResult(body.ToString(), message);
	}
}
