using UnityEngine;
using Xunit;

/// <summary>
/// The windows after a fight: the victory's count-up, level-up, tournament end and reward
/// boost; the defeat's restart, tournament quit and suggested item. (LeagueTests play Continue after
/// a win and a defeat, and the quits' end of the run.) A first win pays 68 XP
/// and 102 SC (40 and 60 of the fight, 28 and 42 from the crowd); a loss pays 20 and 30.
/// </summary>
public class CombatResultTests : FightTestBase
{
	private PlayerProfile Profile
	{
		get { return Game.PlayerProfile; }
	}

	[Fact]
	public void VictoryCountsTheRewardsUpAndALevelUpLeadsToTheStats()
	{
		StartGameForFight();
		Profile.AddXP(50);
		EnterFight();
		Win();
		Assert.Equal("ResultVictoryWindow(Clone)", Window.name);
		Assert.NotEqual("+60", Text("WinnerPrizeLabel/iconCoin/rewardCoinLabel"));

		UntilEnabled("buttonBackAnchor/buttonBack");
		Assert.Equal("+60", Text("WinnerPrizeLabel/iconCoin/rewardCoinLabel"));
		Assert.Equal("+40", Text("WinnerPrizeLabel/iconXP/rewardXPLabel"));
		Assert.Equal("+42", Text("CrowdHappinessLabel/iconCoin/rewardCoinLabel"));
		Assert.Equal("+28", Text("CrowdHappinessLabel/iconXP/rewardXPLabel"));
		Assert.Equal("102", Text("iconXP/coinLabel"));
		// 50 + 68 XP passes level 1's 100.
		Assert.Equal("2", Text("iconXP/LevelLabel"));
		Assert.StartsWith("18/150", Text("iconXP/XPAmountLabel"));

		TapWhenEnabled("buttonBackAnchor/buttonBack");
		Assert.Equal("LevelUpWindow(Clone)", Window.name);
		Assert.Equal("+3", Text("AnchorLeft/Texts/SkillPointsLabel"));
		Assert.Equal("+1", Text("AnchorLeft/Texts/HCLabel"));
		TapWhenEnabled("AnchorRight/buttonBack");
		Assert.Equal(GameManager.State.PLAYER_STATS, Entered);

		// back from the stats after a fight of a tournament still running: its enemy selection
		StatsScene.Button("Back").Tap();
		Assert.Equal(GameManager.State.ENEMY_SELECT, Entered);
	}

	[Fact]
	public void WinningTheLastTierShowsTheTournamentsWindowThenTheLeagueMenu()
	{
		StartGameForFight();
		// Level 3 with 10 XP: the last win and the tournament's 100 XP stay below level 4's 220.
		Profile.AddXP(260);
		// The tournament's first tier (Thrax) already won: the fight is the last tier's (Varro).
		Leagues.CombatVictory(true);
		EnterFight();
		Win();
		Assert.Equal("True True False", CombatEnd);
		// 50 XP and 80 SC with the crowd's 0.7, then the tournament's 100 and 200.
		Assert.Equal(10 + 85 + 100, Profile.CurrentXp);
		Assert.Equal(136 + 200, Profile.CurrentSoftCurrency);

		TapWhenEnabled("buttonBackAnchor/buttonBack");
		Assert.Equal("ResultTournamentWindow(Clone)", Window.name);
		Assert.Equal("_invictusTextId", Text("iconWinner/iconWinner/winTitle"));
		UntilEnabled("buttonBackAnchor/buttonBack");
		Assert.Equal("+100", Text("FinalPrizeLabel/CardXP/PrizeNumberLabel"));
		Assert.Equal("+200", Text("FinalPrizeLabel/CardSC/PrizeNumberLabel"));
		TapWhenEnabled("buttonBackAnchor/buttonBack");
		Assert.Equal(GameManager.State.LEAGUE_MENU, Entered);
	}

	[Fact]
	public void TheRewardBoostDoublesTheRewardsOnlyOncePaid()
	{
		StartFight();
		Win();
		TapWhenEnabled("buttonBoost");
		Answer(true);
		Assert.Equal("gladiator.rewardboost_cn", RemotePurchase.Instance.purchasingProduct);
		EngineHost.Tick(Frame, 30);
		Assert.Equal(68, Profile.CurrentXp);
		Assert.Equal(102, Profile.CurrentSoftCurrency);

		RemotePurchase.TestCompletePurchase("gladiator.rewardboost_cn");
		// Twice 68 XP passes level 1's 100.
		Assert.Equal(2, Profile.CurrentLevel);
		Assert.Equal(36, Profile.CurrentXp);
		Assert.Equal(204, Profile.CurrentSoftCurrency);
		// The purchase's popup closed, the window counts the extra up.
		Answer(true);
		UntilEnabled("buttonBackAnchor/buttonBack");
		Assert.Equal("+120", Text("WinnerPrizeLabel/iconCoin/rewardCoinLabel"));
		Assert.Equal("204", Text("iconXP/coinLabel"));
		Assert.False(Part("buttonBoost").GetComponent<UIButton>().controlIsEnabled);
	}

	[Fact]
	public void DefeatRestartReplaysTheFight()
	{
		StartFight();
		Lose();
		Assert.Equal("ResultDefeatWindow(Clone)", Window.name);
		TapWhenEnabled("buttonMoreGamesAnchor/buttonRestartBattle");
		Assert.Null(Window);
		Assert.True(CombatScene.Until(() => Starts == 2, 120));
		Assert.Equal(GameManager.State.COMBAT, Entered);
		Assert.Equal(1350f, Stats.Hp);
		Assert.Equal(60f, EnemyHp);
		Assert.Equal(20, Profile.CurrentXp);
	}

	[Fact]
	public void QuittingTheTournamentAfterADefeatEndsItOnceConfirmed()
	{
		StartFight();
		Lose();
		TapWhenEnabled("buttonMoreGamesAnchor/buttonQuitTournament");
		Answer(false);
		Assert.Equal("ResultDefeatWindow(Clone)", Window.name);
		Assert.Equal("False False False", CombatEnd);

		TapWhenEnabled("buttonMoreGamesAnchor/buttonQuitTournament");
		Answer(true);
		Assert.Equal("False False True", CombatEnd);
		Assert.Equal(GameManager.State.LEAGUE_MENU, Entered);
	}

	[Fact]
	public void TheDefeatsSuggestedItemIsBoughtThroughTheBuyHelper()
	{
		StartGameForFight();
		Profile.AddSoftCurrency(1000);
		Profile.AddHardCurrency(10);
		EnterFight();
		Lose();
		ItemCardController card = Part("ItemCardAnchor").GetComponentInChildren<ItemCardController>();
		StoreData offer = card.StoreItemData;
		UntilEnabled("buttonBackAnchor/buttonBack");
		card.BtnBuy.Tap();
		Answer(true);
		Assert.Equal(1, Profile.PlayerInventory.GetItemAmount(offer.ItemData));
		Assert.Equal(1030 - offer.BuyCost.SoftCurrency, Profile.CurrentSoftCurrency);
		Assert.Equal(Profile.CurrentSoftCurrency.ToString(), Text("coinLabel"));

		// Once bought, the restart button leads on instead of replaying the fight.
		TapWhenEnabled("buttonMoreGamesAnchor/buttonRestartBattle");
		Assert.Equal(GameManager.State.ENEMY_SELECT, Entered);
	}
}
