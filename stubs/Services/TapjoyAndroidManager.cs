// Stands in for the offer-wall plugin's callback hub (Android). No offer wall runs here, so the
// game never hears of earned points by itself; only a test's own call raises these events.
using System;
using System.Collections;
using System.Linq;

public static class TapjoyAndroidManager
{
#pragma warning disable 67
	public static event Action<Hashtable> featuredAppDidLoadEvent;
#pragma warning restore 67
	public static event Action<string> earnedTapPointsEvent;
	public static event Action<string> getSpendPointsResponseFailedEvent;

	#region Test calls (only tests call these; nothing in the game or the example does)
	// The offer wall reports points earned by the player.
	public static void TestEarnTapPoints(string points)
	{
		Raise(earnedTapPointsEvent, points);
	}

	// The offer wall reports that spending the points failed.
	public static void TestSpendTapPointsFailed(string points)
	{
		Raise(getSpendPointsResponseFailedEvent, points);
	}
	#endregion

	// Handlers left by the objects of a program the tests have ended (destroyed) are not called.
	private static void Raise(Action<string> handlers, string points)
	{
		if (handlers == null)
		{
			return;
		}
		foreach (Action<string> handler in handlers.GetInvocationList().Cast<Action<string>>()
			.Where(h => !(h.Target is UnityEngine.Object owner) || owner != null))
		{
			handler(points);
		}
	}
}
