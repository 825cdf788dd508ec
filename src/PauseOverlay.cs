/*
 * Runs an in-battle pause overlay that combines restart, surrender, quit-tournament and settings
 * buttons with a scrolling mini store of suggested items. SetPlayerProfile stores the profile and
 * builds the suggestion list, and Awake then sizes the page list from it. The list fills each card
 * through FillCardData, whose buy callbacks go to the BuyHelper; the helper reports back through
 * BuyResult, which shows popups, raises inventory events and refreshes cards and currency labels.
 * The action buttons open confirmation popups whose OK handlers are passed by method name together
 * with this component, and each handler blocks purchases before raising the matching outward
 * event.
 */
using System;
using System.Collections;
using UnityEngine;

public class PauseOverlay : MonoBehaviour
{
    /// <summary>
    /// Each of these four objects needs a UIButton component, because Awake reads it and adds a
    /// delegate with no null check.
    /// </summary>
    public GameObject _restartObject;
    public GameObject _surrenderObject;
    public GameObject _quitTournamentObject;
    public GameObject _settingsObject;
    /// <summary>
    /// Optional labels: FillCurrencyValues skips a null one and expects a SpriteText on any that is
    /// set.
    /// </summary>
    public GameObject _softCurrencyLabel;
    public GameObject _hardCurrencyLabel;

    /// <summary>
    /// Text ids for the title and bodies of the confirmation popups opened by the tap handlers.
    /// </summary>
    [TextId]
    public string _warningTextId;
    [TextId]
    public string _restartWarningTextId;
    [TextId]
    public string _surrenderWarningTextId;
    [TextId]
    public string _quitWarningTextId;

    /// <summary>
    /// Text ids used by BuyResult for the purchase outcome popups.
    /// </summary>
    [TextId]
    public string _remotePurchaseSuccessfulTitleTextId;
    [TextId]
    public string _remoteRestartBattleTextId;
    [TextId]
    public string _remotePurchaseSuccessfulTextId;
    [TextId]
    public string _remotePotionPurchaseSuccessfulTextId;
    [TextId]
    public string _remotePurchaseFailTitleTextId;
    [TextId]
    public string _remotePurchaseFailTextId;

    public GameObject _optionsObject;

    public bool Pause
    {
        get { return _pause; }
        set { _pause = value; }
    }

    public UIPageScrollList _UIList;
    
	/// <summary>
	/// Update shows and hides the renderers of these arrows from the list's scroll position.
	/// </summary>
	public GameObject _righArrow;
	public GameObject _leftArrow;
			
	private UIButton _restartButton;
    private UIButton _surrenderButton;
    private UIButton _quitTournamentButton;
    private UIButton _settingsButton;
	
    /// <summary>
    /// Created and filled by InitMiniStore; FillCardData indexes it by list position, so its order
    /// is the card order.
    /// </summary>
    private ArrayList _suggestedItens = null;

    /// <summary>
    /// EventRestart, EventCombatEnd and EventUpdateInventory are invoked without a null check, so
    /// they must be assigned before the paths that raise them run.
    /// </summary>
    public Action EventRestart;
    public Action EventGoToLeagueMenu;
    public Action EventSettings;
    public Action<ItemPotion> EventUpdateInventory;
    public Action EventUpdatePotionImages;
    public Action EventSurrender;
    /// <summary>
    /// Surrender raises this with (false, false, false) and quitting the tournament with (false,
    /// false, true).
    /// </summary>
    public Action<bool, bool, bool> EventCombatEnd;

    public bool IsEnabled { get; private set; }

    /// <summary>
    /// Card index driven by the arrow keys, clamped into 0..Count-1 before each scroll.
    /// </summary>
    public int _itemSelectedIndex;
    private BuyHelper _buyHelper;
    private PlayerProfile _mainPlayerProfile;

    /// <summary>
    /// Set by DisableAllButtons and cleared by EnableAllButtons; while it is true, BuyItem ignores
    /// buy requests from cards.
    /// </summary>
    private bool _blockPurchase;
    private bool _pause;

    void Awake()
    {
        _restartButton = _restartObject.GetComponent<UIButton>();
        _restartButton.AddInputDelegate(OnRestart);        
        _surrenderButton = _surrenderObject.GetComponent<UIButton>();
        _surrenderButton.AddInputDelegate(OnSurrender);
        _quitTournamentButton = _quitTournamentObject.GetComponent<UIButton>();
        _quitTournamentButton.AddInputDelegate(OnQuitTournament);
        _settingsButton = _settingsObject.GetComponent<UIButton>();
        _settingsButton.AddInputDelegate(OnSettings);

        // The fill and free callbacks are assigned before Init, which sizes the list from the
        // suggestion count.
        _UIList.EventFillData = FillCardData;
        _UIList.EventFreeData = FreeCardData;

        // _suggestedItens is only created in InitMiniStore, so SetPlayerProfile must run before
        // Awake or this Count read has no list to read.
        _UIList.Init(_suggestedItens.Count);

        Pause = false;
        _itemSelectedIndex = 0;
    }

    public void Update()
    {
        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            _itemSelectedIndex--;
            // Example: at index 0 a left press gives -1, which is clamped back to 0.
            if (_itemSelectedIndex <= 0) _itemSelectedIndex = 0;
            _UIList.ScrollToItemIndex(_itemSelectedIndex);
        }
        else if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            _itemSelectedIndex++;
            // Example: with 5 cards, a right press at index 4 gives 5, which is clamped to 4.
            if (_itemSelectedIndex >= _UIList.Count) _itemSelectedIndex = _UIList.Count - 1;
            _UIList.ScrollToItemIndex(_itemSelectedIndex);
        }

        if (IsEnabled)
        {
            // ScrollPosition is treated as 0 at the start and 1 at the end. The right arrow is
            // hidden at the end, the left arrow at the start, and both show in between.
            if (_UIList.ScrollPosition >= 1.0f)
                {
                    _righArrow.renderer.enabled = false;
                    _leftArrow.renderer.enabled = true;
                }
                else if (_UIList.ScrollPosition <= 0.0f)
                    {
                        _righArrow.renderer.enabled =  true;
                        _leftArrow.renderer.enabled =  false;
                    }
                else
                    {
                        _righArrow.renderer.enabled = true;
                        _leftArrow.renderer.enabled = true;
                    }
            
        }				
    }
	
	public void InitBuyHelper()
	{
		// Creates a helper for the mini store screen and routes its completion to BuyResult.
		_buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.MiniStore);
		_buyHelper.EventBuyProcessCompleted = BuyResult;	
	}

    public void InitMiniStore()
    {
        InitBuyHelper();

        // The list is created only on the first call and is reused after that.
        if (_suggestedItens == null) 
            _suggestedItens = new ArrayList();

        ItemSugestionController.GetPotionSugestion(ref _suggestedItens, PlayerPotionSystem.PotionTypes.Health, false);
        ItemSugestionController.GetPotionSugestion(ref _suggestedItens, PlayerPotionSystem.PotionTypes.AttackPowerBuff, false);
        ItemSugestionController.GetPotionSugestion(ref _suggestedItens, PlayerPotionSystem.PotionTypes.StaminaBuff, false);
        ItemSugestionController.GetPotionPackSugestion(ref _suggestedItens, false);
        // Needs _mainPlayerProfile, which SetPlayerProfile assigns just before calling
        // InitMiniStore.
        ItemSugestionController.GetAllSuggestedItens(ref _suggestedItens, _mainPlayerProfile, false);

        FillCurrencyValues();
    }

    public void SetPlayerProfile(PlayerProfile profile)
    {
        _mainPlayerProfile = profile;
        InitMiniStore();
    }

    /// <summary>
    /// Binds the card at this index to its StoreData and the profile, and wires its buy and
    /// not-enough-currency callbacks to this overlay. The callbacks are set again on every fill
    /// because cards are reused.
    /// </summary>
    private void FillCardData(IUIListObject card, int index)
    {
        StoreData storeData = _suggestedItens[index] as StoreData;
        card.gameObject.GetComponent<ItemCardController>().FillData(storeData, _mainPlayerProfile);
        card.gameObject.GetComponent<ItemCardController>().EventBuy = BuyItem;
        card.gameObject.GetComponent<ItemCardController>().EventNotEnoughCurrency = NotEnoughCurrency;
    }

    /// <summary>
    /// Ignores the currency type and the amount needed, and passes the item to the buy helper like
    /// a normal buy, without the _blockPurchase check.
    /// </summary>
    private void NotEnoughCurrency(StoreData storeData, ItemCardController.CurrencyType currencyType, float needed)
    {
        _buyHelper.BuyItem(storeData);        
    }

    private void FreeCardData(IUIListObject card, int index)
    {
        card.gameObject.GetComponent<ItemCardController>().FreeData();
    }

    private void BuyItem(StoreData storeData)
    {        
        if (!_blockPurchase)
        {
            _buyHelper.BuyItem(storeData);
        }
    }

    public void BuyResult(StoreData storeData, BuyHelper.BuyResult result)
    {
        // Only FailedMinimumLevel and the two success results are handled; any other result
        // changes nothing here.
        switch (result)
        {
            case BuyHelper.BuyResult.FailedMinimumLevel:                
                PopupManager.Instance.ShowSimplePopup(_remotePurchaseFailTitleTextId, _remotePurchaseFailTextId, PopupManager.PopupType.Small);                
                break;
            
            case BuyHelper.BuyResult.Success:
            case BuyHelper.BuyResult.SugestedItemSuccess:
                // A single potion raises EventUpdateInventory once, then the potion image refresh.
                ItemPotion itemPotion = storeData.ItemData as ItemPotion;
                if (itemPotion != null)
                {
                    PopupManager.Instance.ShowSimplePopup(_remotePurchaseSuccessfulTitleTextId, _remotePotionPurchaseSuccessfulTextId, PopupManager.PopupType.Small);                                
                    EventUpdateInventory(itemPotion);
                    EventUpdatePotionImages();
                }
                else
                {
                    ItemSet packSet = storeData.ItemData as ItemSet;
                    if (packSet != null)
                    {
                        PopupManager.Instance.ShowSimplePopup(_remotePurchaseSuccessfulTitleTextId, _remotePurchaseSuccessfulTextId, PopupManager.PopupType.Small);                        

                        // For each pack element, the inner loop runs once per entry in that
                        // element's StoreData array and raises the event with the same element
                        // each time. Example: a potion element with 3 StoreData entries raises
                        // EventUpdateInventory three times with that potion.
                        for (int i = 0; i < packSet.Elements.Length; i++)
                        {
                            for (int j = 0; j < packSet.Elements[i].StoreData.Length; j++)
                            {
                                ItemPotion individualPotionItem = packSet.Elements[i] as ItemPotion;
                                if (individualPotionItem != null)
                                    EventUpdateInventory(individualPotionItem);
                            }
                        }

                        EventUpdatePotionImages();
                    }
                    else
                    {
                        // Neither potion nor pack: the popup's OK runs EventSurrenderStorePopUp,
                        // which leaves the battle.
                        PopupManager.Instance.ShowSingleButtonPopup(_remotePurchaseSuccessfulTitleTextId, _remoteRestartBattleTextId,
                           PopupManager.PopupType.Small, "OK", "EventSurrenderStorePopUp", this);
                    }                   
                }
                // On every success path, the cards and the currency labels are refreshed so they
                // show the new balances.
                _UIList.RefreshListItems();
                FillCurrencyValues();
            break;
        }
    }

    private void EnableAllButtons()
    {
        // Collects the UIButtons under this object and reactivates their objects.
        UIButton[] buttons = gameObject.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].gameObject.SetActiveRecursively(true);
        }
        _blockPurchase = false;
    }

    private void DisableAllButtons()
    {
        UIButton[] buttons = gameObject.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].gameObject.SetActiveRecursively(false);
        }
        _blockPurchase = true;
    }  

    public void Enable()
    {       
        IsEnabled = true;
        // The hierarchy is activated first so the button search in EnableAllButtons can find the
        // children.
        gameObject.SetActiveRecursively(true);
        EnableAllButtons();
    }

    public void Disable()
    {  
        IsEnabled = false;
        gameObject.SetActiveRecursively(false);
        DisableAllButtons();
    }

    /// <summary>
    /// OK handler of the surrender popup. It proceeds only when EventSurrender has a subscriber,
    /// then blocks buttons, closes windows, reports combat end and finally raises surrender.
    /// </summary>
    private void EventSurrenderPopUp()
    {		
        if (EventSurrender != null)
        {
            DisableAllButtons();
			WindowManager.Instance.CloseAllWindows();
            EventCombatEnd(false, false, false);
            EventSurrender();
        }
    }

    /// <summary>
    /// Same order as surrender, but the third EventCombatEnd flag is true and control goes to the
    /// league menu.
    /// </summary>
    private void EventQuitTournamentPopUp()
    {		
        if (EventGoToLeagueMenu != null)
        {
            DisableAllButtons();
            WindowManager.Instance.CloseAllWindows();
            EventCombatEnd(false, false, true);
            EventGoToLeagueMenu();
        }
    }

    /// <summary>
    /// Leaves through surrender after a non-potion purchase, without raising EventCombatEnd.
    /// </summary>
    private void EventSurrenderStorePopUp()
    {
        if (EventSurrender != null)
        {
            DisableAllButtons();
            WindowManager.Instance.CloseAllWindows();
            EventSurrender();
        }
    }

    /// <summary>
    /// Unlike the other handlers, restart is raised before the windows close.
    /// </summary>
    private void EventRestartPopUp()
    {
        DisableAllButtons();
        EventRestart();
        WindowManager.Instance.CloseAllWindows();        		
    }

    private void EventCancelPopUp()
    {
        WindowManager.Instance.CloseAllWindows();        
    }

    private void OnRestart(ref POINTER_INFO inf)
    {        
        // Only a tap opens the popup; other pointer events are ignored. OK calls the named method
        // on this component, and the second button is labelled Cancel.
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {            
            PopupManager.Instance.ShowTwoButtonPopup(_warningTextId, _restartWarningTextId, 
                PopupManager.PopupType.Small, "OK", "EventRestartPopUp", this, "Cancel");
        }
    }

    private void OnSurrender(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PopupManager.Instance.ShowTwoButtonPopup(_warningTextId, _surrenderWarningTextId, 
                PopupManager.PopupType.Small, "OK", "EventSurrenderPopUp", this, "Cancel");
        }
    }

    private void OnQuitTournament(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PopupManager.Instance.ShowTwoButtonPopup(_warningTextId, _quitWarningTextId, 
                PopupManager.PopupType.Small, "OK", "EventQuitTournamentPopUp", this, "Cancel");
        }
    }

    private void OnSettings(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // Swaps this overlay for the options object without changing IsEnabled or
            // _blockPurchase.
            _optionsObject.SetActiveRecursively(true);
            gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Reads the current balances from the profile, so it must run after SetPlayerProfile has
    /// assigned one.
    /// </summary>
    private void FillCurrencyValues()
    {
        if (_softCurrencyLabel != null)
        {
            int softCurrencyValue = _mainPlayerProfile.CurrentSoftCurrency;
            _softCurrencyLabel.GetComponent<SpriteText>().Text = softCurrencyValue.ToString();
        }

        if (_hardCurrencyLabel != null)
        {
            int hardCurrencyValue = _mainPlayerProfile.CurrentHardCurrency;
            _hardCurrencyLabel.GetComponent<SpriteText>().Text = hardCurrencyValue.ToString();
        }
    }
}
