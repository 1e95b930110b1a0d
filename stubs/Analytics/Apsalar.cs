// Stand-in for Apsalar (Apsalar Unity analytics plugin): events are recorded in AnalyticsLog and printed.
using System.Collections.Generic;

public class Apsalar
{
	public static void SendEvent(string name) {
		AnalyticsEvent e = new AnalyticsEvent();
		e.service = "Apsalar";
		e.name = name;
		AnalyticsLog.Record(e);
	}

	/// <summary>keyValuePairs alternate key, value; a trailing key without value is recorded with a null value.</summary>
	public static void SendEvent(string name, params object[] keyValuePairs) {
		AnalyticsEvent e = new AnalyticsEvent();
		e.service = "Apsalar";
		e.name = name;
		if (keyValuePairs != null) {
			for (int i = 0; i < keyValuePairs.Length; i += 2) {
				string key = keyValuePairs[i] == null ? "null" : keyValuePairs[i].ToString();
				object value = i + 1 < keyValuePairs.Length ? keyValuePairs[i + 1] : null;
				e.parameters.Add(new KeyValuePair<string, object>(key, value));
			}
		}
		AnalyticsLog.Record(e);
	}
}
