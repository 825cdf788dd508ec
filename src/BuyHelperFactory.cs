/*
 * A Unity component that holds the localized text ids set in the inspector and turns them into
 * BuyHelper instances for each screen. Init must run first with the player profile and the store
 * list; until then Create returns null. Every helper gets the same profile and the same filtered
 * list of suggested store entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BuyHelperFactory : MonoBehaviour {
    
    // info popup
    [TextId]
    public string _buyConfirmationTextId;
    [TextId]
    public string _buyConfirmationGenericTextId;
    [TextId]
    public string _buyConfirmationTitleTextId;
    [TextId]
    public string _remotePurchaseSuccessfulTextId;
    [TextId]
    public string _remotePurchaseSuccessfulTitleTextId;
    [TextId]
    public string _remotePurchaseFailTextId;
    [TextId]
    public string _remotePurchaseFailTitleTextId;
    [TextId]
    public string _softCurrencyNeededTextId;
    [TextId]
    public string _hardCurrencyNeededTextId;
    [TextId]
    public string _softCurrencySugestionTextId;
    [TextId]
    public string _hardCurrencySugestionTextId;
    [TextId]
    public string _yes;
    [TextId]
    public string _no;
    public float _infoPopupTime;
    
    private PlayerProfile _playerProfile;
    private IEnumerable<StoreData> _currencyItemList;
    
    private static BuyHelperFactory _instance = null;
    
    /// <summary>
    /// The component is found with FindObjectOfType on first use. It is looked up again whenever
    /// the cached one was destroyed, which Unity's boolean test detects even when the reference is
    /// not null.
    /// </summary>
    public static BuyHelperFactory Instance
    {
        get
        {
            if(_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(BuyHelperFactory)) as BuyHelperFactory;
            }
            return _instance;
        }
    }
    
    public void Init(PlayerProfile playerProfile, IEnumerable<StoreData> storeDataList)
    {
        _playerProfile = playerProfile;
        // Where is deferred, so the filter runs each time a helper enumerates the list and sees
        // later changes to the source collection.
        _currencyItemList = storeDataList.Where(i => i.SugestedItem == true);
    }

    public BuyHelper Create(BuyHelper.ScreenID screenID)
    {
        BuyHelper buyHelper = null;
        if(_playerProfile != null)
        {
            buyHelper = new BuyHelper(screenID, _playerProfile, _currencyItemList,
                _buyConfirmationTextId, _buyConfirmationGenericTextId, _buyConfirmationTitleTextId,
                _remotePurchaseSuccessfulTextId, _remotePurchaseSuccessfulTitleTextId,
                _remotePurchaseFailTextId, _remotePurchaseFailTitleTextId,
                _softCurrencyNeededTextId, _hardCurrencyNeededTextId,
                _softCurrencySugestionTextId, _hardCurrencySugestionTextId,
                _yes, _no, _infoPopupTime);
        }
        return buyHelper;
    }
}
