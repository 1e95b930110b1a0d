// Stand-in for the Parse server (the game's cloud backend): the in-memory store behind ParseObject, ParseUser and ParseQuery.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	/// <summary>
	/// Host/test side of the Parse stand-in. Rows are kept per class as snapshots; the game only ever gets copies
	/// (a query returns fresh objects, SaveAsync writes a fresh snapshot), as with a real server.
	/// Users are rows of class "_User" (field "username", "email"); their passwords and Facebook links are kept apart.
	///
	/// <see cref="Offline"/> starts true: with the placeholder keys of the project the real server refuses every
	/// call, so the game takes its offline branches (see DATA.md). A test that wants the server sets it false and
	/// seeds the classes the game reads (Configurations, MetaData, CharacterAssets, Configuration, _User ...).
	/// While offline every task the SDK returns is faulted with ParseException(ConnectionFailed); seeding and
	/// reading through this class still work. Tasks are always finished when returned.
	/// </summary>
	public static class ParseStore
	{
		public const string UserClassName = "_User";

		/// <summary>When true every SDK call (queries, saves, sign-up, log-in) fails at once with ConnectionFailed.</summary>
		public static bool Offline = true;

		/// <summary>Clock for createdAt/updatedAt (UTC by default).</summary>
		public static Func<DateTime> Clock = () => DateTime.UtcNow;

		/// <summary>Keys given by ParseInitializeBehaviour.Awake (null before).</summary>
		public static string ApplicationId { get; private set; }
		public static string DotnetKey { get; private set; }
		public static bool Initialized { get; private set; }

		/// <summary>One line per SDK call, e.g. "find Configuration", "save _User o000000001", "login alice: failed".</summary>
		public static List<string> Calls = new List<string>();

		private static readonly Dictionary<string, List<ParseObject>> classes = new Dictionary<string, List<ParseObject>>();
		private static readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
		private static readonly Dictionary<string, string> facebookLinks = new Dictionary<string, string>();
		private static int idCounter;

		/// <summary>Empties the store, logs out, clears the call log and goes back Offline. Keys are kept.</summary>
		public static void Reset() {
			classes.Clear();
			passwords.Clear();
			facebookLinks.Clear();
			Calls.Clear();
			idCounter = 0;
			Offline = true;
			Clock = () => DateTime.UtcNow;
			ParseUser.SetCurrentUser(null);
		}

		/// <summary>Adds a saved row (works while Offline) and returns a copy of it with its objectId.</summary>
		public static ParseObject Seed(string className, IDictionary<string, object> fields) {
			ParseObject o = new ParseObject(className);
			if (fields != null) {
				foreach (KeyValuePair<string, object> f in fields)
					o[f.Key] = f.Value;
			}
			Store(o);
			return o.Copy();
		}

		/// <summary>Adds a signed-up user (works while Offline), optionally linked to a Facebook id for ParseFacebookUtils.</summary>
		public static ParseUser SeedUser(string username, string password, IDictionary<string, object> fields = null, string facebookId = null) {
			ParseUser u = new ParseUser();
			u.Username = username;
			if (fields != null) {
				foreach (KeyValuePair<string, object> f in fields)
					u[f.Key] = f.Value;
			}
			Store(u);
			passwords[u.ObjectId] = password;
			if (facebookId != null)
				facebookLinks[facebookId] = u.ObjectId;
			return (ParseUser)u.Copy();
		}

		/// <summary>Copies of the saved rows of a class, in saving order (empty if none).</summary>
		public static List<ParseObject> Rows(string className) {
			List<ParseObject> result = new List<ParseObject>();
			List<ParseObject> rows;
			if (classes.TryGetValue(className, out rows)) {
				foreach (ParseObject r in rows)
					result.Add(r.Copy());
			}
			return result;
		}

		/// <summary>Copies of the saved users.</summary>
		public static List<ParseUser> Users() {
			List<ParseUser> result = new List<ParseUser>();
			foreach (ParseObject r in Rows(UserClassName))
				result.Add((ParseUser)r);
			return result;
		}

		public static IEnumerable<string> ClassNames {
			get { return new List<string>(classes.Keys); }
		}

		/// <summary>The user id linked to a Facebook id by ParseFacebookUtils or SeedUser (null if none).</summary>
		public static string LinkedUserId(string facebookId) {
			string id;
			return facebookId != null && facebookLinks.TryGetValue(facebookId, out id) ? id : null;
		}

		// ---- used by the SDK classes ----

		internal static void Initialize(string applicationId, string dotnetKey) {
			ApplicationId = applicationId;
			DotnetKey = dotnetKey;
			Initialized = true;
		}

		internal static void Log(string line) {
			Calls.Add(line);
		}

		internal static ParseException ConnectionError() {
			return new ParseException(ParseException.ErrorCode.ConnectionFailed, "The Parse server cannot be reached (ParseStore.Offline).");
		}

		internal static Task<T> Fail<T>(ParseException e) {
			return Task.FromException<T>(e);
		}

		internal static Task Fail(ParseException e) {
			return Task.FromException(e);
		}

		/// <summary>Writes a snapshot of o (giving it an id and timestamps) and clears its dirty state.</summary>
		internal static void Store(ParseObject o) {
			DateTime now = Clock();
			if (o.ObjectId == null) {
				idCounter++;
				o.SetSaved("o" + idCounter.ToString("D9"), now, now);
			} else {
				o.SetSaved(o.ObjectId, o.CreatedAt ?? now, now);
			}
			List<ParseObject> rows;
			if (!classes.TryGetValue(o.ClassName, out rows)) {
				rows = new List<ParseObject>();
				classes[o.ClassName] = rows;
			}
			ParseObject snapshot = o.Copy();
			int index = rows.FindIndex(r => r.ObjectId == o.ObjectId);
			if (index >= 0)
				rows[index] = snapshot;
			else
				rows.Add(snapshot);
		}

		/// <summary>The stored snapshots themselves (not copies); callers copy what they hand out.</summary>
		internal static List<ParseObject> RowsOf(string className) {
			List<ParseObject> rows;
			return classes.TryGetValue(className, out rows) ? rows : new List<ParseObject>();
		}

		internal static ParseObject FindById(string className, string objectId) {
			return RowsOf(className).Find(r => r.ObjectId == objectId);
		}

		internal static ParseObject FindUserByName(string username) {
			return RowsOf(UserClassName).Find(r => r.ContainsKey("username") && Equals(r["username"], username));
		}

		internal static string PasswordOf(string objectId) {
			string p;
			return passwords.TryGetValue(objectId, out p) ? p : null;
		}

		internal static void SetPassword(string objectId, string password) {
			passwords[objectId] = password;
		}

		internal static void Link(string facebookId, string objectId) {
			facebookLinks[facebookId] = objectId;
		}

		internal static bool IsLinked(string objectId) {
			return facebookLinks.ContainsValue(objectId);
		}
	}
}
