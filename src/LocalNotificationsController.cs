using UnityEngine;
using System;

/// <summary>
/// Schedules and cancels the device's local notifications through LocalNotification. UserModel
/// sends and cancels the lives reminders itself; dailyNotifications (re)schedules the return
/// reminders each time the player leaves or reaches the map, so their delays count from the last
/// visit. Ids, titles, texts and periods come from GameConstants. The settings' notification
/// toggle (UserModel's IsPushActive) only saves the choice; it acts here, where nothing is
/// scheduled while it is off.
/// </summary>
public class LocalNotificationsController : MonoBehaviour
{
	/// <summary>
	/// Hour of the day (local time) of the AT_SEVEN reminder.
	/// </summary>
	private const int AT_SEVEN_HOUR = 19;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Schedules the one-day, two-day, week and fortnight reminders (each fires once, its period
	/// after now), the reminder at seven o'clock every day, and the treasure-box reminder for
	/// when the map will offer the next chest. Sending an id again replaces its pending
	/// notification. With notifications turned off, every reminder set before (the lives ones
	/// too) is cancelled instead.
	/// </summary>
	public void dailyNotifications()
	{
		GameConstants gc = GameDirector.instance.gameConstants;
		if(!IsPushActive())
		{
			foreach(int id in new int[] { gc.ONE_DAY_ID, gc.TWO_DAY_ID, gc.WEEK_ID, gc.FORTNIGHT_ID, gc.AT_SEVEN_ID, gc.TREASURE_BOX_ID, gc.ONE_LIFE_ID, gc.LIVES_FULL_ID })
			{
				LocalNotification.Cancel(id);
			}
			return;
		}

		sendNotification(gc.ONE_DAY_PERIOD, gc.ONE_DAY_ID, gc.ONE_DAY_TITLE, gc.ONE_DAY_TEXT);
		sendNotification(gc.TWO_DAY_PERIOD, gc.TWO_DAY_ID, gc.TWO_DAY_TITLE, gc.TWO_DAY_TEXT);
		sendNotification(gc.WEEK_PERIOD, gc.WEEK_ID, gc.WEEK_TITLE, gc.WEEK_TEXT);
		sendNotification(gc.FORTNIGHT_PERIOD, gc.FORTNIGHT_ID, gc.FORTNIGHT_TITLE, gc.FORTNIGHT_TEXT);

		DateTime now = DateTime.Now;
		DateTime nextSeven = now.Date.AddHours(AT_SEVEN_HOUR);
		if(nextSeven <= now)
		{
			nextSeven = nextSeven.AddDays(1);
		}
		LocalNotification.Send(gc.AT_SEVEN_ID, (long)(nextSeven - now).TotalSeconds, gc.AT_SEVEN_TITLE, gc.AT_SEVEN_TEXT, gc.ONE_DAY_PERIOD);

		ScheduleTreasureBoxNotification(gc, now);
	}

	/// <summary>
	/// Schedules notification id to show title and text delaySeconds from now, replacing a
	/// pending one with the same id; nothing is scheduled while notifications are turned off.
	/// </summary>
	public void sendNotification(int delaySeconds, int id, string title, string text)
	{
		if(!IsPushActive())
		{
			return;
		}
		if(GameDirector.instance.gameConstants.DEBUG)
		{
			Debug.Log("sendNotification " + id + " in " + delaySeconds + " s: " + text);
		}
		LocalNotification.Send(id, delaySeconds, title, text);
	}

	/// <summary>
	/// Cancels the pending notification with this id. The device service finds it by id; the text
	/// is only logged.
	/// </summary>
	public void cancelNotification(int id, string text)
	{
		if(GameDirector.instance.gameConstants.DEBUG)
		{
			Debug.Log("cancelNotification " + id + ": " + text);
		}
		LocalNotification.Cancel(id);
	}

	/// <summary>
	/// Before the user is loaded there is no choice yet, and the default (on) holds.
	/// </summary>
	private bool IsPushActive()
	{
		UserModel user = GameDirector.instance.userModel;
		return user == null || user.GetIsPushActive();
	}

	/// <summary>
	/// The map offers a new chest once TreasureBoxRegenDuration has passed since the last one was
	/// opened, while fewer than two chests wait on the map and the day's limit is not used up
	/// (MapController.isTreasureBoxAvailable). The reminder is set for that moment; when a chest
	/// is already due or cannot come, no reminder stays pending; before the user and meta data are
	/// loaded it is left as it is.
	/// </summary>
	private void ScheduleTreasureBoxNotification(GameConstants gc, DateTime now)
	{
		UserModel user = GameDirector.instance.userModel;
		NetworkManager network = GameDirector.instance.networkManager;
		if(user == null || network == null || network.metaManager == null || network.metaManager.BalancingKnobs == null)
		{
			return;
		}
		if(user.GetCurrentTreasureBoxCount() >= 2)
		{
			// Both chest places are taken, so no new chest comes until one is opened.
			LocalNotification.Cancel(gc.TREASURE_BOX_ID);
			return;
		}
		BalancingKnobs knobs = network.metaManager.BalancingKnobs;
		DateTime lastOpened = user.GetTreasureBoxLastAvailTime();
		DateTime nextChest = lastOpened.AddSeconds(knobs.TreasureBoxRegenDuration);
		if(lastOpened.Date == now.Date
		   && user.GetTreasureBoxesAvailedPerDay() + user.GetCurrentTreasureBoxCount() >= knobs.TreasureBoxLimitPerDay)
		{
			// Today's chests are used up, so the next one comes tomorrow at the earliest.
			DateTime tomorrow = now.Date.AddDays(1);
			if(nextChest < tomorrow)
			{
				nextChest = tomorrow;
			}
		}
		long delaySeconds = (long)(nextChest - now).TotalSeconds;
		if(delaySeconds > 0)
		{
			LocalNotification.Send(gc.TREASURE_BOX_ID, delaySeconds, gc.TREASURE_BOX_TITLE, gc.TREASURE_BOX_TEXT);
		}
		else
		{
			LocalNotification.Cancel(gc.TREASURE_BOX_ID);
		}
	}
}
