using System;

/// <summary>
/// A price in the game's two currencies.
/// </summary>
[Serializable]
public class Cost
{
	[Flags]
	public enum CheckResult
	{
		Success = 0,
		FailedSoftCurrency = 1,
		FailedHardCurrency = 2
	}

	public int SoftCurrency;
	public int HardCurrency;
}
