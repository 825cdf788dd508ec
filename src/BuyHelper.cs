/*
 * Runs one store purchase at a time for a screen, from request to outcome. BuyItem claims the
 * helper by storing the order in _storeData. BuyItemInternal then checks level and tags, and
 * either charges in-game currency (optionally after a confirmation popup) or starts the platform
 * billing chain: CanMakePaiments, RequestProductData, PurchaseProduct, then the success or fail
 * callback. Every path ends in BuySuccessed or BuyFailed, which report through
 * EventBuyProcessCompleted and clear _storeData so the next order can start. When the player is
 * short of currency and a covering currency pack exists, the order is swapped for that pack and
 * the pack is bought instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuyHelper {
    /// <summary>
    /// A single delegate, not an event list, so assigning it replaces any earlier listener. It
    /// fires once per finished order with the item that ended the order and its result. A rejected
    /// concurrent order gets the rejected item, while the running order carries on.
    /// </summary>
    public Action <StoreData, BuyResult> EventBuyProcessCompleted;
    
    /// <summary>
    /// Passed unchanged with every reported outcome, so results can be told apart by the screen the
    /// purchase started on.
    /// </summary>
    public enum ScreenID {
        Store,
        CombatResultWin,
        CombatResultLost,
        MiniStore,
        LeagueMenu,
        PlayerStats,
        PrestitialPopup,
        DetailPopup
    }
    
    /// <summary>
    /// Outcomes handed to EventBuyProcessCompleted. The Sugested values apply when the original
    /// item was replaced by a currency pack. The FailedIAP values come from the billing callbacks
    /// through RemotePurchaseFail.
    /// </summary>
    public enum BuyResult {
        Success,
        SugestedItemSuccess,
        FailedMinimumLevel,
        FailedRequiredTags,
        FailedExcludedTags, 
        FailedCostSoftCurrency,
        FailedCostHardCurrency,
        FailedCancel,
        FailedSugestedItemCancel,
        FailedIAP,
        FailedIAPCancelled,
        FailedIAPNotSupport,
        FailedIAPNoNetwork,
        FailedIAPTimeout,
        FailedAnotherOrderInProgress}
        
    public ScreenID _screenId;
    
    private PlayerProfile _playerProfile;
    /// <summary>
    /// The order in progress; while it is non-null, BuyItem rejects new orders. BuyItem sets it,
    /// suggestion mode swaps it for a currency pack, and it is set back to null whenever an order
    /// finishes.
    /// </summary>
    private StoreData _storeData;
    /// <summary>
    /// Candidate currency packs that FindPackNeeded searches when the player cannot afford an item.
    /// </summary>
    private IEnumerable<StoreData> _currencyItemList;
    private string _buyConfirmationTextId;
    private string _buyConfirmationTitleTextId;
    private string _buyConfirmationGenericTextId;
    private string _remotePurchaseSuccessfulTextId;
    private string _remotePurchaseSuccessfulTitleTextId;
    private string _remotePurchaseFailTextId;
    private string _remotePurchaseFailTitleTextId;
    private string _softCurrencyNeededTextId;
    private string _hardCurrencyNeededTextId;
    private string _softCurrencySugestionTextId;
    private string _hardCurrencySugestionTextId;
    private string _yes;
    private string _no;
    /// <summary>
    /// Set once the current order has been replaced by a suggested pack, so BuySuccessed reports
    /// SugestedItemSuccess. It is reset at the start of every BuyItemInternal.
    /// </summary>
    private bool _sugested;
    
    public BuyHelper(ScreenID screenId, PlayerProfile playerProfile, IEnumerable<StoreData> storeDataList, 
        string buyConfirmationTextId, string buyConfirmationGenericTextId, string buyConfirmationTitleTextId, 
        string remotePurchaseSuccessfulTextId, string remotePurchaseSuccessfulTitleTextId, 
        string remotePurchaseFailTextId, string remotePurchaseFailTitleTextId, 
        string softCurrencyNeededTextId, string hardCurrencyNeededTextId,
        string softCurrencySugestionTextId, string hardCurrencySugestionTextId,
        string yes, string no,
        float infoPopupTime) 
        {
        _screenId = screenId;
        _playerProfile = playerProfile;
        _buyConfirmationTextId = buyConfirmationTextId;
        _buyConfirmationGenericTextId = buyConfirmationGenericTextId;
        _buyConfirmationTitleTextId = buyConfirmationTitleTextId;
        _remotePurchaseSuccessfulTextId = remotePurchaseSuccessfulTextId;
        _remotePurchaseSuccessfulTitleTextId = remotePurchaseSuccessfulTitleTextId;
        _remotePurchaseFailTextId = remotePurchaseFailTextId;
        _remotePurchaseFailTitleTextId = remotePurchaseFailTitleTextId;
        _softCurrencyNeededTextId = softCurrencyNeededTextId;
        _hardCurrencyNeededTextId = hardCurrencyNeededTextId;
        _softCurrencySugestionTextId = softCurrencySugestionTextId;
        _hardCurrencySugestionTextId = hardCurrencySugestionTextId;
        _yes = yes;
        _no = no;
        _currencyItemList = storeDataList;
        // Claims the billing callbacks straight away, so the most recently created helper receives
        // them even before it starts a payment.
        ListenToRemotePurchase();
    }

    /// <summary>
    /// The billing callbacks go to one helper at a time: the newest one, until another asks for a
    /// payment.
    /// </summary>
    private void ListenToRemotePurchase()
    {
        RemotePurchase.Instance.EventPurchaseSucessfull = RemotePurchaseSucessfull;
        RemotePurchase.Instance.EventPurchaseFail = RemotePurchaseFail;
        RemotePurchase.Instance.EventProductDataReceived = RemoteProductDataReceived;
        RemotePurchase.Instance.EventProductDataFail = RemoteProductDataFail;
        RemotePurchase.Instance.EventCanMakePaiments = RemoteCanMakePaiments;
    }
    
    /// <summary>
    /// Returns every failing check combined with bitwise OR, so one call can carry several failures
    /// and a caller tests each flag. Example: level 3 against a minimum of 5, while holding an
    /// excluded tag, yields FailedMinimumLevel | FailedExcludedTags.
    /// </summary>
    public Requirement.CheckResult CheckRequirements(Requirement req)
    {
        Requirement.CheckResult result = Requirement.CheckResult.Success;
        if(req.MinimumLevel > _playerProfile.CurrentLevel)
        {
            result |= Requirement.CheckResult.FailedMinimumLevel;
        }
        // Only the tag keys matter here. An empty RequiredTags set always passes the superset
        // test, and an empty ExcludedTags set never overlaps.
        HashSet<string> tags = new HashSet<string>(_playerProfile.Tags.Keys);
        if(!tags.IsSupersetOf(req.RequiredTags))
        {
            result |= Requirement.CheckResult.FailedRequiredTags;
        }
        if(tags.Overlaps(req.ExcludedTags))
        {
            result |= Requirement.CheckResult.FailedExcludedTags;
        }
        return result;
    }
    
    /// <summary>
    /// Uses the same flag style as CheckRequirements. A cost of zero or less never fails its
    /// currency. Example: hard cost 0 and soft cost 50 against a soft balance of 30 sets only
    /// FailedSoftCurrency.
    /// </summary>
    public Cost.CheckResult CheckCost(Cost cost)
    {
        Cost.CheckResult result = Cost.CheckResult.Success;
        if(cost.HardCurrency > 0 
            && cost.HardCurrency > _playerProfile.CurrentHardCurrency)
        {
            result |= Cost.CheckResult.FailedHardCurrency;
        }
        if(cost.SoftCurrency > 0 
            && cost.SoftCurrency > _playerProfile.CurrentSoftCurrency)
        {
            result |= Cost.CheckResult.FailedSoftCurrency;
        }
        return result;
    }
    
    public void BuyItem(StoreData storeData)
    {
        BuyItem(storeData, false);
    }
    
    /// <summary>
    /// Passing true for externalConfirmation skips the built-in confirmation popup, for callers
    /// that have already asked the player.
    /// </summary>
    public void BuyItem(StoreData storeData, bool externalConfirmation)
    {
        // Only one order runs at a time. A second call while _storeData is set is answered at once
        // with FailedAnotherOrderInProgress and leaves the running order untouched.
        if(_storeData == null)
        {
            _storeData = storeData;
            BuyItemInternal(externalConfirmation);
        }
        else
        {
            if(EventBuyProcessCompleted != null)
            {
                EventBuyProcessCompleted(storeData, BuyResult.FailedAnotherOrderInProgress);
            }
            FlurryManager.Instance.BuyProcessCompleted(storeData, BuyResult.FailedAnotherOrderInProgress, _screenId);
        }
    }
    
    /// <summary>
    /// Requirement failures are reported one at a time in a fixed priority: level, then required
    /// tags, then excluded tags. A player who fails several checks sees only the first.
    /// </summary>
    private void BuyItemInternal(bool externalConfirmation)
    {
        _sugested = false;
        Requirement.CheckResult reqError = CheckRequirements(_storeData.Requirement);
        if(reqError != Requirement.CheckResult.Success)
        {
            if((reqError & Requirement.CheckResult.FailedMinimumLevel) != 0)
            {
                BuyFailed(BuyResult.FailedMinimumLevel);
                return;
            }
            if((reqError & Requirement.CheckResult.FailedRequiredTags) != 0)
            {
                BuyFailed(BuyResult.FailedRequiredTags);
                return;
            }
            if((reqError & Requirement.CheckResult.FailedExcludedTags) != 0)
            {
                BuyFailed(BuyResult.FailedExcludedTags);
                return;
            }
        }
        
        // Items with a valid IAP cost skip the currency check and the confirmation popup; payment
        // and confirmation are left to the platform store.
        if(_storeData.IapCost.IsValid())
        {
            ProcessRemotePurchase();
        }
        else
        {
            // Hard currency is tested before soft, so an item the player cannot afford in either
            // currency reports FailedCostHardCurrency, and BuyFailed then suggests a hard-currency
            // pack.
            Cost.CheckResult costError = CheckCost(_storeData.BuyCost);
            if((costError & Cost.CheckResult.FailedHardCurrency) != 0)
            {
                BuyFailed(BuyResult.FailedCostHardCurrency);
                return;
            }
            if((costError & Cost.CheckResult.FailedSoftCurrency) != 0)
            {
                BuyFailed(BuyResult.FailedCostSoftCurrency);
                return;
            }
            // One-time consumables never ask for confirmation. The handlers are subscribed before
            // the popup is shown, and each handler removes both, so the shared popup events do not
            // reach this helper again on later popups.
            if(SettingsManager.Instance.BuyingConfirmation && !externalConfirmation && !_storeData.OneTimeConsumable)
            {
                PopupManager.Instance.EventPopupConfirmed += PopupConfirmed;
                PopupManager.Instance.EventPopupNotConfirmed += PopupNotConfirmed;
                // Without ItemData there is no item name to insert, so the generic text is shown
                // instead of the formatted one.
                if(_storeData.ItemData != null)
                {
                    PopupManager.Instance.ShowConfirmationPopup(
                        _buyConfirmationTitleTextId,
                        string.Format(LocaleManager.GetString(_buyConfirmationTextId), LocaleManager.GetString(_storeData.ItemData.Name)),
                        PopupManager.PopupType.Small,
                        _yes,
                        _no);
                }
                else
                {
                    PopupManager.Instance.ShowConfirmationPopup(
                        _buyConfirmationTitleTextId,
                        _buyConfirmationGenericTextId,
                        PopupManager.PopupType.Small,
                        _yes,
                        _no);
                }
            }
            else
            {
                BuySuccessed();
            }
        }
    }
    
    /// <summary>
    /// Asks the player whether to buy the currency pack now held in _storeData. The message
    /// contains needed, which is the shortfall, and the pack's name. Confirming leads to
    /// ProcessRemotePurchase; declining ends the order with FailedSugestedItemCancel.
    /// </summary>
    private void StartSugestionMode(BuyResult result, int needed)
    {
        FlurryManager.Instance.BuyStartSuggestionMode();
        _sugested = true;
        string message = string.Empty;
        if(result == BuyResult.FailedCostSoftCurrency)
        {
            message = string.Format(LocaleManager.GetString(_softCurrencySugestionTextId), needed, LocaleManager.GetString(_storeData.ItemData.Name));
        }
        else
        {
            message = string.Format(LocaleManager.GetString(_hardCurrencySugestionTextId), needed, LocaleManager.GetString(_storeData.ItemData.Name));
        }
        PopupManager.Instance.EventPopupConfirmed += SugestionPopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed += SugestionPopupNotConfirmed;
        PopupManager.Instance.ShowConfirmationPopup(
                _buyConfirmationTitleTextId,
                message,
                PopupManager.PopupType.Small,
                _yes,
                _no);
    }
    
    private void PopupClosed(PopupManager.PopupType type)
    {
        if(type == PopupManager.PopupType.Info)
        {
            PopupManager.Instance.EventPopupClosed -= PopupClosed;
            ProcessRemotePurchase();
        }
    }
    
    /// <summary>
    /// Confirmation and refusal both unsubscribe the pair of handlers first, so only one of them
    /// runs per popup.
    /// </summary>
    private void SugestionPopupConfirmed()
    {
        PopupManager.Instance.EventPopupConfirmed -= SugestionPopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed -= SugestionPopupNotConfirmed;
        ProcessRemotePurchase();
    }
    
    private void SugestionPopupNotConfirmed()
    {
        PopupManager.Instance.EventPopupConfirmed -= SugestionPopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed -= SugestionPopupNotConfirmed;
        BuyFailed(BuyResult.FailedSugestedItemCancel);
    }
    
    /// <summary>
    /// The ordinary confirmation pair: confirming grants the item and charges the currency through
    /// BuySuccessed.
    /// </summary>
    private void PopupConfirmed()
    {
        PopupManager.Instance.EventPopupConfirmed -= PopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed -= PopupNotConfirmed;
        BuySuccessed();
    }
    
    private void PopupNotConfirmed()
    {
        PopupManager.Instance.EventPopupConfirmed -= PopupConfirmed;
        PopupManager.Instance.EventPopupNotConfirmed -= PopupNotConfirmed;
        BuyFailed(BuyResult.FailedCancel);
    }
    
    /// <summary>
    /// On iPhone and Android this starts the billing chain. The loading popup stays up until
    /// BuySuccessed or BuyFailed closes it, and the callbacks are claimed again in case a newer
    /// helper took them. On any other platform the item is granted straight away through
    /// BuySuccessed, with no store request.
    /// </summary>
    private void ProcessRemotePurchase()
    {
        if((Application.platform == RuntimePlatform.IPhonePlayer) ||
            (Application.platform == RuntimePlatform.Android))
        {
            PopupManager.Instance.ShowLoadingPopup();
            ListenToRemotePurchase();
            RemotePurchase.Instance.CanMakePaiments();
        }
        else
        {
            BuySuccessed();
        }
    }
    
    /// <summary>
    /// Picks the smallest suggested currency pack sold by IAP that alone covers the shortfall in
    /// the failed currency. Example: needing 150 soft currency with packs of 100, 200 and 500 keeps
    /// 200 and 500 and returns 200. On a tie the earlier pack wins because the comparison is
    /// strict. Returns null when no pack is big enough.
    /// </summary>
    private StoreData FindPackNeeded(BuyResult result, float needed)
    {
        List<StoreData> _list = new List<StoreData>();
        foreach(StoreData item in _currencyItemList)
        {
            if(ItemData.GetItemType(item.ItemData) == ItemData.ItemType.Currency && 
                item.IapCost.IsValid() && item.SugestedItem)
            {
                ItemCurrency currency = (ItemCurrency)item.ItemData;
                float value = 0;
                if(result == BuyResult.FailedCostSoftCurrency)
                {
                    value = currency.SoftCurrency;
                }
                else
                {
                    value = currency.HardCurrency;
                }
                if(value >= needed)
                {
                    _list.Add(item);
                }
            }
        }
        float maxoffer = float.MaxValue;
        StoreData selected = null;
        foreach(StoreData item in _list)
        {
            ItemCurrency currency = (ItemCurrency)item.ItemData;
            float value = 0;
            if(result == BuyResult.FailedCostSoftCurrency)
            {
                value = currency.SoftCurrency;
            }
            else
            {
                value = currency.HardCurrency;
            }
            if(value < maxoffer)
            {
                maxoffer = value;
                selected = item;
            }
        }
        return selected;
    }
    
    /// <summary>
    /// Grants the current order and reports success. It is public, so it can be called from outside
    /// as well as from the popup and billing paths, and it needs _storeData to be set.
    /// </summary>
    public void BuySuccessed()
    {        
        // Only in-game currency items are charged here; IAP items were paid through the store. The
        // cost is recorded against the item id, or against the store id when there is no item.
        if(!_storeData.IapCost.IsValid())
        {
            _playerProfile.ApplyCost(_storeData.BuyCost, _storeData.ItemData == null ? _storeData.Id : _storeData.ItemData.Id);
        }
        
        if(_storeData.ItemData != null)
        {
            // Each item type changes the profile in its own way. Equippables are added and
            // equipped; stats modifiers add points and may also respec.
            switch(ItemData.GetItemType(_storeData.ItemData))
            {
                case ItemData.ItemType.Equippable:
                    _playerProfile.AddItem(_storeData);
                    _playerProfile.EquipItem((ItemEquippable)_storeData.ItemData);
                    break;
                case ItemData.ItemType.StatsModifier:
                    ItemStatsModifier statMod = (ItemStatsModifier)_storeData.ItemData;
                    _playerProfile.AddPointsStamina(statMod.Stamina);
                    _playerProfile.AddPointsHP(statMod.HitPoints);
                    _playerProfile.AddPointsAttack(statMod.Attack);
                    _playerProfile.AddPointsStatPoints(statMod.SkillPoints);
                    if(statMod.RespecPoints)
                    {
                        _playerProfile.RespecStatPoints();
                    }
                    break;
                case ItemData.ItemType.Potion:
                    _playerProfile.AddItem(_storeData);
                    break;
                case ItemData.ItemType.Currency:
                    ItemCurrency currency = (ItemCurrency)_storeData.ItemData;
                    _playerProfile.AddSoftCurrency(currency.SoftCurrency);
                    // A single currency item passes its lowercased, trimmed Android IAP id along
                    // with the hard currency. Currency inside a set is added without an id.
                    _playerProfile.AddHardCurrency(currency.HardCurrency, _storeData.IapCost.IapIdAndroid.ToLower().Trim());
                    // One-time consumables are also added to the inventory as a store entry, on
                    // top of their content.
                    if(_storeData.OneTimeConsumable)
                    {
                        FlurryManager.Instance.GiftRedeemed( _storeData.ItemData.name + " - " + _storeData.ItemData.Id);
                        _playerProfile.AddItem(_storeData);
                    }
                    break;
                case ItemData.ItemType.Subscription:
                    ItemSubscription subscription = (ItemSubscription)_storeData.ItemData;
                    _playerProfile.Subscribe(subscription.SubscriptionID);
					FlurryManager.Instance.LogEventWithParameters("SUBSCRIPTION_PURCHASED", new Dictionary<string,string>{{"type", _storeData.IapCost.IapIdAndroid}}, false);
					TapjoyAndroid.actionComplete("YOUR_TAPJOY_ACTION_ID");
                    break;
                case ItemData.ItemType.Set:
                    ItemSet itemSet = (ItemSet)_storeData.ItemData;
                    // Each element of a set is applied by its type, like the single items above.
                    // Elements of any other type add nothing.
                    foreach(ItemData item in itemSet.Elements)
                    {
                        if(ItemData.GetItemType(item) == ItemData.ItemType.Equippable)
                        {
                            _playerProfile.AddItem(item);
                            _playerProfile.EquipItem((ItemEquippable)item);
                        }
                        if(ItemData.GetItemType(item) == ItemData.ItemType.Potion)
                        {
                            _playerProfile.AddItem(item);
                        }
                        if(ItemData.GetItemType(item) == ItemData.ItemType.Currency)
                        {
                            ItemCurrency itemCurrency = (ItemCurrency)item;
                            _playerProfile.AddSoftCurrency(itemCurrency.SoftCurrency);
                            _playerProfile.AddHardCurrency(itemCurrency.HardCurrency);
                        }
                        if(ItemData.GetItemType(item) == ItemData.ItemType.StatsModifier)
                        {
                            ItemStatsModifier statModifier = (ItemStatsModifier)item;
                            _playerProfile.AddPointsStamina(statModifier.Stamina);
                            _playerProfile.AddPointsHP(statModifier.HitPoints);
                            _playerProfile.AddPointsAttack(statModifier.Attack);
                            _playerProfile.AddPointsStatPoints(statModifier.SkillPoints);
                            if(statModifier.RespecPoints)
                            {
                                _playerProfile.RespecStatPoints();
                            }
                        }
                    }
                    if(_storeData.OneTimeConsumable)
                    {
                        _playerProfile.AddItem(_storeData);
                    }
                    break;
            }
        }
        // For IAP orders on a device, the loading popup from ProcessRemotePurchase is closed and
        // the store transactions are ended before the success popup appears. On other platforms
        // only the popup is shown.
        if(_storeData.IapCost.IsValid())
        {
            if((Application.platform == RuntimePlatform.IPhonePlayer) ||
                (Application.platform == RuntimePlatform.Android))
            {
                PopupManager.Instance.ClosePopup();
                RemotePurchase.Instance.EndTransactions();
            }
            PopupManager.Instance.ShowSimplePopup(_remotePurchaseSuccessfulTitleTextId, _remotePurchaseSuccessfulTextId, PopupManager.PopupType.Small);
        }
        
        // When a suggestion was bought, the completion event receives the pack, not the original
        // item. _storeData is cleared only after reporting, so the helper then accepts new orders.
        if(_sugested)
        {
            if(EventBuyProcessCompleted != null)
            {
                EventBuyProcessCompleted(_storeData, BuyResult.SugestedItemSuccess);
            }
            FlurryManager.Instance.BuyProcessCompleted(_storeData, BuyResult.SugestedItemSuccess, _screenId);
            _storeData = null;
        }
        else
        {
            if(EventBuyProcessCompleted != null)
            {
                EventBuyProcessCompleted(_storeData, BuyResult.Success);
            }
            FlurryManager.Instance.BuyProcessCompleted(_storeData, BuyResult.Success, _screenId);
            _storeData = null;
        }
        
        // Saves at once so granted items and spent currency are stored immediately. The null check
        // lets this run when no GameManager exists.
        if(GameManager.Instance != null)
        {
            GameManager.Instance.SaveImmediately();
        }
    }
    
    /// <summary>
    /// Ends the order with a failure, except for a currency shortfall that some pack covers. In
    /// that case the order continues in suggestion mode and _storeData stays set.
    /// </summary>
    public void BuyFailed(BuyResult result)
    {
        if(_storeData != null)
        {
            FlurryManager.Instance.BuyFailed(_storeData, result, _screenId);
        }
        if(result == BuyResult.FailedCostSoftCurrency)
        {
            // Example: a cost of 300 soft with a balance of 120 gives needed = 180. That is the
            // amount the pack must cover and the number shown to the player.
            int needed = _storeData.BuyCost.SoftCurrency - _playerProfile.CurrentSoftCurrency;
            StoreData pack = FindPackNeeded(result, needed);
            if(pack != null)
            {
                _storeData = pack;
                StartSugestionMode(result, needed);
            }
            else
            {
                // No pack covers the gap, so the player is told how much is missing and the order
                // ends.
                PopupManager.Instance.ShowSimplePopup(_remotePurchaseFailTitleTextId, string.Format(LocaleManager.GetString(_softCurrencyNeededTextId), needed), PopupManager.PopupType.Small);
                if(EventBuyProcessCompleted != null)
                {
                    EventBuyProcessCompleted(_storeData, result);
                }
                FlurryManager.Instance.BuyProcessCompleted(_storeData, result, _screenId);
                _storeData = null;
            }
        }
        else if(result == BuyResult.FailedCostHardCurrency)
        {
            int needed = _storeData.BuyCost.HardCurrency - _playerProfile.CurrentHardCurrency;
            StoreData pack = FindPackNeeded(result, needed);
            if(pack != null)
            {
                _storeData = pack;
                StartSugestionMode(result, needed);
            }
            else
            {
                PopupManager.Instance.ShowSimplePopup(_remotePurchaseFailTitleTextId, string.Format(LocaleManager.GetString(_hardCurrencyNeededTextId), needed), PopupManager.PopupType.Small);
                if(EventBuyProcessCompleted != null)
                {
                    EventBuyProcessCompleted(_storeData, result);
                }
                if(_storeData != null)
                {
                    FlurryManager.Instance.BuyProcessCompleted(_storeData, result, _screenId);
                }
                _storeData = null;
            }
        }
        else
        {
            // Store failures close the loading popup if an order was running, and end the store
            // transactions. A cancellation shows no popup because the player chose it; every other
            // code gets its own message.
            if(result == BuyResult.FailedIAP  || 
               result == BuyResult.FailedIAPCancelled || 
               result == BuyResult.FailedIAPNotSupport || 
               result == BuyResult.FailedIAPNoNetwork ||
               result == BuyResult.FailedIAPTimeout)
            {
                if(_storeData != null)
                {
                    PopupManager.Instance.ClosePopup();
                }
                RemotePurchase.Instance.EndTransactions();
                if(result == BuyResult.FailedIAPNotSupport)
                {
                    PopupManager.Instance.ShowSimplePopup("NotSupport", "ShopNotAvailable", PopupManager.PopupType.Small);
                }
                else if(result == BuyResult.FailedIAPNoNetwork)
                {
                    PopupManager.Instance.ShowSimplePopup("NoNetwork", "UnableConnect", PopupManager.PopupType.Small);
                }
                else if(result == BuyResult.FailedIAPTimeout)
                {
                    PopupManager.Instance.ShowSimplePopup("TimeOut", "PurchaseTimeOut", PopupManager.PopupType.Small);
                }
                else if(result != BuyResult.FailedIAPCancelled)
                {
                    PopupManager.Instance.ShowSimplePopup(_remotePurchaseFailTitleTextId, _remotePurchaseFailTextId, PopupManager.PopupType.Small);
                }
            }
            // Runs for every remaining failure, including requirement and cancel results. The
            // event receives null when no order was set.
            if(EventBuyProcessCompleted != null)
            {
                EventBuyProcessCompleted(_storeData, result);
            }
            if(_storeData != null)
            {
                FlurryManager.Instance.BuyProcessCompleted(_storeData, result, _screenId);
            }
            _storeData = null;
        }
    }
    
    /// <summary>
    /// A store entry can be sold only if it has ItemData and the player holds at least one. Entries
    /// without ItemData are never sellable.
    /// </summary>
    public bool CanSellItem(StoreData storeData)
    {
        if(storeData.ItemData != null)
        {
            if(_playerProfile.PlayerInventory.GetItemAmount(storeData.ItemData) <= 0)
            {
                return false;
            }
        }
        else
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Repeats the CanSellItem checks, then removes the entry through the profile. Returns whether
    /// the sale went ahead.
    /// </summary>
    public bool SellItem(StoreData storeData)
    {
        if(storeData.ItemData != null)
        {
            if(_playerProfile.PlayerInventory.GetItemAmount(storeData.ItemData) <= 0)
            {
                return false;
            }
        }
        else
        {
            return false;
        }
        _playerProfile.RemoveItem(storeData, true);
        return true;
    }
    
    // remote purchase callbacks
    
    void RemotePurchaseSucessfull(string productId, int quantity)
    {
        Debug.Log("RemotePurchaseSucessfull " + productId);
        Debug.Log("store data:" + _storeData);
        // Rebuilds the product id the store should report for the current order. On iOS this is
        // the IapId as is. On Android it is the lowercased id with a language suffix, or, for ids
        // ending in monthly, with a language tag inserted after gladiator. A match, or a reported
        // id plus .monthly, grants the order; a mismatch, or no order at all, hands the id to
        // GameManager.HandleAsyncIAP.
        if(_storeData != null)
        {
            string iap = string.Empty;
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				iap = _storeData.IapCost.IapId;
			}
			else if(Application.platform == RuntimePlatform.Android)
			{
				iap = _storeData.IapCost.IapIdAndroid.ToLower().Trim();
                if(!iap.EndsWith("monthly"))
                {
                    if(GameVersion.curLanguage == GameVersion.Language.Japanese)
                    {
				        iap = iap + "_ja";
                    }
                    else if(GameVersion.curLanguage == GameVersion.Language.Korean)
                    {
                        iap = iap + "_ko";
                    }
                    else
                    {
                        iap = iap + "_cn";
                    }
                }
                else
                {
                    if(GameVersion.curLanguage == GameVersion.Language.Japanese)
                    {
                        iap = iap.Replace("gladiator","gladiator_ja");
                    }
                    else if(GameVersion.curLanguage == GameVersion.Language.Korean)
                    {
                        iap = iap.Replace("gladiator","gladiator_ko");
                    }
                    else
                    {
                        iap = iap.Replace("gladiator","gladiator_cn");
                    }
                }
			}
            
            if(iap == productId || iap == (productId+".monthly"))
            {
                BuySuccessed();
            }
            else
            {
                GameManager.Instance.HandleAsyncIAP(productId);
            }
        }
        else
        {
            GameManager.Instance.HandleAsyncIAP(productId);
        }
    }
    
    void RemotePurchaseFail(string error)
    {
        FlurryManager.Instance.BuyIapFailedError(error);
        // Known error strings map to specific results. Anything else, including the product data
        // errors raised below, becomes FailedIAP.
        if("purchase.cancelled" == error)
        {
            BuyFailed(BuyResult.FailedIAPCancelled);
        }
        else if("purchase.timeout" == error)
        {
            BuyFailed(BuyResult.FailedIAPTimeout);
        }
        else if("paiment.supported.no" == error)
        {
            BuyFailed(BuyResult.FailedIAPNotSupport);
        }
        else if("purchase.nonetwork" == error)
        {
            BuyFailed(BuyResult.FailedIAPNoNetwork);
        }
        else
        {
            BuyFailed(BuyResult.FailedIAP);
        }
    }
    
    void RemoteProductDataReceived(List<RemotePurchase.ProductData> list)
    {
        // An empty product list counts as a failure and ends as FailedIAP. Otherwise only the
        // first product is bought, with a quantity of 1.
        if(list.Count == 0)
        {
            RemotePurchaseFail("request.datalist.invalidIdentifier");
        }
        else
        {
            RemotePurchase.ProductData data = list[0];
            FlurryManager.Instance.OpenIAPBuyPopup(_storeData, data.CurrencySymbol + " " + data.Price);
            Debug.Log("product data sucessfull retrived. purchasing: " + data.Identifier + " " + data.Title + " " + data.Price);
            RemotePurchase.Instance.PurchaseProduct(data.Identifier, 1);
        }
    }
    
    void RemoteProductDataFail(string error)
    {
        RemotePurchaseFail("request.datalist.fail");
    }
    
    /// <summary>
    /// Second step of the billing chain. When payments are possible, it requests product data for
    /// the platform id of _storeData, which leads on to RemoteProductDataReceived; otherwise the
    /// order fails with FailedIAPNotSupport.
    /// </summary>
    void RemoteCanMakePaiments(bool supported)
    {
        if(supported)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                RemotePurchase.Instance.RequestProductData(_storeData.IapCost.IapId);
            }
            else if(Application.platform == RuntimePlatform.Android)
            {
                // Non-monthly Android ids get the language suffix; monthly ids get the
                // gladiator_cn form.
                string iap = _storeData.IapCost.IapIdAndroid.ToLower().Trim();
                if(!iap.EndsWith("monthly"))
                {
                    if(GameVersion.curLanguage == GameVersion.Language.Japanese)
                    {
				        iap = iap + "_ja";
                    }
                    else if(GameVersion.curLanguage == GameVersion.Language.Korean)
                    {
                        iap = iap + "_ko";
                    }
                    else
                    {
                        iap = iap + "_cn";
                    }
                }
                else
                {
					iap = iap.Replace("gladiator","gladiator_cn");
				}
                RemotePurchase.Instance.RequestProductData(iap);
            }
        }
        else
        {
            RemotePurchaseFail("paiment.supported.no");
        }
    }    
}
