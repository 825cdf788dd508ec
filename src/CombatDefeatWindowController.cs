/*
 * Runs the defeat result screen. ShowResultDefeatWindow resets the inherited reward state, builds
 * the window from a prefab, fills its labels and wires four buttons that stay disabled until
 * EnableButtons runs. It then picks one store item to suggest and starts the XP and soft-currency
 * animations. Button taps lead to restart, continue (level-up or enemy selection) or quitting the
 * tournament after a popup, and each exit first closes every window through HideWindow and then
 * raises its event. Buying the suggested item goes through a BuyHelper, and its completion
 * callback refreshes the item card and the coin label.
 */
using UnityEngine;

public class CombatDefeatWindowController : CombatWindowController
{ 
	public GameObject _resultDefeatWindowPrefab;
    /// <summary>
    /// Holds the window instance made by the latest ShowResultDefeatWindow call; every Find path
    /// below is relative to its root.
    /// </summary>
    GameObject _defeatWindow;
    
    public GameObject _quitTournamentWindowPrefab;
    GameObject _quitTournamentWindow;
    
    public GameObject _itemCardPrefab;
    GameObject _suggestedItemCard;
    ItemCardController _itemCardController;
    
    /// <summary>
    /// Set together by SetupSuggestedItem; both stay null when no item passes the cost filter in
    /// SearchSuggestedItem.
    /// </summary>
    ItemData _suggestedItem;
    StoreData _suggestedStore;
    
    UIButton _restartButton;
    UIButton _continueButton;
    UIButton _quitTournamentButton;
    UIButton _moreGamesButton;

    [TextId] public string _defeatTitleId;
    [TextId] public string _consolationPrizeId;
    [TextId] public string _moreGamesTextId;
    [TextId] public string _buySugestedItemTextId;
    [TextId] public string _quitTournamentTextId;
    [TextId] public string _restartBattleTextId;
    
    [TextId] public string _confirmQuitTournamentPopUpTitleTextId;
    [TextId] public string _confirmQuitTournamentPopUpBodyTextId;
    [TextId] public string _confirmQuitTournamentPopUpYesTextId;
    [TextId] public string _confirmQuitTournamentPopUpNoTextId;

    [TextId] public string _tipIncreaseArmorTextId;
    [TextId] public string _tipIncreaseHelmetTextId;
    [TextId] public string _tipIncreaseShieldTextId;
    [TextId] public string _tipIncreaseWeaponTextId;
    [TextId] public string _tipIncreaseGenericTextId;

    public System.Action EventRestartBattle;
    public System.Action<bool, bool, bool> EventEndCombat;

    /// <summary>
    /// Copied from the result data on each showing and read only by SearchSuggestedItem.
    /// </summary>
    bool _suggestOnlyHardCurrencyItems;

    void Awake()
    {
        // Init comes from the base class and runs before any call to ShowResultDefeatWindow.
        Init();
    }

    void Update()
    {
        // Releasing the Fire1 button while the window is ready clears _animateProgressBar. Each
        // call to ShowResultDefeatWindow sets the flag again, so a tap affects only the current
        // showing.
        if (Input.GetButtonUp("Fire1") && _ready && _animateProgressBar)
        {
            _animateProgressBar = false;
        }
    }
    
    public void ShowResultDefeatWindow(ResultDefeatData data)
    {
        // _ready is what lets Update react to input, and HideWindow clears it again.
        _ready = true;
        _animateProgressBar = true;

        // These reset the level-up flag and reward counts so that nothing from an earlier result
        // carries into Continue.
        _levelUp = false;
        _statsRewarded = 0;
        _hardCurrencyRewarded = 0;
        _playerProfile = data.Profile;

        // A new helper is created for each showing, and its completion is routed to
        // HandleBuyResult so the card and coin label update after a purchase.
        _buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.CombatResultLost);
        _buyHelper.EventBuyProcessCompleted = HandleBuyResult;  

        _scTotal = data.CurrentSc;
        _xpCurrent = data.CurrentXp;
        
        _suggestOnlyHardCurrencyItems = data.SuggestOnlyHardCurrencyItems;
        
        _defeatWindow = WindowManager.Instance.CreateWindow(_resultDefeatWindowPrefab);
        GameObject go;
        
        // Transform.Find returns null for a path that does not exist, so renaming a node in the
        // prefab makes the .gameObject access throw here.
        go = _defeatWindow.transform.Find("TitleAnchor/" + "TournamentResultTitlelabel").gameObject;
        go.GetComponent<SpriteText>().Text = _defeatTitleId;
        
        go = _defeatWindow.transform.Find("ConsolationPrizeLabel").gameObject;
        go.GetComponent<SpriteText>().Text = _consolationPrizeId;
        
        go = _defeatWindow.transform.Find("ConsolationPrizeLabel/" + "iconCoin" + "/" + "rewardCoinLabel").gameObject;
        SetupMultiplier(_defeatWindow.transform.Find("ConsolationPrizeLabel/" + "iconCoin" + "/" + "multiplier").gameObject, MultiplierSc);
        // Only slot 0 of the inherited reward arrays is used here. Its label starts at "+0", its
        // partial count at 0 and its target at the base reward, and the coroutines started below
        // count it up.
        _txtScReward[0] = go.GetComponent<SpriteText>();
        _txtScReward[0].Text = "+0";
        _scReward[0] = data.BaseScReward;
		_scPartial[0] = 0;

        go = _defeatWindow.transform.Find("ConsolationPrizeLabel/" + "iconXP" + "/" + "rewardXPLabel").gameObject;
        SetupMultiplier(_defeatWindow.transform.Find("ConsolationPrizeLabel/" + "iconXP" + "/" + "multiplier").gameObject, MultiplierXp);
        _txtXpReward[0] = go.GetComponent<SpriteText>();
        _txtXpReward[0].Text = "+0";
        _xpReward[0] = data.BaseXpReward;
		_xpPartial[0] = 0;
        
        go = _defeatWindow.transform.Find("coinLabel").gameObject;
        _txtTotalSc = go.GetComponent<SpriteText>();
        
        go = _defeatWindow.transform.Find("buttonMoreGamesAnchor/" + "buttonMoreGames" + "/" + "buttonMoreGamesLabel").gameObject;
        go.GetComponent<SpriteText>().Text = _moreGamesTextId;

        go = _defeatWindow.transform.Find("buttonMoreGamesAnchor/" + "buttonQuitTournament" + "/" + "buttonQuitTournamentLabel").gameObject;
        go.GetComponent<SpriteText>().Text = _quitTournamentTextId;
        
        go = _defeatWindow.transform.Find("buttonMoreGamesAnchor/" + "buttonRestartBattle" + "/" + "buttonRestartBattleLabel").gameObject;
        go.GetComponent<SpriteText>().Text = _restartBattleTextId;

        // Each button gets its tap handler now but stays disabled until EnableButtons, which keeps
        // taps from acting while the rewards are still animating.
        _moreGamesButton = _defeatWindow.transform.Find("buttonMoreGamesAnchor/" + "buttonMoreGames").GetComponent<UIButton>();
        _moreGamesButton.AddInputDelegate(MoreGames);
        _moreGamesButton.controlIsEnabled = false;
        
        _restartButton = _defeatWindow.transform.Find("buttonMoreGamesAnchor/" + "buttonRestartBattle").GetComponent<UIButton>();
        _restartButton.AddInputDelegate(ConfirmRestartBattle);
        _restartButton.controlIsEnabled = false;
        
        _continueButton = _defeatWindow.transform.Find("buttonBackAnchor/" + "buttonBack").GetComponent<UIButton>();
        _continueButton.AddInputDelegate(Continue);
        _continueButton.controlIsEnabled = false;

        _quitTournamentButton = _defeatWindow.transform.Find("buttonMoreGamesAnchor/" + "buttonQuitTournament").GetComponent<UIButton>();
        _quitTournamentButton.AddInputDelegate(ConfirmQuitTournament);
        _quitTournamentButton.controlIsEnabled = false;

        // This must run after _playerProfile and _suggestOnlyHardCurrencyItems are set, because
        // SearchSuggestedItem reads both.
        SetupSuggestedItem();

        SetupXpBar(_defeatWindow);
        
        StartCoroutine( AnimateXpBar(0, 1) );
        StartCoroutine( AnimateSoftCurrency(0, 1) );
    }
    
    void SetupSuggestedItem()
    {
        // The order matches the EquipType values Helmet 0, Armor 1, Shield 2 and Weapon 3, so
        // casting the enum gives the index. NONE (4) has no slot, which is why it takes the
        // generic branch below.
        string[] equipTextIds = new string[]{ _tipIncreaseHelmetTextId, _tipIncreaseArmorTextId, _tipIncreaseShieldTextId, _tipIncreaseWeaponTextId };
        
        _suggestedItem = null;
        
        _suggestedStore = SearchSuggestedItem();            
        if( _suggestedStore != null )
        {
            _suggestedItem = _suggestedStore.ItemData;
            
            // The card is placed under ItemCardAnchor at local zero, so the prefab layout decides
            // where it appears.
            _suggestedItemCard = Instantiate(_itemCardPrefab) as GameObject;
			Transform itemCardAnchorTransform = _defeatWindow.transform.Find("ItemCardAnchor");
            _suggestedItemCard.transform.parent = itemCardAnchorTransform;
            _suggestedItemCard.transform.localPosition = Vector3.zero;
            _itemCardController = _suggestedItemCard.GetComponent<ItemCardController>();
            _itemCardController.FillData( _suggestedStore, _playerProfile, false );            
            _itemCardController.StandaloneCard();
            // A buy tap and a not-enough-currency tap both end in _buyHelper.BuyItem.
            _itemCardController.EventBuy = BuySuggestedItem;
            _itemCardController.EventNotEnoughCurrency = NotEnoughCurrency;

            string tipText;
            // The "as" cast yields null for an item that is not equippable, GetEquipType returns
            // NONE for null, and the generic tip is shown.
            ItemEquippable.EquipType typeEquip = ItemEquippable.GetEquipType(_suggestedItem as ItemEquippable);
            if (typeEquip != ItemEquippable.EquipType.NONE)
            {
                tipText = LocaleManager.GetString(equipTextIds[(int)typeEquip]);
            }
            else
            {
                tipText = LocaleManager.GetString(_tipIncreaseGenericTextId);
            }
            _defeatWindow.transform.Find("TipLabel").GetComponent<SpriteText>().Text = tipText;
        }
    }
    
    /// <summary>
    /// Picks one equipment type at random and returns the first suggested store entry of that type
    /// that has a cost. It returns null when none qualifies, and in that case no card or tip is
    /// shown.
    /// </summary>
    public StoreData SearchSuggestedItem()
    {
        ItemEquippable.EquipType lowestType = ItemEquippable.EquipType.Helmet;
        ItemEquippable.EquipType highestType = ItemEquippable.EquipType.Weapon;
        // The int overload of Random.Range excludes its upper bound, so the +1 lets Weapon be
        // picked. The result is 0..3.
        ItemEquippable.EquipType type = (ItemEquippable.EquipType)UnityEngine.Random.Range((int)lowestType, (int)highestType + 1);

        System.Collections.ArrayList itemlist = new System.Collections.ArrayList();
        // Only the single type chosen above is searched. A type with no costed items leads to null
        // even if other types have some.
        ItemSugestionController.GetSpecialSuggestedItemOfType(ref itemlist, _playerProfile, type, false);
        
        StoreData store = null;

        for (int i = 0; i < itemlist.Count; i++)
        {
            store = itemlist[i] as StoreData;
            
            bool isSugestable = false;
            
            // In hard-only mode an entry costing hard 0 and soft 50 is rejected and one costing
            // hard 5 is accepted. Otherwise either currency above zero qualifies, and an entry
            // that costs nothing in both is always skipped.
            if (_suggestOnlyHardCurrencyItems)
            {
                isSugestable = store.BuyCost.HardCurrency > 0;
            }
            else
            {
                isSugestable = store.BuyCost.HardCurrency > 0 || store.BuyCost.SoftCurrency > 0;
            }
            
            if (isSugestable)
            {
                return store;
            }
        }

        return null;
    }
    
    void HideWindow()
    {
        // Stopping the coroutines first ends the XP and coin animations before their labels are
        // closed with the window.
        StopAllCoroutines();
        _ready = false;
        WindowManager.Instance.CloseAllWindows();
    }

    /// <summary>
    /// This turns on all four buttons that ShowResultDefeatWindow left disabled.
    /// </summary>
    protected override void EnableButtons()
    {
        _restartButton.controlIsEnabled = true;
        _continueButton.controlIsEnabled = true;
        _quitTournamentButton.controlIsEnabled = true;
        _moreGamesButton.controlIsEnabled = true;
    }
    
    void ConfirmRestartBattle(ref POINTER_INFO inf)
	{
		// A tap restarts at once; no popup is shown on this path.
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
            RestartBattle();
        }
    }
    
    void ConfirmQuitTournament(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
            // Confirm Quit Tournament
            PopupManager.Instance.ShowTwoButtonPopup(_confirmQuitTournamentPopUpTitleTextId,
                                                    _confirmQuitTournamentPopUpBodyTextId,
                                                    PopupManager.PopupType.Big,
                                                    _confirmQuitTournamentPopUpYesTextId,
                                                    "QuitTournament",
                                                    this,
                                                    _confirmQuitTournamentPopUpNoTextId);
        }
    }
    
    /// <summary>
    /// Nothing in this class calls it directly. Its name is the string given to the popup in
    /// ConfirmQuitTournament, so the two must be changed together.
    /// </summary>
    void QuitTournament()
    {
        LeaveToLeagueMenu();
    }
    
    void Continue(ref POINTER_INFO inf)
	{
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
            // _levelUp is false after ShowResultDefeatWindow and is only read here. When it is
            // true the level-up screen is shown in place of enemy selection.
            if (_levelUp)
            {
                HideWindow();
                ShowLevelUp(_level, _statsRewarded, _hardCurrencyRewarded);
            }
            else
            {
                GoToEnemySelection();
            }
        }
    }
    
    void GoToEnemySelection()
    {
        // With no subscriber nothing happens: the window stays open and its buttons stay active.
        if (EventGoToEnemySelection != null)
        {
            HideWindow();
            EventGoToEnemySelection();
        }
    }
    
    void RestartBattle()
    {
        // As with GoToEnemySelection, the window is only hidden when someone listens for the
        // restart.
        if( EventRestartBattle != null )
        {
            HideWindow();
            EventRestartBattle();
        }
    }
    
    void GoToLeagueMenu(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
            LeaveToLeagueMenu();
        }
    }
    
    void LeaveToLeagueMenu()
    {
        // Both events are required. With either one missing the window stays open, and otherwise
        // combat is ended before the league menu is requested.
        if (EventGoToLeagueMenu != null && EventEndCombat != null)
        {
            HideWindow();
            EventEndCombat(false, false, true);
            EventGoToLeagueMenu();
        }
    }
    
    void BuySuggestedItem(StoreData storeData)
    {
        if (storeData != null)
        {
            _buyHelper.BuyItem(storeData);
        }
    }
    
    void HandleBuyResult(StoreData storeData, BuyHelper.BuyResult result)
    {
        // After a successful purchase the restart button runs Continue in place of a restart. The
        // card is redrawn in its bought state and the coin label shows the new soft-currency
        // balance.
        if (result == BuyHelper.BuyResult.Success)
        {
            _restartButton.RemoveInputDelegate(ConfirmRestartBattle);
            _restartButton.AddInputDelegate(Continue);
            
            _itemCardController.FillDataSuccess(storeData, _playerProfile);
            _txtTotalSc.Text = _playerProfile.CurrentSoftCurrency.ToString();
        }
        else if (result == BuyHelper.BuyResult.SugestedItemSuccess)
        {
            // For this result only the coin label is refreshed; the card and the buttons are left
            // unchanged.
            _txtTotalSc.Text = _playerProfile.CurrentSoftCurrency.ToString();
        }
    }
    
    void NotEnoughCurrency (StoreData storeData, ItemCardController.CurrencyType currencyType, float needed)
    {
        // The currency type and the amount needed are ignored, and the item goes to the buy helper
        // just as in BuySuggestedItem, but without the null check.
        _buyHelper.BuyItem(storeData);
    }
}
