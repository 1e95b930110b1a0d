// Stand-in helper for the analytics services (Apsalar, GameAnalytics, Mixpanel): one recorded event.
using System.Collections.Generic;

public class AnalyticsEvent
{
	/// <summary>"Apsalar", "GA" or "Mixpanel".</summary>
	public string service;
	public string name;
	/// <summary>GA's value (NewEvent(string, float)); null when none was given.</summary>
	public float? value;
	/// <summary>Key/value parameters in the order given (Apsalar pairs, Mixpanel dictionary); empty when none.</summary>
	public List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();

	public override string ToString() {
		string s = "[" + service + "] " + name;
		if (value.HasValue)
			s += " value=" + value.Value;
		foreach (KeyValuePair<string, object> p in parameters)
			s += " " + p.Key + "=" + p.Value;
		return s;
	}
}
