// Stand-in for JSONObject (the Unity "JSONObject" library, v1 API with float n): a real JSON parser (System.Text.Json) and compact printer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

/// <summary>
/// One JSON value. Objects keep their fields in order in <see cref="keys"/> and <see cref="list"/> (same index);
/// arrays keep their items in <see cref="list"/>. As in the library, a string value is read with <see cref="str"/>
/// only (its n is 0), a number with <see cref="n"/> only (its str is null), a bool with <see cref="b"/>.
/// A missing field gives null from this[string] and GetField. Text that is not valid JSON gives a NULL object
/// (a warning goes to stderr), like the library, which never throws on bad input.
/// </summary>
public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public float n;
	public bool b;

	// The number as written (parsed text, or the int/float it was made from), so printing keeps it exact.
	private string numberText;

	public JSONObject() {
	}

	public JSONObject(Type t) {
		type = t;
		if (t == Type.OBJECT) {
			list = new List<JSONObject>();
			keys = new List<string>();
		} else if (t == Type.ARRAY) {
			list = new List<JSONObject>();
		}
	}

	public JSONObject(string json) {
		if (string.IsNullOrWhiteSpace(json))
			return;
		try {
			JsonDocumentOptions options = new JsonDocumentOptions();
			options.AllowTrailingCommas = true;
			options.CommentHandling = JsonCommentHandling.Skip;
			options.MaxDepth = 256;
			using (JsonDocument doc = JsonDocument.Parse(json, options)) {
				CopyFrom(FromElement(doc.RootElement));
			}
		} catch (JsonException e) {
			Console.Error.WriteLine("JSONObject: not valid JSON (" + e.Message + "); the value is NULL");
		}
	}

	private static JSONObject StringObject(string value) {
		JSONObject o = new JSONObject();
		o.type = Type.STRING;
		o.str = value;
		return o;
	}

	private static JSONObject NumberObject(double value, string text) {
		JSONObject o = new JSONObject();
		o.type = Type.NUMBER;
		o.n = (float)value;
		o.numberText = text;
		return o;
	}

	private static JSONObject BoolObject(bool value) {
		JSONObject o = new JSONObject();
		o.type = Type.BOOL;
		o.b = value;
		return o;
	}

	private static JSONObject NullObject() {
		return new JSONObject();
	}

	/// <summary>Number of fields (object) or items (array); 0 for other values.</summary>
	public int Count {
		get { return list == null ? 0 : list.Count; }
	}

	public JSONObject this[int index] {
		get {
			if (list == null || index < 0 || index >= list.Count)
				return null;
			return list[index];
		}
		set {
			if (list != null && index >= 0 && index < list.Count)
				list[index] = value;
		}
	}

	public JSONObject this[string name] {
		get { return GetField(name); }
	}

	public JSONObject GetField(string name) {
		if (keys == null || list == null)
			return null;
		int index = keys.IndexOf(name);
		return index < 0 ? null : list[index];
	}

	public bool HasField(string name) {
		return keys != null && keys.Contains(name);
	}

	// ---- building ----

	/// <summary>Adds a field (a repeated name is appended again, as in the library). A non-object becomes an object.</summary>
	public void AddField(string name, JSONObject value) {
		MakeObject();
		keys.Add(name);
		list.Add(value ?? NullObject());
	}

	public void AddField(string name, string value) {
		AddField(name, StringObject(value));
	}

	public void AddField(string name, int value) {
		AddField(name, NumberObject(value, value.ToString(CultureInfo.InvariantCulture)));
	}

	public void AddField(string name, float value) {
		AddField(name, NumberObject(value, FloatText(value)));
	}

	public void AddField(string name, bool value) {
		AddField(name, BoolObject(value));
	}

	/// <summary>Appends an item. A NULL value becomes an array; on an object the item gets its index as key.</summary>
	public void Add(JSONObject value) {
		value = value ?? NullObject();
		if (type == Type.OBJECT) {
			keys.Add(list.Count.ToString(CultureInfo.InvariantCulture));
			list.Add(value);
			return;
		}
		if (type != Type.ARRAY) {
			type = Type.ARRAY;
			list = new List<JSONObject>();
			keys = null;
			str = null;
		}
		list.Add(value);
	}

	public void Add(string value) {
		Add(StringObject(value));
	}

	public void Add(int value) {
		Add(NumberObject(value, value.ToString(CultureInfo.InvariantCulture)));
	}

	public void Add(float value) {
		Add(NumberObject(value, FloatText(value)));
	}

	public void Add(bool value) {
		Add(BoolObject(value));
	}

	private void MakeObject() {
		if (type == Type.OBJECT)
			return;
		List<JSONObject> old = type == Type.ARRAY ? list : null;
		type = Type.OBJECT;
		list = new List<JSONObject>();
		keys = new List<string>();
		str = null;
		if (old != null) {
			for (int i = 0; i < old.Count; i++) {
				keys.Add(i.ToString(CultureInfo.InvariantCulture));
				list.Add(old[i]);
			}
		}
	}

	// ---- printing ----

	/// <summary>Compact JSON text of this value.</summary>
	public override string ToString() {
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	private void Print(StringBuilder sb) {
		switch (type) {
			case Type.STRING:
				PrintString(sb, str ?? string.Empty);
				break;
			case Type.NUMBER:
				sb.Append(NumberText());
				break;
			case Type.BOOL:
				sb.Append(b ? "true" : "false");
				break;
			case Type.OBJECT:
				sb.Append('{');
				if (list != null) {
					for (int i = 0; i < list.Count; i++) {
						if (i > 0)
							sb.Append(',');
						PrintString(sb, keys[i] ?? string.Empty);
						sb.Append(':');
						PrintItem(sb, list[i]);
					}
				}
				sb.Append('}');
				break;
			case Type.ARRAY:
				sb.Append('[');
				if (list != null) {
					for (int i = 0; i < list.Count; i++) {
						if (i > 0)
							sb.Append(',');
						PrintItem(sb, list[i]);
					}
				}
				sb.Append(']');
				break;
			default:
				sb.Append("null");
				break;
		}
	}

	private static void PrintItem(StringBuilder sb, JSONObject item) {
		if (item == null)
			sb.Append("null");
		else
			item.Print(sb);
	}

	private string NumberText() {
		if (numberText != null) {
			float written;
			if (float.TryParse(numberText, NumberStyles.Float, CultureInfo.InvariantCulture, out written) && written == n)
				return numberText;
		}
		if (float.IsNaN(n) || float.IsInfinity(n))
			return "0";
		return FloatText(n);
	}

	private static string FloatText(float value) {
		if (float.IsNaN(value) || float.IsInfinity(value))
			return "0";
		return value.ToString("R", CultureInfo.InvariantCulture);
	}

	private static void PrintString(StringBuilder sb, string s) {
		sb.Append('"');
		foreach (char c in s) {
			switch (c) {
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ')
						sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					else
						sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}

	// ---- parsing ----

	private static JSONObject FromElement(JsonElement e) {
		switch (e.ValueKind) {
			case JsonValueKind.String:
				return StringObject(e.GetString());
			case JsonValueKind.Number: {
				string text = e.GetRawText();
				double d = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
				return NumberObject(d, text);
			}
			case JsonValueKind.True:
				return BoolObject(true);
			case JsonValueKind.False:
				return BoolObject(false);
			case JsonValueKind.Object: {
				JSONObject o = new JSONObject(Type.OBJECT);
				foreach (JsonProperty p in e.EnumerateObject()) {
					o.keys.Add(p.Name);
					o.list.Add(FromElement(p.Value));
				}
				return o;
			}
			case JsonValueKind.Array: {
				JSONObject a = new JSONObject(Type.ARRAY);
				foreach (JsonElement item in e.EnumerateArray())
					a.list.Add(FromElement(item));
				return a;
			}
			default:
				return NullObject();
		}
	}

	private void CopyFrom(JSONObject o) {
		type = o.type;
		list = o.list;
		keys = o.keys;
		str = o.str;
		n = o.n;
		b = o.b;
		numberText = o.numberText;
	}
}
