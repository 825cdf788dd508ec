// Stands in for the wallet service's component (notification count, wallet page). Not available:
// CheckGGN ends without reporting a count; OpenGGN opens nothing and only counts the request.
using System;
using System.Collections;
using UnityEngine;

public class GWalletBehavior : MonoBehaviour
{
	public static int OpenGGNCount;

	public static IEnumerator CheckGGN(Action<int> callback)
	{
		yield break;
	}

	public static void OpenGGN()
	{
		Debug.Log("[GWallet] not available, wallet page not opened");
		OpenGGNCount++;
	}
}
