/*
 * Schedules local reminders whenever the app is paused, as long as push notifications are enabled
 * in settings. Callers queue dated messages with AddNotification. OnApplicationPause(true) raises
 * ApplicationDeactivated, whose handler is subscribed in Start. That handler cancels every pending
 * local notification, schedules one fixed reminder, and then schedules each queued message whose
 * date is still in the future.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Etcetera2ManagerWrapper : MonoBehaviour {

	const string	_notificationMessage = "localNotificationMessage";
	const string	_notificationAction = "localNotificationAction";
	/// <summary>
	/// 60*60*48 = 172800 seconds, so the fixed reminder fires 48 hours after the pause.
	/// </summary>
	const int	_notificationTime = 60 * 60 * 48;
	
	/// <summary>
	/// Entries are removed only by ClearNotifications, so every pause schedules the whole queue
	/// again; entries whose date has passed are skipped.
	/// </summary>
	public List<Notification> _notifications;
	
	private static Etcetera2ManagerWrapper   _instance;

    public static Etcetera2ManagerWrapper Instance
    {
        get
        {
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(Etcetera2ManagerWrapper)) as Etcetera2ManagerWrapper;
            }

            return _instance;
        }
    }

	public EventHandler ApplicationDeactivated;

	void Awake()
	{
		_instance = this;
		_notifications = new List<Notification>();
	}

	void Start()
	{
		ApplicationDeactivated += OnApplicationDeactivated;
		CLocalNotification.ToggleEnable(SettingsManager.Instance.PushNotificationsEnabled);
	}

	public void OnApplicationPause( bool pause )
	{
        if (pause)
        {
		    OnApplicationDeactivated();
        }
	}

	protected void OnApplicationDeactivated()
	{
        if (ApplicationDeactivated != null)
        {
		    ApplicationDeactivated(this, EventArgs.Empty);
        }
	}

	private void OnApplicationDeactivated(System.Object sender, EventArgs args)
	{
		if (SettingsManager.Instance.PushNotificationsEnabled)
		{
			// Cancelling first keeps repeated pauses from stacking duplicate copies of the same
			// reminders.
			CLocalNotification.CancelAllLocalNotifications();
			CLocalNotification.ScheduleNotification(_notificationTime, LocaleManager.GetString(_notificationMessage), LocaleManager.GetString(_notificationAction));
			ScheduleNotifications();
		}
	}
	
	private int GetDifInSeconds( DateTime dt1, DateTime dt2 )
	{
		// Fractional seconds are truncated toward zero. A date 90.7 s ahead gives 90; one 0.4 s
		// ahead gives 0, which ScheduleNotifications then skips.
		return (int)(dt1-dt2).TotalSeconds;
	}
	
	private void ScheduleNotifications()
	{
		foreach( Notification n in _notifications )
		{
			int dt = GetDifInSeconds( n.Date, System.DateTime.Now );
			if( dt > 0 )
			{
				CLocalNotification.ScheduleNotification( dt, n.Message, n.ButtonText );
			}
		}
	}

	public void ClearNotifications()
	{
		_notifications.Clear();
	}
	
	public void AddNotification( string id, DateTime date, string message, string buttonText )
	{
		Notification n = new Notification();
		n.Id = id;
		n.Date = date;
		n.Message = message;
		n.ButtonText = buttonText;
		_notifications.Add( n );
	}
}

public class Notification
{
	public string Id { get; set; }
	public DateTime Date { get; set; }
	public string Message { get; set; }
	public string ButtonText { get; set; }
}
