// Stand-in for Parse.ParseObject (Parse Unity SDK): a row of a class, saved to the in-memory ParseStore.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;

namespace Parse
{
	/// <summary>
	/// Fields in insertion order. Reading a missing field with this[key] or Get throws KeyNotFoundException,
	/// as the SDK does; use ContainsKey or Keys first.
	/// </summary>
	public class ParseObject
	{
		private readonly List<string> order = new List<string>();
		private readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		private readonly HashSet<string> dirtyKeys = new HashSet<string>();

		public ParseObject(string className) {
			if (string.IsNullOrEmpty(className))
				throw new ArgumentException("className");
			ClassName = className;
		}

		public string ClassName { get; private set; }

		/// <summary>Null until the object has been saved.</summary>
		public string ObjectId { get; private set; }

		public DateTime? CreatedAt { get; private set; }

		public DateTime? UpdatedAt { get; private set; }

		/// <summary>True for an object never saved, or with fields set since it was saved or fetched.</summary>
		public bool IsDirty {
			get { return ObjectId == null || dirtyKeys.Count > 0; }
		}

		public object this[string key] {
			get {
				object value;
				if (!fields.TryGetValue(key, out value))
					throw new KeyNotFoundException("The given key '" + key + "' was not present in the ParseObject.");
				return value;
			}
			set {
				if (!fields.ContainsKey(key))
					order.Add(key);
				fields[key] = value;
				dirtyKeys.Add(key);
			}
		}

		public ICollection<string> Keys {
			get { return new ReadOnlyCollection<string>(new List<string>(order)); }
		}

		public bool ContainsKey(string key) {
			return fields.ContainsKey(key);
		}

		/// <summary>The field converted to T (numbers convert between numeric types; anything else must already be a T).</summary>
		public T Get<T>(string key) {
			object value = this[key];
			if (value is T)
				return (T)value;
			if (value != null && !(value is string) && value is IConvertible && IsNumeric(typeof(T)))
				return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			throw new InvalidCastException("Field '" + key + "' holds " + (value == null ? "null" : value.GetType().Name) + ", not " + typeof(T).Name);
		}

		public static ParseQuery<ParseObject> GetQuery(string className) {
			return new ParseQuery<ParseObject>(className);
		}

		/// <summary>Writes the object to the store; finished at once (faulted while ParseStore.Offline).</summary>
		public Task SaveAsync() {
			ParseStore.Log("save " + ClassName + " " + (ObjectId ?? "(new)"));
			if (ParseStore.Offline)
				return ParseStore.Fail(ParseStore.ConnectionError());
			ParseException problem = CheckSave();
			if (problem != null)
				return ParseStore.Fail(problem);
			ParseStore.Store(this);
			return Task.CompletedTask;
		}

		/// <summary>A reason the server would refuse this save, or null.</summary>
		internal virtual ParseException CheckSave() {
			return null;
		}

		internal void SetSaved(string objectId, DateTime createdAt, DateTime updatedAt) {
			ObjectId = objectId;
			CreatedAt = createdAt;
			UpdatedAt = updatedAt;
			dirtyKeys.Clear();
		}

		/// <summary>A clean copy (same class, id, timestamps and fields); users copy as ParseUser.</summary>
		internal ParseObject Copy() {
			ParseObject c = ClassName == ParseStore.UserClassName ? new ParseUser() : new ParseObject(ClassName);
			foreach (string key in order) {
				c.order.Add(key);
				c.fields[key] = fields[key];
			}
			c.ObjectId = ObjectId;
			c.CreatedAt = CreatedAt;
			c.UpdatedAt = UpdatedAt;
			return c;
		}

		/// <summary>Value of a field for queries: objectId/createdAt/updatedAt are the built-in columns.</summary>
		internal bool TryGetColumn(string key, out object value) {
			switch (key) {
				case "objectId": value = ObjectId; return ObjectId != null;
				case "createdAt": value = CreatedAt; return CreatedAt.HasValue;
				case "updatedAt": value = UpdatedAt; return UpdatedAt.HasValue;
			}
			return fields.TryGetValue(key, out value);
		}

		internal static bool IsNumeric(Type t) {
			return t == typeof(int) || t == typeof(long) || t == typeof(float) || t == typeof(double) || t == typeof(short)
				|| t == typeof(byte) || t == typeof(decimal) || t == typeof(uint) || t == typeof(ulong) || t == typeof(ushort) || t == typeof(sbyte);
		}
	}
}
