// Stands in for the wallet service's transaction types (see GWallet).
public static class Currencies
{
	public enum TransactionTypes
	{
		PURCHASE,
		COST
	}

	public static string getTypeString(TransactionTypes type)
	{
		return type.ToString();
	}
}
