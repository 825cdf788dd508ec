// Stands in for the analytics agent (the mobile analytics SDK) that FlurryManager hands each
// event to. Sends nothing: it logs the event name and parameters through Debug.Log and keeps
// each event in Events.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class FlurryAgent
{
	public class LoggedEvent
	{
		public string Name;
		public Dictionary<string, string> Parameters;
		public bool Timed;
	}

	public static readonly List<LoggedEvent> Events = new List<LoggedEvent>();

	public static void LogEvent(string eventName, Dictionary<string, string> parameters, bool timed)
	{
		StringBuilder text = new StringBuilder("[Flurry] ").Append(eventName);
		foreach(KeyValuePair<string, string> parameter in parameters)
		{
			text.Append(' ').Append(parameter.Key).Append('=').Append(parameter.Value);
		}
		if(timed)
		{
			text.Append(" (timed)");
		}
		Debug.Log(text.ToString());
		LoggedEvent loggedEvent = new LoggedEvent();
		loggedEvent.Name = eventName;
		loggedEvent.Parameters = parameters;
		loggedEvent.Timed = timed;
		Events.Add(loggedEvent);
	}
}
