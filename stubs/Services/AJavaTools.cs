// Stands in for the Android native-tools plugin (native alert box). Shows no UI: it logs each
// alert and keeps it in Alerts; no button press is ever sent back.
using System.Collections.Generic;
using UnityEngine;

public static class AJavaTools
{
	public class Alert
	{
		public string GameObjectName;
		public string Title;
		public string Message;
		public string ButtonTitle;
	}

	public static readonly List<Alert> Alerts = new List<Alert>();

	public static void ShowAlert(string gameObjectName, string title, string message, string buttonTitle)
	{
		Debug.Log("[AJavaTools] alert: " + title + " - " + message + " [" + buttonTitle + "]");
		Alert alert = new Alert();
		alert.GameObjectName = gameObjectName;
		alert.Title = title;
		alert.Message = message;
		alert.ButtonTitle = buttonTitle;
		Alerts.Add(alert);
	}
}
