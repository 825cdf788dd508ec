using System;

/// <summary>
/// The app store product ids of a real-money price; empty ids mean the item is not sold for real money.
/// </summary>
[Serializable]
public class IAPCost
{
	public string IapId;
	public string IapIdAndroid;

	public bool IsValid()
	{
		return !string.IsNullOrEmpty(IapId) || !string.IsNullOrEmpty(IapIdAndroid);
	}
}
