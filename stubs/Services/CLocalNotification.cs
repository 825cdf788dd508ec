// Stands in for the local-notification plugin. Delivers nothing; it records whether notifications
// are enabled, what is scheduled, and how often all were cancelled.
using System.Collections.Generic;

public static class CLocalNotification
{
	public class Notification
	{
		public int SecondsFromNow;
		public string Message;
		public string Action;
	}

	public static bool Enabled;
	public static int CancelAllCount;
	public static readonly List<Notification> Scheduled = new List<Notification>();

	public static void ToggleEnable(bool enable)
	{
		Enabled = enable;
	}

	public static void ScheduleNotification(int secondsFromNow, string message, string action)
	{
		Notification notification = new Notification();
		notification.SecondsFromNow = secondsFromNow;
		notification.Message = message;
		notification.Action = action;
		Scheduled.Add(notification);
	}

	public static void CancelAllLocalNotifications()
	{
		Scheduled.Clear();
		CancelAllCount++;
	}
}
