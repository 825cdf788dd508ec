// Stands in for the wallet service (a shared premium-currency wallet with subscriptions).
// The shared wallet is not available here: balances read 0 and no amount changes. Subscriptions
// are offered, and nobody is subscribed (joining goes through billing, which stays unpaid).
using UnityEngine;

public static class GWallet
{
	public static bool Available()
	{
		return false;
	}

	public static bool IsSubscriptionAvailable()
	{
		return true;
	}

	// 0 would mean "subscriber"; -1 means the wallet could not tell.
	public static int isSubscriber()
	{
		return -1;
	}

	public static void GetBalance(out int balance)
	{
		balance = 0;
	}

	public static void AddCurrency(uint amount, string description, string type, out int newBalance)
	{
		Debug.Log("[GWallet] not available, credit of " + amount + " (" + type + ") not made");
		newBalance = 0;
	}

	public static void SubtractCurrency(uint amount, string description, string type, out int newBalance)
	{
		Debug.Log("[GWallet] not available, debit of " + amount + " (" + type + ") not made");
		newBalance = 0;
	}
}
