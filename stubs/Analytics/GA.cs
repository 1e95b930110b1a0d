// Stand-in for GA (GameAnalytics Unity SDK v0.x): GA.API.Design.NewEvent records in AnalyticsLog and prints.
public class GA
{
	/// <summary>The SDK's entry object; src reaches it as GA.API.Design.</summary>
	public static readonly GA_API API = new GA_API();

	public class GA_API
	{
		public readonly GA_Design Design = new GA_Design();
	}

	public class GA_Design
	{
		public void NewEvent(string eventName) {
			AnalyticsEvent e = new AnalyticsEvent();
			e.service = "GA";
			e.name = eventName;
			AnalyticsLog.Record(e);
		}

		public void NewEvent(string eventName, float eventValue) {
			AnalyticsEvent e = new AnalyticsEvent();
			e.service = "GA";
			e.name = eventName;
			e.value = eventValue;
			AnalyticsLog.Record(e);
		}
	}
}
