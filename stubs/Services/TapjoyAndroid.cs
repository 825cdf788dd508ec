// Stands in for the offer-wall plugin (Android). Shows nothing and credits nothing; it records
// what the game asked for so a test can read it.
using System.Collections.Generic;
using UnityEngine;

public static class TapjoyAndroid
{
	public static string AppId;
	public static int TapPointsQueries;
	public static int OffersShown;
	public static int FeaturedAppRequests;
	public static int FeaturedAppsShown;
	public static readonly List<string> CompletedActions = new List<string>();
	public static readonly List<int> AwardedPoints = new List<int>();
	public static readonly List<int> SpentPoints = new List<int>();

	public static void init(string appId, string secretKey, bool enableLogging)
	{
		AppId = appId;
	}

	public static void getTapPoints()
	{
		TapPointsQueries++;
	}

	public static void showOffers()
	{
		Debug.Log("[Tapjoy] offer wall requested, nothing shown");
		OffersShown++;
	}

	public static void getFeaturedApp()
	{
		FeaturedAppRequests++;
	}

	public static void showFeaturedApp()
	{
		FeaturedAppsShown++;
	}

	public static void actionComplete(string actionId)
	{
		CompletedActions.Add(actionId);
	}

	public static void awardTapPoints(int points)
	{
		AwardedPoints.Add(points);
	}

	public static void spendTapPoints(int points)
	{
		SpentPoints.Add(points);
	}
}
