// Stand-in for the device's local-notification service (an Android/iOS plugin): records scheduled and cancelled notifications.
using System;
using System.Collections.Generic;

/// <summary>
/// Nothing is shown; the host or a test reads <see cref="Scheduled"/> and <see cref="Cancelled"/>.
/// </summary>
public static class LocalNotification
{
	public class Entry
	{
		public int id;
		public string title;
		public string text;
		public long delaySeconds;
		public long repeatSeconds;
	}

	/// <summary>Pending notifications, in scheduling order; sending an id again replaces the pending one.</summary>
	public static List<Entry> Scheduled = new List<Entry>();

	/// <summary>Ids cancelled, in order.</summary>
	public static List<int> Cancelled = new List<int>();

	public static void Send(int id, long delaySeconds, string title, string text, long repeatSeconds = 0) {
		Scheduled.RemoveAll(e => e.id == id);
		Entry entry = new Entry();
		entry.id = id;
		entry.title = title;
		entry.text = text;
		entry.delaySeconds = delaySeconds;
		entry.repeatSeconds = repeatSeconds;
		Scheduled.Add(entry);
		Console.WriteLine("[LocalNotification] scheduled " + id + " in " + delaySeconds + " s"
			+ (repeatSeconds > 0 ? " every " + repeatSeconds + " s" : string.Empty) + ": " + title + " - " + text);
	}

	/// <summary>Removes the pending entries with that id and records the id.</summary>
	public static void Cancel(int id) {
		Scheduled.RemoveAll(e => e.id == id);
		Cancelled.Add(id);
		Console.WriteLine("[LocalNotification] cancelled " + id);
	}

	/// <summary>Host/test reset.</summary>
	public static void Clear() {
		Scheduled.Clear();
		Cancelled.Clear();
	}
}
