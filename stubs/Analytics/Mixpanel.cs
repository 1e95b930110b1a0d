// Stand-in for Mixpanel (Mixpanel Unity plugin): events are recorded in AnalyticsLog and printed.
using System.Collections.Generic;

public class Mixpanel
{
	public static void SendEvent(string name) {
		SendEvent(name, null);
	}

	public static void SendEvent(string name, IDictionary<string, object> properties) {
		AnalyticsEvent e = new AnalyticsEvent();
		e.service = "Mixpanel";
		e.name = name;
		if (properties != null) {
			foreach (KeyValuePair<string, object> p in properties)
				e.parameters.Add(p);
		}
		AnalyticsLog.Record(e);
	}
}
