/*
 * Builds and runs the league selection menu: one scrolling page per league plus a trailing
 * coming-soon page, each page holding rows of tournament buttons grouped by set. Awake sizes the
 * page to the screen, and SetupPages builds the pages and one background per league. Init, called
 * afterwards, stores the current league index and the profile and shows that league's background.
 * The first Update adds the pages to the scroll list and measures it. Later frames call Fade,
 * which darkens the screen between pages and swaps the background while dark. Taps report indices
 * through OnTournamentSelectionDelegate; set 1 buttons first open an elite tournament window.
 */
using UnityEngine;

public class LeagueMenuController : MonoBehaviour {

	/// <summary>
	/// Receives the tapped button's tournament, league and set indices.
	/// </summary>
	public delegate void OnTournamentSelection(int tournamentIndex, int leagueIndex, int setIndex);
	
	public LeagueData[] _leagueData;
	public GameObject _leaguePage;
	public GameObject _comingSoonPage;
	public GameObject _tournamentLine;
	public GameObject _eliteTournamentLine;
	public GameObject _arrowRight;
	public GameObject _arrowLeft;
	public GameObject _buttonInvictus;
	public GameObject _buttonLocked;
	public GameObject _buttonUnlocked;
	public GameObject _buttonWon;
	public GameObject _cursorbutton;
	public Material cursorButtonMaterial;
	
	public GameObject _buttonInvictusElite;
	public GameObject _buttonUnlockedElite;
	public GameObject _buttonWonElite;
	
	public GameObject _buttonInvictusCN;
	public GameObject _buttonInvictusEliteCN;
	public GameObject _buttonInvictusTW;
	public GameObject _buttonInvictusEliteTW;
	public GameObject _labelNumber;
	public GameObject _waveBar;
	public GameObject _fadeBGPrefab;
	public GameObject _eliteTournamentWindowPrefab;

	[TextId]
	public string _tutorialLabel;
	public Vector3 _tutorialLabelScale;

	private const int MAXIMUM_NUMBER_OF_REGULAR_BUTTONS = 20;
	/// <summary>
	/// Set 0 rows hold four buttons and every other set's rows hold five; the column index also
	/// picks the ButtonN slot inside a row.
	/// </summary>
	private const int MAXIMUM_NUMBER_OF_REGULAR_COLUMNS = 4;
	private const int MAXIMUM_NUMBER_OF_ELITE_BUTTONS = 5;
	private const int MAXIMUM_NUMBER_OF_ELITE_COLUMNS = 5;

	private SimpleSprite _fadeSprite;
	private GameObject[] _pages;
	private GameObject _comingSoon;
	private GameObject _fadeBG;
	/// <summary>
	/// The scroll list is filled on the first Update rather than in Awake, and Fade only runs on
	/// later frames.
	/// </summary>
	private bool _firstUpdate;
	/// <summary>
	/// Counts the coming-soon page too, so it is one more than the number of leagues.
	/// </summary>
	private int _pageCount;
	/// <summary>
	/// Scroll fraction between adjacent pages: with 5 pages it is 1/4 = 0.25.
	/// </summary>
	private float _pageSize;
	/// <summary>
	/// Records which half-page Fade saw last, true for an odd half, so background swaps fire only
	/// on the frame the half changes.
	/// </summary>
	private bool _fadeIn;
	private int _currentBgIndex;
	private int _leagueIndex;

	private BuyHelper _buyHelper;
	private PlayerProfile _playerProfile;

	private TournamentButton _pressedButton;
	private UIScrollList _leaguePageScroll;
	private GameObject[] _background;
	public OnTournamentSelection OnTournamentSelectionDelegate;
	private bool eliteWindowShowed;

    public bool EliteWindowShowed {
        get {
            return eliteWindowShowed;
        }
    }

    public void Init(LeagueData[] leagueData, int currentLeagueIndex, PlayerProfile playerProfile) {
		_leagueData = leagueData;
		_leagueIndex = currentLeagueIndex;
		// Awake built the backgrounds before the index was known, showing the first league's.
		SetBackGround(_currentBgIndex, false);
		_currentBgIndex = _leagueIndex;
		SetBackGround(_currentBgIndex, true);
		_playerProfile = playerProfile;
		_buyHelper = BuyHelperFactory.Instance.Create( BuyHelper.ScreenID.LeagueMenu );
	}

	void Awake () {
		// Pages are sized in units where the screen height is 1; a 1920x1080 screen gives width
		// 1.78.
		float width = 1f * Screen.width / Screen.height;
		float height = 1f;
		
		UIListItem leaguePageListItem = _leaguePage.GetComponent<UIListItem>();
		leaguePageListItem.height = height;
		leaguePageListItem.width = width;
		
		GameObject pageListGO = transform.Find ("PageList").gameObject;
		_leaguePageScroll = pageListGO.GetComponent<UIScrollList>();
		_leaguePageScroll.viewableArea = new Vector2( width, height );
		
		SetupPages();
		
		_fadeBG = Instantiate(_fadeBGPrefab) as GameObject;
		_fadeSprite = _fadeBG.GetComponent<SimpleSprite>();
		
		_firstUpdate = true;
		_fadeIn = true;
		_currentBgIndex = _leagueIndex;
	}

    void Start() {
        _cursorbutton = CombatController.CreateSprite("XperiaCursor", cursorButtonMaterial);
        _cursorbutton.layer = 8;
    }

	// Update is called once per frame
	void Update () {
        UIManager.UpdateXPeriaButtonCursor(_cursorbutton);
        if (_firstUpdate)
        {
            _firstUpdate = false;
            AddPagesToList();
            _pageCount = _leaguePageScroll.Count;
            // Needs at least two pages; Fade divides by this value.
            _pageSize = 1f / (_pageCount - 1);
        }
        else
        {
            Fade();
        }
    }

	void Fade() {
		Color fadeColor;
		
		fadeColor.r = 0;
		fadeColor.g = 0;
		fadeColor.b = 0;
		
		float fade = 1;
		
		float scrollPos = _leaguePageScroll.ScrollPosition;
		// Each page gap is split into two halves. With _pageSize 0.25 and scrollPos 0.3, snap is
		// 2.4 and snapCount is 2, an even half, so fade is 0.4.
		float snap = 2*scrollPos/_pageSize;
		int snapCount = Mathf.FloorToInt(snap);
		
		bool BGIn = false;
		bool BGOut = false;
		
		// Fade is 0 on a page, climbs to 1 at the midpoint between pages during an even half, and
		// falls back to 0 during the odd half.
		if (snapCount%2==0) {
			if (_fadeIn) {
				_fadeIn = false;
				BGOut = true;
			}
			fade = snap-snapCount;
		} else {
			if (!_fadeIn) {
				_fadeIn = true;
				BGIn = true;
			}
			fade = 1.0f-(snap-snapCount);
		}
		
		// The 0.2 threshold tells direction. Scrolling forward across a midpoint (snap 0.99 to
		// 1.01) flips to odd with fade near 1, so the index rises while the screen is dark.
		// Scrolling backward across a page (snap 2.01 to 1.99) also flips to odd but with fade
		// near 0, so nothing changes.
		if (BGIn && fade>0.2f) {
			_currentBgIndex++;
			if (_currentBgIndex<_pageCount) {
				SetBackGround(_currentBgIndex-1, false);
				SetBackGround(_currentBgIndex, true);
			}
		}
		
		// Mirror of the case above: crossing a midpoint backward lowers the index and is clamped
		// at 0, while crossing a page forward only flips _fadeIn.
		if (BGOut && fade>0.2f) {
			SetBackGround(_currentBgIndex, false);
			_currentBgIndex--;
			if (_currentBgIndex <0) _currentBgIndex=0;
			SetBackGround(_currentBgIndex, true);
		}
		
		fadeColor.a = fade;
		_fadeSprite.Color = fadeColor;
	}
	
	private void SetBackGround(int index, bool active) {
		// The range check lets Fade and Init pass indices below zero or past the last league
		// without error.
		if (index>=0 && index<_background.Length) {
			_background[index].SetActiveRecursively(active);
		}
	}

	void SetupPages() {
	
		int numberOfLeagues = _leagueData.Length;
		_pages = new GameObject[numberOfLeagues];
		
		for (int iLeagueIndex = 0; iLeagueIndex < numberOfLeagues; iLeagueIndex++) {
			_pages[iLeagueIndex] = Instantiate(_leaguePage) as GameObject;
			
			LeagueData leagueData = _leagueData[iLeagueIndex];
			
			int numberOfSets = leagueData.TournamentSets.Length;
			
			Transform arenaNameLabelTransform = _pages[iLeagueIndex].transform.Find("ArenaInfoAnchor/ArenaNameLabel");
			Transform arenaDescriptionTransform = _pages[iLeagueIndex].transform.Find("ArenaInfoAnchor/ArenaDescription");
			arenaNameLabelTransform.GetComponent<SpriteText>().Text = leagueData.LeagueName;
			arenaDescriptionTransform.GetComponent<SpriteText>().Text = leagueData.LeagueDescription;
	
			// loop over the number of Tournament Sets.
	        for (int iSets = 0; iSets < numberOfSets; ++iSets) {
				
				int numberOfTournaments = leagueData.TournamentSets[iSets].Tournaments.Length;
				
				// Find the scroll list under the set anchor by its generic name with the set number at the end.
				UIScrollList scrollList = (UIScrollList)_pages[iLeagueIndex].transform.Find("SetAnchor/Set" + (iSets + 1)).GetComponent(typeof(UIScrollList));
				
				// Set the set label to the incoming string value from LeagueData
				Transform setLabel = _pages[iLeagueIndex].transform.Find("SetAnchor/Set" + (iSets+1) + "Label");
				setLabel.GetComponent<SpriteText>().Text = leagueData.TournamentSets[iSets].TournamentSetName;
				
				GameObject line = null;
				GameObject waveBar = null;
				int won = 0;
				for (int iTournaments = 0; iTournaments < numberOfTournaments; ++iTournaments) {
					
					// With four columns, tournament 5 of set 0 lands in column 1 of the second row
					// and uses slot Button2.
					int column = (iSets == 0) ? (iTournaments % MAXIMUM_NUMBER_OF_REGULAR_COLUMNS) : (iTournaments % MAXIMUM_NUMBER_OF_ELITE_COLUMNS);
					string buttonName = "Button" + (column+1);
					
					// Column 0 starts a new row object; only set 0 rows get a wave bar.
					if (column == 0) {
						if (iSets == 0) {
							line = Instantiate(_tournamentLine) as GameObject;
						} else {
							line = Instantiate(_eliteTournamentLine) as GameObject;
						}
						if (iSets < 1) {
							waveBar = Instantiate(_waveBar) as GameObject;
							Vector3 current = waveBar.transform.localPosition;
							waveBar.transform.parent = line.transform;
							waveBar.transform.localPosition = current;
						}
					}
					
					Transform buttonTransform = line.transform.Find(buttonName);
					
					TournamentData tournament = leagueData.TournamentSets[iSets].Tournaments[iTournaments];
					
					won +=  (tournament.Won) ? 1 : 0;
		
		            SetupButton(buttonTransform, tournament, iSets, iTournaments, iLeagueIndex);
					
					if (iSets == 0) {
						// populates and adds the TilePageContainer into the main ContainingScrollList
						if ((column == MAXIMUM_NUMBER_OF_REGULAR_COLUMNS - 1) || (iTournaments == (numberOfTournaments-1))) {
							if(won == MAXIMUM_NUMBER_OF_REGULAR_COLUMNS) {
								waveBar.GetComponent<PackedSprite>().PlayAnim("Complete");
							}
							won = 0;
							scrollList.AddItem(line);
						}
					} else {
						// populates and adds the TilePageContainer into the main ContainingScrollList
						if ((column == MAXIMUM_NUMBER_OF_ELITE_COLUMNS-1) || (iTournaments == (numberOfTournaments-1))) {
							won = 0;
							scrollList.AddItem(line);
						}
					}					
				}
	        }
		}
		
		_comingSoon = Instantiate(_comingSoonPage) as GameObject;
		UIListItem comingSoonItem = _comingSoon.GetComponent<UIListItem>();
		comingSoonItem.height = 1;
		comingSoonItem.width = 1f * Screen.width / Screen.height;
		
		_background = new GameObject[numberOfLeagues];
		for (int i=0; i<_background.Length; i++) {
			_background[i] = Instantiate(_leagueData[i].LeagueMenuBackground) as GameObject;
			// Only the background at _currentBgIndex stays active; Init later moves it to the
			// current league.
			if (i!=_currentBgIndex) _background[i].SetActiveRecursively(false);
		}
	}

	private void AddPagesToList() {
		for (int iPageIndex = 0; iPageIndex < _pages.Length; iPageIndex++) {
			Transform setAnchorTransform = _pages[iPageIndex].transform.Find("SetAnchor");
			Transform arenaAnchorTransform = _pages[iPageIndex].transform.Find("ArenaInfoAnchor");
			Destroy(setAnchorTransform.GetComponent<EZScreenPlacement>());
			Destroy(arenaAnchorTransform.GetComponent<EZScreenPlacement>());
				
			Destroy(_pages[iPageIndex].GetComponent<MeshRenderer>());
	
	        _leaguePageScroll.AddItem(_pages[iPageIndex]);
		}
		
		Destroy(_comingSoon.GetComponent<MeshRenderer>());
		// The coming-soon page goes last, so it holds the highest index that SnappedItem compares
		// against.
		_leaguePageScroll.AddItem(_comingSoon);
		// This needs to be after the setup pages since they will be added to the list there
        _leaguePageScroll.AddItemSnappedDelegate(SnappedItem);
		
		// Opens the menu on the current league's page.
		_leaguePageScroll.ScrollToItem(_leagueIndex,0);
	}

	private void SnappedItem(IUIListObject item) {
		int min = 0;
		int max = _leaguePageScroll.Count - 1;
		
		DisableArrow(_arrowRight.renderer, (item.Index == max), (item.Index < max));
		DisableArrow(_arrowLeft.renderer, (item.Index == min), (item.Index > min));
	}
	
	/// <summary>
	/// Only changes the renderer when its state must flip: hide turns a visible arrow off, show
	/// turns a hidden one on.
	/// </summary>
	private void DisableArrow(Renderer arrowRenderer, bool hide, bool show) {
		if (arrowRenderer.enabled) {
			if (hide) {
				arrowRenderer.enabled = false;
			}
		} else {
			if (show ) {
				arrowRenderer.enabled = true;
			}
		}
	}

	private void SetupButton(Transform buttonTransform, TournamentData tournament, int setIndex, int tournamentIndex, int leagueIndex) {
		
		// This writes into the shared TournamentData: every set 1 tournament, and any tournament
		// not first-play locked, becomes unlocked.
		if (setIndex == 1 || !tournament.FirstPlayLocked)
		{
			tournament.Locked = false;
		}
		
		GameObject button;
		Vector3 location;
		
		if (tournament.Locked) {
			button = Instantiate(_buttonLocked) as GameObject;
			location = button.transform.localPosition;
			// Reparenting and then restoring localPosition keeps the prefab's own offset relative
			// to the slot.
			button.transform.parent = buttonTransform;
			button.transform.localPosition = location;
			// Locked buttons get no number label and no tap handler, but still receive their
			// indices below.
			button.GetComponent<UIButton>().AddInputDelegate(null);
		}
		else {
			
			if (tournament.Won) {
				if (tournament.Invictus) {
					if (setIndex == 1) {
						if (GameVersion.curLanguageText == GameVersion.Language.TCH) {
							button = Instantiate(_buttonInvictusEliteTW) as GameObject;
						} else if (GameVersion.curLanguageText == GameVersion.Language.SCH) {
							button = Instantiate(_buttonInvictusEliteCN) as GameObject;
						} else {
							button = Instantiate(_buttonInvictusElite) as GameObject;
						}
					}
					else {
						if (GameVersion.curLanguageText == GameVersion.Language.TCH) {
							button = Instantiate(_buttonInvictusTW) as GameObject;
						} else if (GameVersion.curLanguageText == GameVersion.Language.SCH) {
							button = Instantiate(_buttonInvictusCN) as GameObject;
						} else {
							button = Instantiate(_buttonInvictus) as GameObject;
						}
					}
					location = button.transform.localPosition;
					button.transform.parent = buttonTransform;
					button.transform.localPosition = location;
				}
				else {
					if (setIndex == 1) {
						button = Instantiate(_buttonWonElite) as GameObject;
					}
					else {
						button = Instantiate(_buttonWon) as GameObject;
					}
					
					location = button.transform.localPosition;
					button.transform.parent = buttonTransform;
					button.transform.localPosition = location;
				}
			}
			else {
				if (setIndex == 1) {
					button = Instantiate(_buttonUnlockedElite) as GameObject;
				}
				else {
					button = Instantiate(_buttonUnlocked) as GameObject;
				}
				location = button.transform.localPosition;
				button.transform.parent = buttonTransform;
				button.transform.localPosition = location;
			}

			GameObject numberLabel = Instantiate(_labelNumber) as GameObject;
			location = numberLabel.transform.localPosition;
			numberLabel.transform.parent = buttonTransform;
			numberLabel.transform.localPosition = location;
			
			string romanText = IntToRoman((tournamentIndex+1));
			// The first tournament of set 0 shows the tutorial text at its own scale instead of a
			// numeral.
			if (setIndex == 0 && tournamentIndex == 0) {
				numberLabel.transform.localScale = _tutorialLabelScale;
				numberLabel.GetComponent<SpriteText>().Text = _tutorialLabel;
			} else {
				numberLabel.GetComponent<SpriteText>().Text = romanText;
			}
			
			if (setIndex == 1) {
				// Set 1 buttons open the elite window first; other sets report the selection at
				// once.
				button.GetComponent<UIButton>().AddInputDelegate(OnEliteTournamentPressed);
			}
			else {
				button.GetComponent<UIButton>().AddInputDelegate(OnTournamentPressed);
			}
		}
		
		// Every button prefab, locked ones included, must carry a TournamentButton component.
		TournamentButton tButton = button.GetComponent<TournamentButton>();
		tButton.TournamentIndex = tournamentIndex;
		tButton.LeagueIndex = leagueIndex;
		tButton.SetIndex = setIndex;
	}

	private void OnTournamentPressed(ref POINTER_INFO ptr) {
		
		// Only taps select; other pointer events are ignored, as is a tap when no delegate is
		// assigned.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			TournamentButton tButton = ptr.targetObj.gameObject.GetComponent<TournamentButton>();
			if (OnTournamentSelectionDelegate != null) {
				OnTournamentSelectionDelegate( tButton.TournamentIndex, tButton.LeagueIndex, tButton.SetIndex );
			}
		}
	}

	private void OnEliteTournamentPressed(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			// Kept so GoToCurrentSelectedTournament can report this button once the elite window
			// confirms.
			_pressedButton = ptr.targetObj.gameObject.GetComponent<TournamentButton>();
			
			GameObject eliteWindow = WindowManager.Instance.CreateWindow( _eliteTournamentWindowPrefab );
			TournamentData eliteSelected = _leagueData[_pressedButton.LeagueIndex].TournamentSets[_pressedButton.SetIndex].Tournaments[_pressedButton.TournamentIndex];
			
			EliteTournamentController eliteController = eliteWindow.GetComponent<EliteTournamentController>();
			eliteController.GoToEliteTournament = GoToCurrentSelectedTournament;
			eliteController.Init(_playerProfile, _buyHelper, eliteSelected );
			
			// Once set, this flag stays true within this class.
			eliteWindowShowed = true;
		}
	}
	
	private void GoToCurrentSelectedTournament() {
		// Requires an earlier elite tap and an assigned delegate, since neither is null-checked
		// here.
		OnTournamentSelectionDelegate(_pressedButton.TournamentIndex, _pressedButton.LeagueIndex, _pressedButton.SetIndex);
	}
	
	/// <summary>
	/// Splits the number into decimal digits and concatenates a numeral for each one: 14 gives
	/// hundreds 0, tens 1 and units 4, so the result is "XIV".
	/// </summary>
	private string IntToRoman(int num) {
		string[] numeral1 = {"", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX"};
	    string[] numeral2 = {"", "X", "XX", "XXX", "XL", "L", "LX", "LXX", "LXXX", "XC"};	
	    string[] numeral3 = {"", "C", "CC", "CCC", "CD", "D", "DC", "DCC", "DCCC", "CM"};
	    string[] numeral4 = {"", "M", "MM", "MMM", "MMMM", "MMMMM"};
		
		string res;
		if( num <= 5000 ) {
	        int thousands = num / 1000;
	        int hundreds = (num % 1000) / 100;
	        int tens = (num % 100) / 10;
	        int units = num % 10;
	        res = string.Empty + numeral4[thousands] + numeral3[hundreds] + numeral2[tens] + numeral1[units];
	    } else {
	        // Values above 5000 return this message text instead of a numeral.
	        res = "Please enter a smaller number\n";
	    }
		return res;
	}
}
