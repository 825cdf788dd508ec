/*
 * Checks that pausing the app schedules local reminders and that resuming clears them. It also
 * checks that with push notifications off, a pause schedules nothing. The constructor empties the
 * shared schedule list and disables push, so each test starts from the same state.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Local reminders scheduled with the notification stand-ins when the app is paused.
/// </summary>
public class NotificationTests : GameTestBase
{
	public NotificationTests()
	{
		CLocalNotification.Scheduled.Clear();
		CPushNotification.Enabled = false;
	}

	[Fact]
	public void PauseSchedulesTheRemindersAndResumeCancelsThem()
	{
		StartGame();
		// This adds a reminder three hours ahead. The game's own 48-hour reminder is scheduled
		// before it.
		Etcetera2ManagerWrapper.Instance.AddNotification("Tournament", DateTime.Now.AddHours(3), "TournamentReady", "Play");

		EngineHost.SendApplicationPause(true);
		Assert.True(CPushNotification.Enabled);
		Assert.Equal(2, CLocalNotification.Scheduled.Count);
		Assert.Equal(48 * 3600, CLocalNotification.Scheduled[0].SecondsFromNow);
		Assert.Equal("The arena awaits you, gladiator!", CLocalNotification.Scheduled[0].Message);
		// Up to five seconds of slack allows for time passing between adding the reminder and the
		// pause.
		Assert.InRange(CLocalNotification.Scheduled[1].SecondsFromNow, 3 * 3600 - 5, 3 * 3600);
		Assert.Equal("TournamentReady", CLocalNotification.Scheduled[1].Message);

		EngineHost.SendApplicationPause(false);
		Assert.Empty(CLocalNotification.Scheduled);
	}

	[Fact]
	public void PauseSchedulesNothingWithNotificationsOff()
	{
		SettingsManager.Instance.PushNotificationsEnabled = false;
		StartGame();

		EngineHost.SendApplicationPause(true);

		Assert.False(CPushNotification.Enabled);
		Assert.Empty(CLocalNotification.Scheduled);
	}
}
