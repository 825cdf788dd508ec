// Stands in for the offer-wall plugin's callback hub (Android). No offer wall runs here, so
// nothing raises these events.
using System;
using System.Collections;

public static class TapjoyAndroidManager
{
#pragma warning disable 67
	public static event Action<Hashtable> featuredAppDidLoadEvent;
	public static event Action<string> earnedTapPointsEvent;
	public static event Action<string> getSpendPointsResponseFailedEvent;
#pragma warning restore 67
}
