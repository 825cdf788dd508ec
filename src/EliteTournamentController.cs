/*
 * Fills an elite tournament entry window from a TournamentData and a PlayerProfile, and runs its
 * enter and cancel buttons. Awake caches the two UIButton components and registers their tap
 * handlers. Init must then be called to store the data, fill the reward texts and lay out the
 * prize cards, and only after it are taps acted on. Entering hands the tournament's store data to
 * BuyHelper and waits for its completion callback, which on success closes all windows and raises
 * GoToEliteTournament. _ableToProcessButton is the shared guard that lets only one tap be handled
 * at a time.
 */
using UnityEngine;

public class EliteTournamentController : MonoBehaviour
{
    [TextId]
    public string _statHp;
    [TextId]
    public string _statAttack;
    [TextId]
    public string _statStamina;
    [TextId]
    public string _statSkill;

    /// <summary>
    /// Localized text whose {0} placeholder, if present, receives the tournament's hard currency
    /// cost in Init.
    /// </summary>
    [TextId]
    public string _enterEliteText;

    [TextId]
    public string _rewardScTitle;
    [TextId]
    public string _rewardXpTitle;

    public GameObject _txtRewardScTitle;
    public GameObject _txtRewardSc;
    public GameObject _txtRewardXpTitle;
    public GameObject _txtRewardXp;
    public GameObject _txtEnterEliteText;

    public GameObject _enterButton;
    public GameObject _cancelButton;
    
    public GameObject _itemCard;
    public GameObject _scCard;
    public GameObject _xpCard;

    private BuyHelper _buyHelper;

    private UIButton _cancelUIButton;
    private UIButton _enterUIButton;

    /// <summary>
    /// Prize item returned by PlayerProfile.ValidatePrize; null switches the window to the no-item
    /// layout.
    /// </summary>
    private ItemData _item;

    private TournamentData _tournament;
    private PlayerProfile _playerProfile;

    /// <summary>
    /// Starts false, so taps that arrive before Init are ignored. It is set false when a tap is
    /// taken and set true again by Init or by the buy completion callback.
    /// </summary>
    private bool _ableToProcessButton;
    
    /// <summary>
    /// Raised only after a successful purchase; with no subscriber, a successful purchase leaves
    /// the window open.
    /// </summary>
    public System.Action GoToEliteTournament;

    /// <summary>
    /// Gets the UI objects and adds a delagate to each button.
    /// </summary>
    private void Awake()
    {
        // Both button objects must be assigned and each must carry a UIButton, or the calls below
        // throw.
        _cancelUIButton = _cancelButton.GetComponent<UIButton>();
        _enterUIButton = _enterButton.GetComponent<UIButton>();

        EnableButtons();

        _enterUIButton.AddInputDelegate(BuyEliteTournament);
        _cancelUIButton.AddInputDelegate(Cancel);
    }
    
    /// <summary>
    /// Initializes the specified player profile.
    /// </summary>
    /// <param name="playerProfile">The player profile.</param>
    /// <param name="buyHelper">The buy helper.</param>
    /// <param name="tournament">The tournament.</param>
    public void Init(PlayerProfile playerProfile, BuyHelper buyHelper, TournamentData tournament)
    {
        _buyHelper = buyHelper;
        _enterUIButton.controlIsEnabled = true;
        _cancelUIButton.controlIsEnabled = true;

        _tournament = tournament;

        _txtRewardXp.GetComponent<SpriteText>().Text = _tournament.TournamentReward.XP.ToString();

        _playerProfile = playerProfile;

        string text = LocaleManager.GetString(_enterEliteText);
        // For example, with a cost of 50 and a text of "Enter for {0}?", the label reads "Enter
        // for 50?".
        text = string.Format(text, _tournament.StoreDataInfo.BuyCost.HardCurrency.ToString());
        _txtEnterEliteText.GetComponent<SpriteText>().Text = text;

        _item = _playerProfile.ValidatePrize( _tournament.TournamentReward.Item );

        // _item must be set before these three calls, because each reads it to choose between the
        // item layout and the no-item layout.
        InitSoftCurrencyPrize();
        InitXpPrize();
        InitItemPrize();
        EnableButtons();

        _ableToProcessButton = true;
    }

    /// <summary>
    /// Initializes the soft currency prize.
    /// </summary>
    private void InitSoftCurrencyPrize()
    {
        // Without an item prize, the Sc card moves to the world position of the
        // AnchorNoItem/LeftNode child; Transform.Find returns null if that child is missing.
        if (_item == null)
        {
            Transform leftNode = transform.Find("AnchorNoItem/LeftNode");
            _scCard.transform.position = leftNode.position;
        }

        _txtRewardScTitle.GetComponent<SpriteText>().Text = LocaleManager.GetString(_rewardScTitle);
        _txtRewardSc.GetComponent<SpriteText>().Text = _tournament.TournamentReward.SoftCurrency.ToString();
    }

    /// <summary>
    /// Initializes the XP prize.
    /// </summary>
    private void InitXpPrize()
    {
        if (_item == null)
        {
            Transform rightNode = transform.Find("AnchorNoItem/RightNode");
            _xpCard.transform.position = rightNode.position;
        }
        
        _txtRewardXpTitle.GetComponent<SpriteText>().Text = LocaleManager.GetString(_rewardXpTitle);
        _txtRewardXp.GetComponent<SpriteText>().Text = _tournament.TournamentReward.XP.ToString();
    }

    /// <summary>
    /// Initializes the item prize.
    /// </summary>
    private void InitItemPrize()
    {
        if (_item == null)
        {
            _itemCard.SetActiveRecursively(false);
        }
        else
        {
            _itemCard.GetComponent<SimplifiedCardController>().Fill(_item, _playerProfile);
        }
    }

    /// <summary>
    /// Disables the buttons to avoid double click and similar
    /// </summary>
    private void DisableButtons()
    {
        _enterUIButton.controlIsEnabled = false;
        _cancelUIButton.controlIsEnabled = false;
    }

    /// <summary>
    /// Enables the buttons.
    /// </summary>
    private void EnableButtons()
    {
        _enterUIButton.controlIsEnabled = true;
        _cancelUIButton.controlIsEnabled = true;
    }

    /// <summary>
    /// Buys the elite tournament.
    /// </summary>
    /// <param name="ptr">The pointer information.</param>
    private void BuyEliteTournament(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            if (_ableToProcessButton)
            {
                // Cleared before buying so that further taps are ignored until
                // BuyProcessCompletedElite runs.
                _ableToProcessButton = false;
                // Plain assignment, not +=, so this window's handler replaces any completion
                // handler set on the shared BuyHelper before it.
                _buyHelper.EventBuyProcessCompleted = BuyProcessCompletedElite;
                _buyHelper.BuyItem(_tournament.StoreDataInfo);
            }
        }
    }

    /// <summary>
    /// Occurs when the buy process completed
    /// </summary>
    private void BuyProcessCompletedElite(StoreData data, BuyHelper.BuyResult result)
    {
        // The guard is reopened for every result, so after any non-success result the player can
        // tap again.
        _ableToProcessButton = true;

        if(result == BuyHelper.BuyResult.Success)
        {
            if(GoToEliteTournament != null)
            {
                // Windows are closed before the event is raised, so whatever GoToEliteTournament
                // opens is not closed by this call.
                WindowManager.Instance.CloseAllWindows();

                GoToEliteTournament();
            }
        }
    }

    private void Cancel(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            if (_ableToProcessButton)
            {
                // The guard is left false here; only a later Init call reopens it.
                _ableToProcessButton = false;
                WindowManager.Instance.CloseAllWindows();
            }
        }
    }
}
