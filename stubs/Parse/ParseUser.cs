// Stand-in for Parse.ParseUser (Parse Unity SDK): users of the in-memory ParseStore (class "_User").
using System.Threading.Tasks;

namespace Parse
{
	/// <summary>
	/// Username and Email are the fields "username" and "email"; the password is kept by the store, never in a field.
	/// CurrentUser is process-wide (the SDK keeps it on the device) until LogOut or ParseStore.Reset.
	/// </summary>
	public class ParseUser : ParseObject
	{
		private string password;

		public ParseUser() : base(ParseStore.UserClassName) {
		}

		public static ParseUser CurrentUser { get; private set; }

		public static ParseQuery<ParseUser> Query {
			get { return new ParseQuery<ParseUser>(ParseStore.UserClassName); }
		}

		public string Username {
			get { return ContainsKey("username") ? this["username"] as string : null; }
			set { this["username"] = value; }
		}

		public string Password {
			set { password = value; }
		}

		public string Email {
			get { return ContainsKey("email") ? this["email"] as string : null; }
			set { this["email"] = value; }
		}

		/// <summary>Creates the user (username must be free, password set) and makes it CurrentUser.</summary>
		public Task SignUpAsync() {
			ParseStore.Log("signup " + Username);
			if (ParseStore.Offline)
				return ParseStore.Fail(ParseStore.ConnectionError());
			if (string.IsNullOrEmpty(Username))
				return ParseStore.Fail(new ParseException(ParseException.ErrorCode.UsernameMissing, "Cannot sign up user with an empty name."));
			if (string.IsNullOrEmpty(password))
				return ParseStore.Fail(new ParseException(ParseException.ErrorCode.PasswordMissing, "Cannot sign up user with an empty password."));
			if (ObjectId != null)
				return ParseStore.Fail(new ParseException(ParseException.ErrorCode.OtherCause, "Cannot sign up a user that already exists."));
			ParseException taken = CheckUsernameFree();
			if (taken != null)
				return ParseStore.Fail(taken);
			ParseStore.Store(this);
			ParseStore.SetPassword(ObjectId, password);
			password = null;
			CurrentUser = this;
			// The returned task is already complete, because this stub only writes to the
			// in-memory ParseStore; the SDK's sign-up sends a request to the server and completes
			// later.
			return Task.CompletedTask;
		}

		public static Task<ParseUser> LogInAsync(string username, string password) {
			if (ParseStore.Offline) {
				ParseStore.Log("login " + username + ": offline");
				return ParseStore.Fail<ParseUser>(ParseStore.ConnectionError());
			}
			ParseObject row = ParseStore.FindUserByName(username);
			if (row == null || ParseStore.PasswordOf(row.ObjectId) != password) {
				ParseStore.Log("login " + username + ": failed");
				return ParseStore.Fail<ParseUser>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "invalid login parameters"));
			}
			ParseStore.Log("login " + username);
			ParseUser user = (ParseUser)row.Copy();
			CurrentUser = user;
			return Task.FromResult(user);
		}

		public static void LogOut() {
			ParseStore.Log("logout");
			CurrentUser = null;
		}

		internal static void SetCurrentUser(ParseUser user) {
			CurrentUser = user;
		}

		internal override ParseException CheckSave() {
			if (ObjectId == null)
				return new ParseException(ParseException.ErrorCode.OtherCause, "A new user is created with SignUpAsync, not SaveAsync.");
			ParseException taken = CheckUsernameFree();
			if (taken != null)
				return taken;
			if (password != null) {
				ParseStore.SetPassword(ObjectId, password);
				password = null;
			}
			return null;
		}

		private ParseException CheckUsernameFree() {
			ParseObject other = ParseStore.FindUserByName(Username);
			if (other != null && other.ObjectId != ObjectId)
				return new ParseException(ParseException.ErrorCode.UsernameTaken, "Username " + Username + " already taken.");
			return null;
		}
	}
}
