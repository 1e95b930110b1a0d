// Stand-in for Parse.ParseFacebookUtils (Parse Unity SDK): signs in to the in-memory ParseStore with a Facebook identity.
using System;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseFacebookUtils
	{
		/// <summary>
		/// Finished at once (faulted while ParseStore.Offline). The user linked to facebookId becomes CurrentUser.
		/// With no linked user: a signed-in CurrentUser not yet linked to any Facebook id gets linked and stays
		/// CurrentUser (keeping its fields, e.g. the game's "userData"); otherwise a new user with a generated
		/// username is created, linked and made CurrentUser.
		/// </summary>
		public static Task<ParseUser> LogInAsync(string facebookId, string accessToken, DateTime expiration) {
			ParseStore.Log("facebook login " + facebookId);
			if (ParseStore.Offline)
				return ParseStore.Fail<ParseUser>(ParseStore.ConnectionError());
			if (string.IsNullOrEmpty(facebookId) || string.IsNullOrEmpty(accessToken))
				return ParseStore.Fail<ParseUser>(new ParseException(ParseException.ErrorCode.OtherCause, "Facebook id and access token are required."));

			string linkedId = ParseStore.LinkedUserId(facebookId);
			if (linkedId != null) {
				ParseObject row = ParseStore.FindById(ParseStore.UserClassName, linkedId);
				if (row != null) {
					ParseUser linked = (ParseUser)row.Copy();
					ParseUser.SetCurrentUser(linked);
					return Task.FromResult(linked);
				}
			}

			ParseUser current = ParseUser.CurrentUser;
			if (current != null && current.ObjectId != null && !ParseStore.IsLinked(current.ObjectId)) {
				ParseStore.Link(facebookId, current.ObjectId);
				return Task.FromResult(current);
			}

			ParseUser user = new ParseUser();
			string name = "fb" + facebookId;
			int suffix = 1;
			while (ParseStore.FindUserByName(name) != null)
				name = "fb" + facebookId + "-" + (++suffix);
			user.Username = name;
			ParseStore.Store(user);
			ParseStore.Link(facebookId, user.ObjectId);
			ParseUser.SetCurrentUser(user);
			return Task.FromResult(user);
		}
	}
}
