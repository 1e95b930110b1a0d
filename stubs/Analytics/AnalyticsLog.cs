// Stand-in helper for the analytics services (Apsalar, GameAnalytics, Mixpanel): the shared record of sent events.
using System;
using System.Collections.Generic;

public static class AnalyticsLog
{
	/// <summary>Every event sent to any of the three services, in order.</summary>
	public static List<AnalyticsEvent> Events = new List<AnalyticsEvent>();

	/// <summary>Host switch: print each event to the console.</summary>
	public static bool Print = true;

	public static void Record(AnalyticsEvent e) {
		Events.Add(e);
		if (Print)
			Console.WriteLine(e.ToString());
	}

	/// <summary>Events of one service ("Apsalar", "GA", "Mixpanel").</summary>
	public static List<AnalyticsEvent> Of(string service) {
		return Events.FindAll(e => e.service == service);
	}

	/// <summary>Host/test reset.</summary>
	public static void Clear() {
		Events.Clear();
	}
}
