// Stand-in for Parse.ParseQuery<T> (Parse Unity SDK): queries over the rows saved in the in-memory ParseStore.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Parse
{
	/// <summary>
	/// Immutable like the SDK's: each call returns a new query. As on the real server, a query without Limit
	/// returns at most 100 rows (Limit may raise it to 1000). Rows come back in saving order unless ordered.
	/// WhereEqualTo compares numbers by value (1 equals 1.0), everything else with Equals; "objectId",
	/// "createdAt" and "updatedAt" are the built-in columns.
	/// </summary>
	public class ParseQuery<T> where T : ParseObject
	{
		private readonly string className;
		private readonly List<KeyValuePair<string, object>> equalTo;
		private readonly string orderKey;
		private readonly bool descending;
		private readonly int limit;

		public ParseQuery(string className) : this(className, new List<KeyValuePair<string, object>>(), null, false, -1) {
		}

		private ParseQuery(string className, List<KeyValuePair<string, object>> equalTo, string orderKey, bool descending, int limit) {
			this.className = className;
			this.equalTo = equalTo;
			this.orderKey = orderKey;
			this.descending = descending;
			this.limit = limit;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value) {
			List<KeyValuePair<string, object>> more = new List<KeyValuePair<string, object>>(equalTo);
			more.Add(new KeyValuePair<string, object>(key, value));
			return new ParseQuery<T>(className, more, orderKey, descending, limit);
		}

		public ParseQuery<T> OrderByDescending(string key) {
			return new ParseQuery<T>(className, equalTo, key, true, limit);
		}

		public ParseQuery<T> Limit(int count) {
			return new ParseQuery<T>(className, equalTo, orderKey, descending, count);
		}

		/// <summary>Finished at once: the matching rows as fresh objects, or faulted while ParseStore.Offline.</summary>
		public Task<IEnumerable<T>> FindAsync() {
			ParseStore.Log("find " + className + Describe());
			if (ParseStore.Offline)
				return ParseStore.Fail<IEnumerable<T>>(ParseStore.ConnectionError());
			List<ParseObject> matches = ParseStore.RowsOf(className).FindAll(Matches);
			if (orderKey != null) {
				// Stable sort: equal keys keep saving order.
				List<KeyValuePair<int, ParseObject>> indexed = new List<KeyValuePair<int, ParseObject>>();
				for (int i = 0; i < matches.Count; i++)
					indexed.Add(new KeyValuePair<int, ParseObject>(i, matches[i]));
				indexed.Sort((a, b) => {
					int c = CompareColumn(a.Value, b.Value);
					if (descending)
						c = -c;
					return c != 0 ? c : a.Key.CompareTo(b.Key);
				});
				matches = indexed.ConvertAll(p => p.Value);
			}
			int max = limit < 0 ? 100 : Math.Min(limit, 1000);
			List<T> result = new List<T>();
			for (int i = 0; i < matches.Count && i < max; i++)
				result.Add((T)matches[i].Copy());
			return Task.FromResult<IEnumerable<T>>(result);
		}

		private string Describe() {
			string s = string.Empty;
			foreach (KeyValuePair<string, object> c in equalTo)
				s += " " + c.Key + "==" + c.Value;
			if (orderKey != null)
				s += " order " + (descending ? "-" : "+") + orderKey;
			if (limit >= 0)
				s += " limit " + limit;
			return s;
		}

		private bool Matches(ParseObject row) {
			foreach (KeyValuePair<string, object> c in equalTo) {
				object value;
				if (!row.TryGetColumn(c.Key, out value))
					return false;
				if (!SameValue(value, c.Value))
					return false;
			}
			return true;
		}

		private static bool SameValue(object a, object b) {
			if (a == null || b == null)
				return a == null && b == null;
			if (IsNumber(a) && IsNumber(b))
				return Convert.ToDouble(a, CultureInfo.InvariantCulture) == Convert.ToDouble(b, CultureInfo.InvariantCulture);
			return a.Equals(b);
		}

		private static bool IsNumber(object o) {
			return !(o is string) && o is IConvertible && ParseObject.IsNumeric(o.GetType());
		}

		// Missing values sort before present ones; numbers by value, dates by time, the rest by invariant text.
		private int CompareColumn(ParseObject x, ParseObject y) {
			object a, b;
			bool hasA = x.TryGetColumn(orderKey, out a) && a != null;
			bool hasB = y.TryGetColumn(orderKey, out b) && b != null;
			if (!hasA || !hasB)
				return hasA == hasB ? 0 : (hasA ? 1 : -1);
			if (IsNumber(a) && IsNumber(b))
				return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
			if (a is DateTime && b is DateTime)
				return ((DateTime)a).CompareTo((DateTime)b);
			return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
		}
	}
}
