/*
 * Checks the local reminders the game schedules, read from LocalNotification.Scheduled by id.
 * Sending OnApplicationPause to every object schedules the return reminders, while lives changes
 * and the push setting in the user model add or cancel the lives reminder.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NotificationTests
{
	[Fact]
	public void GoingToTheBackgroundSchedulesTheReturnReminders()
	{
		Host.Run(() => {
			Host.Launch();
			GameConstants constants = GameDirector.instance.gameConstants;

			EngineHost.SendToAll("OnApplicationPause", true);

			// Single fails if the two-day reminder is missing or scheduled twice; it waits
			// TWO_DAY_PERIOD and carries TWO_DAY_TEXT.
			LocalNotification.Entry twoDays = LocalNotification.Scheduled.Single(n => n.id == constants.TWO_DAY_ID);
			Assert.Equal(constants.TWO_DAY_PERIOD, twoDays.delaySeconds);
			Assert.Equal(constants.TWO_DAY_TEXT, twoDays.text);
			// Leaving out the treasure box reminder, the pause schedules ids 1, 2, 3, 6 and 7; the
			// AT_SEVEN one repeats every ONE_DAY_PERIOD.
			Assert.Equal(new[] { 1, 2, 3, 6, 7 }, LocalNotification.Scheduled.Select(n => n.id).Where(id => id != constants.TREASURE_BOX_ID).OrderBy(id => id).ToArray());
			Assert.Equal(constants.ONE_DAY_PERIOD, LocalNotification.Scheduled.Single(n => n.id == constants.AT_SEVEN_ID).repeatSeconds);

			GameDirector.instance.localNotificationsController.cancelNotification(constants.TWO_DAY_ID, constants.TWO_DAY_TEXT);
			Assert.DoesNotContain(LocalNotification.Scheduled, n => n.id == constants.TWO_DAY_ID);
		});
	}

	[Fact]
	public void WithNotificationsTurnedOffInTheSettingsNoReminderIsScheduledAndThoseSetBeforeAreCancelled()
	{
		Host.Run(() => {
			UserModel user = Host.Launch().director.userModel;
			// One lost life adds id 5 to the reminders the pause schedules.
			user.UpdateLivesRemaining(-1, true);
			EngineHost.SendToAll("OnApplicationPause", true);
			Assert.Equal(new[] { 1, 2, 3, 5, 6, 7 }, LocalNotification.Scheduled.Select(n => n.id).OrderBy(id => id).ToArray());

			// With push off, the next lives change cancels id 5, and the next pause leaves nothing
			// scheduled.
			user.SetIsPushActive(false);
			user.UpdateLivesRemaining(-4, true);
			Assert.Equal(new[] { 1, 2, 3, 6, 7 }, LocalNotification.Scheduled.Select(n => n.id).OrderBy(id => id).ToArray());
			EngineHost.SendToAll("OnApplicationPause", true);
			Assert.Empty(LocalNotification.Scheduled);
		});
	}
}
