/*
 * Builds and drives the result windows shown after a won combat and after a won tournament.
 * ShowResultVictoryWindow copies the victory data into four reward rows (prize, equipment, crowd,
 * fans). It writes each row's target amount into the shared _scReward/_xpReward arrays, sets
 * _scPartial/_xpPartial to zero, and starts the soft currency and XP animation coroutines, with
 * the buttons left disabled until EnableButtons runs. Continue goes to the tournament window when
 * the tournament's last tier is done, else to the level-up screen or enemy selection. The
 * tournament window reuses rows 0 and 1 plus the item, profile and tournament data saved by the
 * victory window, so it must open after it. A boost purchase goes through a confirmation popup and
 * the buy helper, then animates the extra rewards.
 */
using UnityEngine;
using System;


// @class CombatVictoryWindowController
// @extends CombatWindowController
// Controls the general window that appears after a victory in combat.
public class CombatVictoryWindowController : CombatWindowController
{
	// @var PopUp for win after a combat
	public GameObject 	_resultVictoryWindowPrefab;
	/// <summary>
	/// Instance of the victory prefab made by WindowManager; every Find path in
	/// ShowResultVictoryWindow, SetupCrowdMessage and SetupFansCount is relative to it.
	/// </summary>
	private GameObject 	_victoryWindow;

	// @var PopUp for win after a tournament
	public GameObject _resultTournamentWindowPrefab;
	/// <summary>
	/// Instance of the tournament prefab; SetupTournamentResultMessage looks up its frame, title
	/// and text under it.
	/// </summary>
	private GameObject _resultTournamentWindow;

	/// <summary>
	/// Taken from the victory data when the victory window opens; without an item the tournament
	/// window falls back to the no-item layout.
	/// </summary>
	private ItemData 		_rewardedItem;
	/// <summary>
	/// Saved from the victory data so that GoToResultTournament can later open the tournament
	/// window with it.
	/// </summary>
	private ResultTournamentData _resultTournament;

	/// <summary>
	/// Each Show method points this at its own window's back button and leaves it disabled until
	/// EnableButtons.
	/// </summary>
	private UIButton _continueButton;
	private UIButton _moreGamesButton;
	/// <summary>
	/// Stays locked after EnableButtons whenever _disableBuyBoost is set.
	/// </summary>
	private UIButton _buyBoostButton;

	// @var reward multipliers
	private float 		_boostFactorXp;
	private float 		_boostFactorSc;
	/// <summary>
	/// Copy of the asset's purchase cap, taken each time the victory window opens; each successful
	/// boost lowers it by one, and at zero or below the boost button is locked, while the asset
	/// itself is left unchanged.
	/// </summary>
	private int 		_maxPurchases;
	/// <summary>
	/// Taken from the victory data; a continue tap that leads to the level-up screen calls it after
	/// HideWindow and before ShowLevelUp, and skips it when null.
	/// </summary>
	private Action LevelUpEvent;

	public OfferRewardBoost _rewardBoost;

	/// <summary>
	/// Set when no boost purchases remain; EnableButtons reads it so the boost button stays locked.
	/// </summary>
	private bool 		_disableBuyBoost;

	// @var Text that will be show in the victory window
	[TextId]
	public string 		_victoryTitleTextId;

	[TextId]
	public string		_winnerPrizeTextId;

	[TextId]
	public string		_equipmentBonusTextId;

	[TextId]
	public string		_crowdHappinessTextId; // This should have a {0} inside

	/// <summary>
	/// SetupCrowdMessage picks one of these five, in order from level 1 to level 5, from the
	/// clamped crowd performance and inserts its localized text into the crowd message.
	/// </summary>
	[TextId]
	public string		_crowdHappinessLevel1TextId;

	[TextId]
	public string		_crowdHappinessLevel2TextId;

	[TextId]
	public string		_crowdHappinessLevel3TextId;

	[TextId]
	public string		_crowdHappinessLevel4TextId;

	[TextId]
	public string		_crowdHappinessLevel5TextId;

	[TextId]
	public string		_moreGamesTextId;

	[TextId]
	public string		_fansTextId;

	[TextId]
	public string		_rewardBoostTextId;

	[TextId]
	public string		_winnerTextId;

	[TextId]
	public string		_winnerDescriptionTextId;

	[TextId]
	public string		_invictusTextId;

	[TextId]
	public string		_invictusDescriptionTextId;

	[TextId]
	public string		_rewardScTitle;

	[TextId]
	public string		_rewardXpTitle;

	[TextId]
	public string 		_boostTitleTextId;

	[TextId]
	public string 		_boostDescriptionTextId;

	[TextId]
	public string		_fansTitleTextId;

	[TextId]
	public string		_fansDescriptionTextId;

	/// <summary>
	/// Labels for the two buttons of the boost confirmation popup.
	/// </summary>
	[TextId]
	public string		_yesId;

	[TextId]
	public string		_noId;



	void Awake ()
	{
		// Init runs from Awake, so it has run before either Show method is called on this
		// component.
		Init ();
	}

	// Update is called once per frame
	void Update ()
	{
		// Acts only while a window is shown; HideWindow clears _ready, so Fire1 presses after
		// closing are ignored.
		if (Input.GetButtonUp("Fire1") && _ready && _animateProgressBar)
		{
			_animateProgressBar = false; // Stop increasing the xp bar
		}
	}

	/// <summary>
	/// Opens the victory window and resets the state left from an earlier window: flags, level-up
	/// results, totals and the buy helper. Each of the four rows then gets a multiplier visual, a
	/// label reset to "+0", its target amount in _scReward/_xpReward and a partial of zero at the
	/// same index.
	/// </summary>
	public void ShowResultVictoryWindow (ResultVictoryData data)
	{
		_ready = true;
		_animateProgressBar = true;
		_disableBuyBoost = false;
		_resultTournament = data.ResultTournament;
		_rewardedItem = data.ItemReward;
		_playerProfile = data.Profile;
		// A fresh buy helper per window, tagged with the combat win screen; BuyRewardBoost and the
		// popup handlers use it.
		_buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.CombatResultWin);
		_scTotal = data.CurrentSc;
		_xpCurrent = data.CurrentXp;
		// Cleared here so a level-up from an earlier result cannot carry into this one.
		_levelUp = false;
		_statsRewarded = 0;
		_hardCurrencyRewarded = 0;
		LevelUpEvent = data.LevelUpEvent;
		_victoryWindow = WindowManager.Instance.CreateWindow(_resultVictoryWindowPrefab);
		
		GameObject obj;
		obj = _victoryWindow.transform.Find("TitleAnchor/TournamentResultTitlelabel").gameObject;
		obj.GetComponent<SpriteText>().Text = _victoryTitleTextId;

		obj = _victoryWindow.transform.Find("iconXP/coinLabel").gameObject;
		_txtTotalSc = obj.GetComponent<SpriteText>();

		obj = _victoryWindow.transform.Find("buttonMoreGamesAnchor/buttonMoreGames/buttonMoreGamesLabel").gameObject;
		obj.GetComponent<SpriteText>().Text = _moreGamesTextId;
		_moreGamesButton = _victoryWindow.transform.Find("buttonMoreGamesAnchor/buttonMoreGames").GetComponent<UIButton>();
		_moreGamesButton.AddInputDelegate(MoreGames);
		// Disabled here like the boost and back buttons; EnableButtons turns them on.
		_moreGamesButton.controlIsEnabled = false;

		SetupXpBar(_victoryWindow);

		obj = _victoryWindow.transform.Find("WinnerPrizeLabel").gameObject;
		obj.GetComponent<SpriteText>().Text = _winnerPrizeTextId;
		
		// Row index 0 is the winner prize; the equipment bonus, crowd and fans rows use 1, 2 and
		// 3, and both animation coroutines walk these indices.
		SetupMultiplier(_victoryWindow.transform.Find("WinnerPrizeLabel/iconCoin/multiplier").gameObject, MultiplierSc);
		_txtScReward[0] = _victoryWindow.transform.Find("WinnerPrizeLabel/iconCoin/rewardCoinLabel").GetComponent<SpriteText>();
		_txtScReward[0].Text = "+0";
		_scReward[0] = data.BaseSoftCurrencyReward;
		_scPartial[0] = 0;

		SetupMultiplier(_victoryWindow.transform.Find("WinnerPrizeLabel/iconXP/multiplier").gameObject, MultiplierXp);
		_txtXpReward[0] = _victoryWindow.transform.Find("WinnerPrizeLabel/iconXP/rewardXPLabel").GetComponent<SpriteText>();
		_txtXpReward[0].Text = "+0";
		_xpReward[0] = data.BaseXpReward;
		_xpPartial[0] = 0;

		obj = _victoryWindow.transform.Find("EquipmentBonusLabel").gameObject;
		obj.GetComponent<SpriteText>().Text = _equipmentBonusTextId;
		SetupMultiplier(_victoryWindow.transform.Find("EquipmentBonusLabel/iconCoin/multiplier").gameObject, MultiplierSc);
		_txtScReward[1] = _victoryWindow.transform.Find("EquipmentBonusLabel/iconCoin/rewardCoinLabel").GetComponent<SpriteText>();
		_txtScReward[1].Text = "+0";
		_scReward[1] = data.EquipmentSoftCurrencyBonus;
		_scPartial[1] = 0;

		SetupMultiplier(_victoryWindow.transform.Find("EquipmentBonusLabel/iconXP/multiplier").gameObject, MultiplierXp);
		_txtXpReward[1] = _victoryWindow.transform.Find("EquipmentBonusLabel/iconXP/rewardXPLabel").GetComponent<SpriteText>();
		_txtXpReward[1].Text = "+0";
		_xpReward[1] = data.EquipmentXpBonus;
		_xpPartial[1] = 0;

		SetupCrowdMessage(data.CrowdPerformance);

		SetupMultiplier(_victoryWindow.transform.Find("CrowdHappinessLabel/iconCoin/multiplier").gameObject, MultiplierSc);
		_txtScReward[2] = _victoryWindow.transform.Find("CrowdHappinessLabel/iconCoin/rewardCoinLabel").GetComponent<SpriteText>();
		_txtScReward[2].Text = "+0";
		_scReward[2] = data.CrowdSoftCurrencyBonus;
		_scPartial[2] = 0;

		SetupMultiplier(_victoryWindow.transform.Find("CrowdHappinessLabel/iconXP/multiplier").gameObject, MultiplierXp);
		_txtXpReward[2] = _victoryWindow.transform.Find("CrowdHappinessLabel/iconXP/rewardXPLabel").GetComponent<SpriteText>();
		_txtXpReward[2].Text = "+0";
		_xpReward[2] = data.CrowdXpBonus;
		_xpPartial[2] = 0;

		// The fans row is hidden by turning off its renderers only, yet index 3 below is still
		// filled and counted like the other rows.
		SetupFansCount();

		SetupMultiplier(_victoryWindow.transform.Find("FansLabel/iconCoin/multiplier").gameObject, MultiplierSc);
		_txtScReward[3] = _victoryWindow.transform.Find("FansLabel/iconCoin/rewardCoinLabel").GetComponent<SpriteText>();
		_txtScReward[3].Text = "+0";
		_scReward[3] = data.FansSoftCurrencyBonus;
		_scPartial[3] = 0;

		SetupMultiplier(_victoryWindow.transform.Find("FansLabel/iconXP/multiplier").gameObject, MultiplierXp);
		_txtXpReward[3] = _victoryWindow.transform.Find("FansLabel/iconXP/rewardXPLabel").GetComponent<SpriteText>();
		_txtXpReward[3].Text = "+0";
		_xpReward[3] = data.FansXpBonus;
		_xpPartial[3] = 0;

		// HandleBuyResult uses these copies, and decrements the purchase count, instead of reading
		// the asset again.
		_boostFactorXp = _rewardBoost.BoostFactorXp;
		_boostFactorSc = _rewardBoost.BoostFactorSc;
		_maxPurchases = _rewardBoost.MaxPurchases;

		// At the moment we support only one price
		if(_rewardBoost.StoreDataInfo.BuyCost.HardCurrency > 0)
		{
			// A positive hard currency cost wins over any soft currency cost: the IAP label is
			// hidden and the price label shows the amount after a one-character prefix; the soft
			// currency branch does the same with its own prefix.
			_victoryWindow.transform.Find("buttonBoost/boostLabelIAP").gameObject.SetActiveRecursively(false);
			obj = _victoryWindow.transform.Find("buttonBoost/priceLabel").gameObject;
			obj.GetComponent<SpriteText>().Text = "<" + _rewardBoost.StoreDataInfo.BuyCost.HardCurrency;
		}
		else if(_rewardBoost.StoreDataInfo.BuyCost.SoftCurrency > 0)
		{
			_victoryWindow.transform.Find("buttonBoost/boostLabelIAP").gameObject.SetActiveRecursively(false);
			obj = _victoryWindow.transform.Find("buttonBoost/priceLabel").gameObject;
			obj.GetComponent<SpriteText>().Text = ">" + _rewardBoost.StoreDataInfo.BuyCost.SoftCurrency;
		}
		else if(_rewardBoost.StoreDataInfo.IapCost.IsValid())
		{
			// Only when neither currency cost is positive and the IAP cost is valid does the
			// button keep its IAP label, with the plain label and price hidden.
			_victoryWindow.transform.Find("buttonBoost/boostLabel").gameObject.SetActiveRecursively(false);
			_victoryWindow.transform.Find("buttonBoost/priceLabel").gameObject.SetActiveRecursively(false);
		}
		else // If there's no button visual item, disable the reward booster button
		{
			// With no usable price the whole button is deactivated; it is still looked up and
			// wired below.
			obj = _victoryWindow.transform.Find("buttonBoost").gameObject;
			obj.SetActiveRecursively(false);
		}

		_buyBoostButton = _victoryWindow.transform.Find("buttonBoost").GetComponent<UIButton>();
		_buyBoostButton.AddInputDelegate(BuyRewardBoost);
		_buyBoostButton.controlIsEnabled = false;

		// A cap of zero or less keeps the boost button locked for this whole window.
		if(_maxPurchases <= 0)
		{
			_disableBuyBoost = true;
		}

		// Hidden through its renderers only, the same way as the fans row.
		HideObjectRecursively(_victoryWindow.transform.Find("buttonGameCenter").gameObject);
		
		_continueButton = _victoryWindow.transform.Find("buttonBackAnchor/buttonBack").GetComponent<UIButton>();
		_continueButton.AddInputDelegate(ContinueCombatResult);
		_continueButton.controlIsEnabled = false;

		// Both animations start at row 0 and cover MAX_REWARD_SOURCES rows of the arrays filled
		// above.
		StartCoroutine(AnimateSoftCurrency(0, MAX_REWARD_SOURCES));
		StartCoroutine(AnimateXpBar(0, MAX_REWARD_SOURCES));
	}

	private void SetupFansCount()
	{
		HideObjectRecursively(_victoryWindow.transform.Find("FansLabel").gameObject);
	}

	/// <summary>
	/// Turns off the renderer of the object and of every descendant, depth first; the objects stay
	/// active, so their other components keep running.
	/// </summary>
	private void HideObjectRecursively(GameObject go)
	{
		if(go.renderer != null)
		{
			go.renderer.enabled = false;
		}
		
		foreach(Transform current in go.transform)
		{
			HideObjectRecursively(current.gameObject);
		}
	}

	private void SetupCrowdMessage(float performance)
	{
		string text = LocaleManager.GetString(_crowdHappinessTextId);
		
		string[] texts = { _crowdHappinessLevel1TextId, _crowdHappinessLevel2TextId, _crowdHappinessLevel3TextId, 
			_crowdHappinessLevel4TextId, _crowdHappinessLevel5TextId };
		
		// Clamping keeps the index in 0..4: performance 0.6 gives 0.6 times 4 = 2.4, rounded to 2,
		// the level 3 text; negative values give level 1 and values above 1 give level 5.
		int index = Mathf.RoundToInt( Mathf.Clamp01(performance) * (texts.Length - 1) );
		
		
		string groupLevel = LocaleManager.GetString( texts[index] );
		
		
		GameObject obj = _victoryWindow.transform.Find("CrowdHappinessLabel").gameObject;
		obj.GetComponent<SpriteText>().Text = string.Format(text, groupLevel);
	}

	/// <summary>
	/// Opens the tournament window. Unlike the victory window it does not reset the level-up state,
	/// profile, totals or boost values, so it relies on what the victory window set; only rows 0
	/// and 1 are filled and animated.
	/// </summary>
	public void ShowResultTournamentWindow(ResultTournamentData data)
	{
		_ready = true;
		_animateProgressBar = true;

		_resultTournamentWindow = WindowManager.Instance.CreateWindow(_resultTournamentWindowPrefab);

		Transform rootTransform = _resultTournamentWindow.transform;

		rootTransform.Find("FinalPrizeLabel/CardSC/PrizeNameLabel").gameObject.GetComponent<SpriteText>().Text = _rewardScTitle;
		rootTransform.Find("FinalPrizeLabel/CardXP/PrizeNameLabel").gameObject.GetComponent<SpriteText>().Text = _rewardXpTitle;

		SetupMultiplier(rootTransform.Find("FinalPrizeLabel/CardSC/multiplier").gameObject, MultiplierSc);
		SetupMultiplier(rootTransform.Find("FinalPrizeLabel/CardXP/multiplier").gameObject, MultiplierXp);

		GameObject prizeNumberCoins = rootTransform.Find("FinalPrizeLabel/CardSC/PrizeNumberLabel").gameObject;
		GameObject prizeNumberXp = rootTransform.Find("FinalPrizeLabel/CardXP/PrizeNumberLabel").gameObject;

		// The reward coins
		_txtScReward[0] = prizeNumberCoins.GetComponent<SpriteText>();
		_txtScReward[0].Text = "+0";
		// Coins go only in row 1 and XP only in row 0; both rows point at the same two card
		// labels.
		_scReward[0] = 0;
		_scPartial[0] = 0;

		// The reward XP
		_txtXpReward[0] = prizeNumberXp.GetComponent<SpriteText>();
		_txtXpReward[0].Text = "+0";
		_xpReward[0] = data.XpReward;
		_xpPartial[0] = 0;

		// The win coins
		_txtScReward[1] = prizeNumberCoins.GetComponent<SpriteText>();
		_txtScReward[1].Text = "+0";
		_scReward[1] = data.ScReward;
		_scPartial[1] = 0;

		// We don't give xp for just winning the tournament
		_txtXpReward[1] = prizeNumberXp.GetComponent<SpriteText>();
		_txtXpReward[1].Text = "+0";
		_xpReward[1] = 0;
		_xpPartial[1] = 0;

		// Without a rewarded item the item slot is deactivated and the XP and SC cards move to the
		// left and right nodes; otherwise the simplified card shows the item against the saved
		// profile.
		if(_rewardedItem == null)
		{
			rootTransform.Find("FinalPrizeLabel/ItemPosition").gameObject.SetActiveRecursively(false);
			rootTransform.Find("FinalPrizeLabel/CardXP").position = rootTransform.Find("FinalPrizeLabel/LeftNode").position;
			rootTransform.Find("FinalPrizeLabel/CardSC").position = rootTransform.Find("FinalPrizeLabel/RightNode").position;
		}
		else
		{

			rootTransform.Find("FinalPrizeLabel/ItemPosition/SimplifiedCard").GetComponent<SimplifiedCardController>().Fill(_rewardedItem, _playerProfile);
		}


		_txtTotalSc = rootTransform.Find("iconXP/coinLabel").gameObject.GetComponent<SpriteText>();
		
		// Replaces the victory window's back button reference, so later EnableButtons calls act on
		// this window's button.
		_continueButton = _resultTournamentWindow.transform.Find("buttonBackAnchor/buttonBack").GetComponent<UIButton>();
		_continueButton.AddInputDelegate(ContinueTournamentResult);
		_continueButton.controlIsEnabled = false;

		// The invictus check reads the _tournament field, not the data argument.
		SetupTournamentResultMessage(IsInvictus(_tournament));

		SetupXpBar(_resultTournamentWindow);

		// Only rows 0 and 1 are animated here.
		StartCoroutine(AnimateXpBar(0, 2));
		StartCoroutine(AnimateSoftCurrency(0, 2));
	}

	/// <summary>
	/// Plays frame animation 1 for an invictus win and 0 for a normal win, each with its matching
	/// title and description.
	/// </summary>
	private void SetupTournamentResultMessage(bool invictus)
	{
		GameObject frame = _resultTournamentWindow.transform.Find("iconWinner/iconWinner").gameObject;
		GameObject title = _resultTournamentWindow.transform.Find("iconWinner/iconWinner/winTitle").gameObject;
		GameObject text = _resultTournamentWindow.transform.Find("basicText").gameObject;

		if(invictus)
		{
			frame.GetComponent<PackedSprite>().PlayAnim(1);
			title.GetComponent<SpriteText>().Text = _invictusTextId;
			text.GetComponent<SpriteText>().Text = _invictusDescriptionTextId;
		}
		else
		{
			frame.GetComponent<PackedSprite>().PlayAnim(0);
			title.GetComponent<SpriteText>().Text = _winnerTextId;
			text.GetComponent<SpriteText>().Text = _winnerDescriptionTextId;
		}
	}

	/// <summary>
	/// Checks the first combat of every tier: true only if each one is INVICTUS or NONE. Tiers with
	/// INVICTUS, NONE give true; INVICTUS, FINISHED stops at the second tier and gives false; no
	/// tiers at all gives true.
	/// </summary>
	private bool IsInvictus(TournamentData tournament)
	{
		bool invictus = true;
		
		for(int i = 0; i < tournament.Tiers.Length; i++)
		{
			if(tournament.Tiers[i].Combats[0].Status != TournamentData.CombatData.CombatStatus.INVICTUS
			   && tournament.Tiers[i].Combats[0].Status != TournamentData.CombatData.CombatStatus.NONE)
			{
				invictus = false;
				break;
			}
		}

		return invictus;
	}

	/// <summary>
	/// Looks only at the first combat of the last tier, with FINISHED or INVICTUS meaning done; the
	/// tournament needs at least one tier, and that tier at least one combat.
	/// </summary>
	private bool IsTournamentFinished(TournamentData tournament)
	{
		int lastTierIndex = tournament.Tiers.Length - 1;

		if(tournament.Tiers[lastTierIndex].Combats[0].Status == TournamentData.CombatData.CombatStatus.FINISHED || 
		   tournament.Tiers[lastTierIndex].Combats[0].Status == TournamentData.CombatData.CombatStatus.INVICTUS)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Clearing _ready stops Update from reacting to Fire1; coroutines are stopped before
	/// WindowManager closes every open window, not just this controller's.
	/// </summary>
	private void HideWindow()
	{
		_ready = false;
		StopAllCoroutines();
		WindowManager.Instance.CloseAllWindows();
	}

	// @method method EnableButtons
	// Enables buttons once the xp and coins bars are full
	protected override void EnableButtons ()
	{
		// The boost button is unlocked only while purchases remain; back and more-games buttons
		// are unlocked every time.
		if(!_disableBuyBoost)
		{
			_buyBoostButton.controlIsEnabled = true;
		}
		_continueButton.controlIsEnabled = true;
		_moreGamesButton.controlIsEnabled = true;
	}

	// @method method ContinueCombatResult
	// @param inf POINTER_INFO Event info
	private void ContinueCombatResult(ref POINTER_INFO inf)
	{
		// Only a tap continues. The tournament check comes first, so when the last tier is done a
		// level-up waits for the tournament window's own continue handler.
		if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			bool tournamentFinished = IsTournamentFinished(_tournament);

			if(tournamentFinished)
			{
				GoToResultTournament();
			}
			else
			{
				if(_levelUp)
				{
					// All windows are closed before LevelUpEvent and ShowLevelUp run.
					HideWindow();
					
					if(LevelUpEvent != null)
					{
						LevelUpEvent();
					}
					
					ShowLevelUp(_level, _statsRewarded, _hardCurrencyRewarded);
				}
				else
				{
					GoToEnemySelection();
				}
			}
		}
	}

	// @method method ContinueTournamentResult
	// @param inf POINTER_INFO Event info
	private void ContinueTournamentResult(ref POINTER_INFO inf)
	{
		if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if(_levelUp)
			{
				HideWindow();

				if(LevelUpEvent != null)
				{
					LevelUpEvent();
				}

				ShowLevelUp(_level, _statsRewarded, _hardCurrencyRewarded);
			}
			else
			{
				GoToLeagueMenu();
			}
		}
	}

	private void GoToLeagueMenu()
	{
		// The window is closed only when a listener exists; with none, the tap does nothing and
		// the window stays open.
		if(EventGoToLeagueMenu != null)
		{
			HideWindow();
			EventGoToLeagueMenu();
		}
	}

	private void GoToEnemySelection()
	{
		// Same rule as GoToLeagueMenu: without a listener the window stays open.
		if(EventGoToEnemySelection != null)
		{
			HideWindow();
			EventGoToEnemySelection();
		}
	}

	// @method method BuyRewardBoost
	// @param inf POINTER_INFO Event info
	private void BuyRewardBoost(ref POINTER_INFO inf)
	{
		if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// The completion callback is assigned, not added, so repeated taps leave one handler;
			// the purchase itself starts only once the popup is confirmed.
			_buyHelper.EventBuyProcessCompleted = HandleBuyResult;

			ShowBoostPopupConfirmation();
		}
	}

	private void HandleBuyResult(StoreData storeData, BuyHelper.BuyResult result)
	{
		// Any result other than Success changes nothing here.
		if(result == BuyHelper.BuyResult.Success)
		{
			_ready = true;

			// Only a purchase paid purely in soft currency lowers the displayed total; a hard
			// currency price leaves _scTotal as is.
			if(storeData.BuyCost.HardCurrency <= 0 && storeData.BuyCost.SoftCurrency > 0)
			{
				_scTotal -= storeData.BuyCost.SoftCurrency;
			}

			// Each row's reward is replaced by the extra amount only: partial times (factor minus
			// 1), truncated. A partial of 100 SC with a factor of 1.5 gives 50 more, which is
			// credited to the profile and then animated.
			for(int i = 0; i < 4; i++)
			{
				// Resetting the finished flags lets the soft currency animation run over the rows
				// again.
				_scAnimationFinished[i] = false;

				_xpReward[i] = (int)((float)_xpPartial[i] * (_boostFactorXp - 1f));
				_scReward[i] = (int)((float)_scPartial[i] * (_boostFactorSc - 1f));

				_playerProfile.AddXP(_xpReward[i]);
				_playerProfile.AddSoftCurrency(_scReward[i]);
			}

			_maxPurchases -= 1;
			
			if(_maxPurchases <= 0)
			{
				_disableBuyBoost = true;
				_buyBoostButton.controlIsEnabled = false;
			}

			// Rows 0 to 4 now hold only the boost amounts set above, so only those are counted up.
			StartCoroutine(AnimateSoftCurrency(0, 4));
			StartCoroutine(AnimateXpBar(0, 4));
		}
	}

	private void GoToResultTournament()
	{
		// Opens the tournament window with the data saved when the victory window opened; the
		// victory window is not closed here.
		ShowResultTournamentWindow(_resultTournament);
	}

	private void ShowBoostPopupConfirmation()
	{
		// Both handlers are subscribed per popup and each removes both, so a later popup cannot
		// trigger a stale purchase or cancel.
		PopupManager.Instance.EventPopupConfirmed += BoostPopupConfirmed;
		PopupManager.Instance.EventPopupNotConfirmed += BoostPopupNotConfirmed;
		PopupManager.Instance.ShowConfirmationPopup(_boostTitleTextId, _boostDescriptionTextId, PopupManager.PopupType.Small, _yesId, _noId);
	}

	private void ShowFansPopup()
	{
		PopupManager.Instance.ShowSimpleIconPopup(_fansTitleTextId, _fansDescriptionTextId, PopupManager.PopupType.BigIcon, PopupManager.WindowIconType.GameCenter);
	}

	private void BoostPopupConfirmed()
	{
		PopupManager.Instance.EventPopupConfirmed -= BoostPopupConfirmed;
		PopupManager.Instance.EventPopupNotConfirmed -= BoostPopupNotConfirmed;

		// Starts the purchase of the boost's store data; HandleBuyResult, set in BuyRewardBoost,
		// receives the outcome.
		_buyHelper.BuyItem(_rewardBoost.StoreDataInfo, true);
	}

	private void BoostPopupNotConfirmed()
	{
		PopupManager.Instance.EventPopupConfirmed -= BoostPopupConfirmed;
		PopupManager.Instance.EventPopupNotConfirmed -= BoostPopupNotConfirmed;

		// Reports the declined popup to the buy helper as a suggested-item cancel.
		_buyHelper.BuyFailed(BuyHelper.BuyResult.FailedSugestedItemCancel);
	}
}
