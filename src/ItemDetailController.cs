/*
 * Shows a detail window that offers silver and gold VIP subscriptions and passes button taps on to
 * listeners. Awake finds both subscription entries in the store database, wires the buttons and
 * hides the window. Init records the item and profile and raises a fill flag, and the next Update
 * shows the window. Taps only raise EventBuy or EventCloseCompare, so buying and closing are done
 * by whoever subscribes.
 */
using System.Linq;
using UnityEngine;

public class ItemDetailController : MonoBehaviour
{
    public Transform _equippedCardPivot;
    public Transform _storeCardPivot;
    public GameObject _cardPrefab;
    public GameObject _window;
    public UIButton _btnClose;
    public UIButton _btnJoinSilver;
    public UIButton _btnJoinGold;
    public UIButton _btnTerm;

    /// <summary>
    /// Store entries for the two subscription tiers. Awake finds them, and the join buttons send
    /// them through EventBuy.
    /// </summary>
    private StoreData _goldVIP;
    private StoreData _silverVIP;

    public System.Action EventCloseCompare;
    public System.Action<StoreData> EventBuy;

    bool _fill = false;
    StoreData _storeItem = null;
    PlayerProfile _playerProfile = null;

    ItemCardController _equippedCard = null;
    ItemCardController _storeCard = null;

    public ItemCardController StoreCard
    {
        get 
        {
            return _storeCard;
        }
        set
        {
            _storeCard = value;
        }
    }

    public void Awake()
    {
        // Only Subscription-type store entries are scanned, and one whose Id matches neither
        // string is skipped. If no entry matches, the field stays null and a join tap passes null
        // to EventBuy.
        var vipItens = GameManager.Instance.StoreDatabase.Where(i => ItemData.GetItemType(i.ItemData) == ItemData.ItemType.Subscription);
        foreach (var item in vipItens)
        {
            if (item.ItemData.Id == "HardCurrencyGlodVIP")
            {
                _goldVIP = item;
                continue;            
            }
            if (item.ItemData.Id == "HardCurrencySilverVIP")
            {
                _silverVIP = item;
                continue;                            
            }
            
        }

        if ( _btnClose != null )
        {
            _btnClose.AddInputDelegate( OnClose );
        }
        if ( _window != null )
        {
            SetWindowVisible( false );
        }

        // If the player already has a tier, its join button and all its children are deactivated
        // and no tap delegate is attached.
        if (GameManager.Instance.PlayerProfile.HasSubscribed(".silver"))
        {
            _btnJoinSilver.gameObject.SetActiveRecursively(false);
        }
        else
        {
            _btnJoinSilver.AddInputDelegate( OnJoinSilver );
        }
        
        if (GameManager.Instance.PlayerProfile.HasSubscribed(".gold"))
        {
            _btnJoinGold.gameObject.SetActiveRecursively(false);
        }
        else
        {
            _btnJoinGold.AddInputDelegate( OnJoinGold );
        }

        _btnTerm.AddInputDelegate( OnTerm );
    }

    /// <summary>
    /// Must follow Awake. The window is not shown here: Init only sets _fill, and the next Update
    /// acts on it.
    /// </summary>
    public void Init( StoreData storeItem, PlayerProfile playerProfile )
    {
        _storeItem	   = storeItem;
        _playerProfile = playerProfile;

        _playerProfile.PlayerInventory.RemoveItem( storeItem.ItemData );

        _fill	 = true;
    }

    public void OnJoinSilver(ref POINTER_INFO inf)
    {
        if ( inf.evt == POINTER_INFO.INPUT_EVENT.TAP && EventBuy != null )
        {
            EventBuy(_silverVIP);
        }
    }
    
    public void OnJoinGold(ref POINTER_INFO inf)
    {
		if ( inf.evt == POINTER_INFO.INPUT_EVENT.TAP && EventBuy != null )
        {
            EventBuy(_goldVIP);
		}
    }

    public void OnTerm(ref POINTER_INFO inf)
    {
        if ( inf.evt == POINTER_INFO.INPUT_EVENT.TAP )
        {
            Application.OpenURL("http://vip.example/android/vip-club?navbar=N");
    		}
    }    

    public void OnClose(ref POINTER_INFO inf)
    {
        if ( inf.evt == POINTER_INFO.INPUT_EVENT.TAP && EventCloseCompare != null )
        {
            EventCloseCompare();
		}
    }

    /// <summary>
    /// Toggles every Renderer under the window, including inactive children because of the true
    /// argument. The window's GameObject itself stays active throughout.
    /// </summary>
    private void SetWindowVisible( bool visible )
    {
        Renderer[] renderers = _window.GetComponentsInChildren<Renderer>( true );

        for ( int i = 0; i < renderers.Length; i++ )
        {
            renderers[i].enabled = visible;
        }
    }

    public void Update()
    {
        if ( _fill )
        {
            // The flag is cleared first, so each Init shows the window once rather than on every
            // frame.
            _fill = false;

            if ( _window != null )
            {
                SetWindowVisible( true );
            }
        }
    }
}
