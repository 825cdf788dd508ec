/// <summary>
/// Summary passed to the defeat screen: the balances before the consolation reward and the reward itself.
/// </summary>
public class ResultDefeatData
{
	public PlayerProfile Profile { get; set; }

	public int BaseScReward { get; set; }

	public int BaseXpReward { get; set; }

	public int CurrentSc { get; set; }

	public int CurrentXp { get; set; }

	public bool SuggestOnlyHardCurrencyItems { get; set; }
}
