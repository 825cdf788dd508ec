/*
 * Popup that offers gold and silver VIP subscriptions. Awake finds the two subscription store
 * entries, keeps only the button set for the current language, destroys the other two sets and
 * creates a buy helper for this screen. Tapping a VIP button closes the popup and then asks the
 * helper to buy that entry, while the link button opens an external page.
 */
using UnityEngine;
using System.Linq;

public class PrestitialPopup : PopupControl
{
	/// <summary>
	/// Store entries found in Awake. Each stays null if no subscription entry has its Id.
	/// </summary>
	private StoreData _goldVIP;
	private StoreData _silverVIP;

	private BuyHelper _buyHelper;


	public UIButton _btnGoldVIP;
    public UIButton _btnSilverVIP;
    public UIButton _btnLink;
    public UIButton _btnGoldVIP_cn;
    public UIButton _btnSilverVIP_cn;
    public UIButton _btnLink_cn;
    public UIButton _btnGoldVIP_ch;
    public UIButton _btnSilverVIP_ch;
    public UIButton _btnLink_ch;     
    /// <summary>
    /// There are three parallel button sets: an unsuffixed one and the _cn and _ch ones. Every
    /// branch below touches all nine buttons, so all nine fields must be assigned.
    /// </summary>
    private void Awake()
	{
		var vipItens = GameManager.Instance.StoreDatabase.Where(i => ItemData.GetItemType(i.ItemData) == ItemData.ItemType.Subscription);
		foreach (var item in vipItens)
		{
			if (item.ItemData.Id == "HardCurrencyGlodVIP")
			{
				_goldVIP = item;
				continue;			
			}
            else if (item.ItemData.Id == "HardCurrencySilverVIP")
			{
				_silverVIP = item;
				continue;							
			}
			
		}	
		
        // CH keeps the _ch buttons, CN keeps the _cn buttons, and any other language keeps the
        // unsuffixed set.
        switch( GameVersion.curLanguageText )
        {
            case GameVersion.Language.CH:
            Destroy(_btnGoldVIP.gameObject);
            Destroy(_btnSilverVIP.gameObject);
            Destroy(_btnLink.gameObject);   
            Destroy(_btnGoldVIP_cn.gameObject);
            Destroy(_btnSilverVIP_cn.gameObject);
            Destroy(_btnLink_cn.gameObject);               
            _btnGoldVIP_ch.AddInputDelegate(OnGoldVIP);    
            _btnSilverVIP_ch.AddInputDelegate(OnSilverVIP); 
            _btnLink_ch.AddInputDelegate(OnLink);
            break;
            case GameVersion.Language.CN:
            Destroy(_btnGoldVIP.gameObject);
            Destroy(_btnSilverVIP.gameObject);
            Destroy(_btnLink.gameObject);              
            Destroy(_btnGoldVIP_ch.gameObject);
            Destroy(_btnSilverVIP_ch.gameObject);
            Destroy(_btnLink_ch.gameObject);  
            _btnGoldVIP_cn.AddInputDelegate(OnGoldVIP);    
            _btnSilverVIP_cn.AddInputDelegate(OnSilverVIP); 
            _btnLink_cn.AddInputDelegate(OnLink);
            break;
            default:                
            Destroy(_btnGoldVIP_ch.gameObject);
            Destroy(_btnSilverVIP_ch.gameObject);
            Destroy(_btnLink_ch.gameObject);
            Destroy(_btnGoldVIP_cn.gameObject);
            Destroy(_btnSilverVIP_cn.gameObject);
            Destroy(_btnLink_cn.gameObject);           
            _btnGoldVIP.AddInputDelegate(OnGoldVIP);    
            _btnSilverVIP.AddInputDelegate(OnSilverVIP); 
            _btnLink.AddInputDelegate(OnLink);
            break;
        }  
        
	
		// BuyResult ignores the outcome, so the popup does nothing once a purchase finishes.
		_buyHelper = BuyHelperFactory.Instance.Create(BuyHelper.ScreenID.PrestitialPopup);
        _buyHelper.EventBuyProcessCompleted = BuyResult;
	}

    public void BuyResult( StoreData storeData, BuyHelper.BuyResult result )
    {
		// Do nothing!
    }

    /// <summary>
    /// The popup closes before the purchase starts, so the buy helper carries on without it.
    /// </summary>
    private void OnGoldVIP(ref POINTER_INFO inf)
    {
        if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PopupManager.Instance.ClosePopup();
            _buyHelper.BuyItem(_goldVIP);
        }
    }

    private void OnSilverVIP(ref POINTER_INFO inf)
    {
        if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            PopupManager.Instance.ClosePopup();
            _buyHelper.BuyItem(_silverVIP);
        }
    }

    /// <summary>
    /// Only opens the external page; the popup stays open, unlike with the VIP buttons.
    /// </summary>
    private void OnLink(ref POINTER_INFO inf)
    {
        if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Application.OpenURL("http://vip.example/android/vip-club?navbar=N");
        }
    }
	
}
