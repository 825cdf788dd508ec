using System;
using System.Collections;
using UnityEngine;

public class CombatWindowController : MonoBehaviour
{
	
	#region public vars
	protected const int MAX_REWARD_SOURCES = 4;
	protected UIProgressBar _xpProgressBar;		// XP Bar gui element
	protected SpriteText    _txtXpProgress;		// XP counter gui element
	public float _progressBarSpeed;				// How fast we increment the XP
	public float _softCurrencySpeed;			// How fast we increment the SC
	public GameObject LevelUpPrefab { set { _levelUpPrefab = value; } }

	[TextId]
	public string _xpTextId;
	private string _xpSuffix;
	protected SpriteText _txtLevel;				// Level gui element
	protected SpriteText _txtTotalSc;			// Total amount of SC (no rewards)
	protected SpriteText[] _txtScReward;		// Reward SC amounts
	protected SpriteText[] _txtXpReward;		// Reward XP amounts
	protected GameObject _levelUpPrefab;		// Prefab to use when leveling up
	protected GameObject _levelUpWindow;		// Reference to the created window (when leveling up)
	
	public int _scTotal;						// Current amount of SC
	public int _xpCurrent;						// Current XP progress
	public int[] _scReward;						// Total amount of rewards SC
	public int[] _xpReward;						// Total amount of rewards XP
	public int[] _scPartial;					// SC accumulator for each source
	public int[] _xpPartial;					// XP accumulator for each source
	protected bool[] _scAnimationFinished;			// Flag to know which sources have finished animating SC
	protected bool[] _xpAnimationFinished;			// Flag to know which sources have finished animating XP
	
	public int _level;							// Level to get the required modifiers
	public LevelTable _levelTable;				// Level conditions
	public TournamentData _tournament;			// Required for league reward multipliers
	public OfferStatPoints _statPointsOffer;

	public float MultiplierSc { get; set; }
	public float MultiplierXp { get; set; }
	public float MultiplierHc { get; set; }
	public float MultiplierStats { get; set; }

	public int Level { set { _level = value; } }
	public LevelTable LvlTable { set { _levelTable = value; } }
	public TournamentData Tournament { set { _tournament = value; } }

	/// <summary>
	/// Whether to animate the XP progress or not
	/// </summary>
	protected bool _animateProgressBar;
	
	/// <summary>
	/// Ready to continue (table is filled up)
	/// </summary>
	protected bool _ready;
	
	/// <summary>
	/// Flag to signal a leveling up
	/// </summary>
	protected bool _levelUp;
	
	/// <summary>
	/// How many stat points we get by leveling up
	/// </summary>
	protected int _statsRewarded;
	
	/// <summary>
	/// How many hard currency get by leveling up
	/// </summary>
	protected int _hardCurrencyRewarded;
	
	/// <summary>
	/// Profile of the current player
	/// </summary>
	protected PlayerProfile _playerProfile;
	
	/// <summary>
	/// Helper to give the rewards 
	/// </summary>
	protected BuyHelper _buyHelper;
	
	/// <summary>
	/// Button to continue when leveling up
	/// </summary>
	protected UIButton	_levelUpContinueButton;

	/// <summary>
	/// Event to know the user chose to go into the stats menu (levelup)
	/// </summary>
	public Action EventGoToStatsMenu;

	/// <summary>
	/// Event to know that the registered user wants to play against someone
	/// </summary>
	public Action EventGoToEnemySelection;

	/// <summary>
	/// Event to know that we need to go to the league menu
	/// </summary>
	public Action EventGoToLeagueMenu;

	/// <summary>
	/// The animate XP sound.
	/// </summary>
	public AudioClip _animateXpSound;
	
	/// <summary>
	/// The animate soft currency sound.
	/// </summary>
	public AudioClip _animateSoftCurrencySound;

	public AudioClip _animateRewardNewLine;
	#endregion

	#region private vars
	protected AudioSource _animateXpSoundChannel;
	protected AudioSource _animateSoftCurrencySoundChannel;
	#endregion	
	
	/// <summary>
	/// Must run before any animation, since it allocates the per-line arrays and clears the flags
	/// and level-up totals from the last fight.
	/// </summary>
	protected void Init()
	{
		_txtScReward = new SpriteText[MAX_REWARD_SOURCES];
		_txtXpReward = new SpriteText[MAX_REWARD_SOURCES];
		_scReward	= new int[MAX_REWARD_SOURCES];
		_xpReward	= new int[MAX_REWARD_SOURCES];
		_scPartial  = new int[MAX_REWARD_SOURCES];
		_xpPartial 	= new int[MAX_REWARD_SOURCES];
		_scAnimationFinished = new bool[MAX_REWARD_SOURCES];
		_xpAnimationFinished = new bool[MAX_REWARD_SOURCES];
		for (int i = 0; i < MAX_REWARD_SOURCES; ++i)
		{
			_scAnimationFinished[i] = false;
			_xpAnimationFinished[i] = false;
		}
	
		_animateProgressBar = true;		
		_ready = false;
		_levelUp = false;
		_statsRewarded = 0;
		_hardCurrencyRewarded = 0;
		_xpSuffix = LocaleManager.GetString(_xpTextId);
	}

	/// <summary>
	/// Counts one reward line's XP into the bar, crossing level boundaries as needed, then hands
	/// off to AnimateNextLine. lineIndex must be below MAX_REWARD_SOURCES.
	/// </summary>
	protected IEnumerator AnimateXpBar(int lineIndex, int maxLines)
	{
		
		if (_animateXpSoundChannel == null || !_animateXpSoundChannel.isPlaying)
		{
			_animateXpSoundChannel = SoundManager.Instance.PlaySoundEffect(_animateXpSound, true);
		}

		_xpAnimationFinished[lineIndex] = false;

		float xpCurrent = _xpCurrent;
		int xpReward = _xpReward[lineIndex];			// How much XP is the source telling us
		// Indexing by _level assumes it lies within the table. The loop below clamps it to the
		// last entry.
		int requiredXp = _levelTable.Table[_level].RequiredXP;
		SpriteText txtSource = _txtXpReward[lineIndex]; // Text to show the source xp
		_xpProgressBar.Value = xpCurrent / requiredXp;
		_txtXpProgress.Text = "" + (int)xpCurrent + "/" + requiredXp + " " + _xpSuffix;
		
		if (xpReward > 0)
		{
			float sourceXp = _xpPartial[lineIndex];
			int sourceXpTotal = _xpPartial[lineIndex] + xpReward;
			// The step is worked out once from the first frame's deltaTime and reused every frame,
			// so one line's fill takes about 100 / _progressBarSpeed frames whatever the frame
			// rate. Example: 250 XP at speed 50 gives 2.5 * 0.02 * 50 = 2.5 XP per frame at 50
			// fps.
			float xpPerPecentage = (xpReward / 100f) * Time.deltaTime * _progressBarSpeed;
			float totalXp = _xpCurrent + xpReward;
			int levelCap = _levelTable.Table.Length - 1;

			while (xpCurrent < totalXp)
			{
				requiredXp = _levelTable.Table[_level].RequiredXP;
				_xpProgressBar.Value = xpCurrent / requiredXp;
				xpCurrent += xpPerPecentage;
				sourceXp += xpPerPecentage;
				_txtXpProgress.Text = "" + (int)xpCurrent + "/" + _levelTable.Table[_level].RequiredXP + " " + _xpSuffix;
				txtSource.Text = "+" + ((int)sourceXp).ToString();
				// On a level-up the bar restarts at zero and the XP still owed is cut by the old
				// level's requirement, so one reward can cross several levels in a single run.
				if (xpCurrent >= requiredXp && (totalXp - requiredXp) >= 0)
				{
					xpCurrent = 0;
					++_level;
					// At the last table entry the surplus XP is dropped and the bar is left full
					// at the cap's requirement, with no reward granted for that step.
					if (_level > levelCap)
					{
						totalXp = requiredXp;
						_level = levelCap;
						break;
					}
					_levelUp = true;
					// The rewards are truncated per level and summed, so fractional multipliers
					// can lose up to one point per level crossed.
					_statsRewarded += (int)(_levelTable.Table[_level].AdditionalStatPoints * _playerProfile.GetStatsMultiplier());
					_hardCurrencyRewarded += (int)(_levelTable.Table[_level].LevelReward.HardCurrency
						* _playerProfile.GetHcMultiplier());
					// Sends the running totals for all levels crossed so far, not only this
					// level's share.
					FlurryManager.Instance.GameLevelUp(0, _hardCurrencyRewarded, 
						_statsRewarded);
					totalXp -= requiredXp;
					requiredXp = _levelTable.Table[_level].RequiredXP;
					_txtLevel.Text = _level.ToString();
				}
				
				// When _animateProgressBar is false the whole loop runs inside one frame.
				if (_animateProgressBar)
					yield return null;
			}
			
			// The fractional overshoot from the last step is dropped here, so the shown value is
			// the exact sum.
			_xpCurrent = (int)totalXp;
			_txtXpProgress.Text = "" + (_xpCurrent) + "/" + _levelTable.Table[_level].RequiredXP + " " + _xpSuffix;

			// Partial and final results
			_xpPartial[lineIndex] = sourceXpTotal;
			txtSource.Text = "+" + sourceXpTotal.ToString();
		}
		
		_xpAnimationFinished[lineIndex] = true;

		if (_animateXpSoundChannel != null)
		{
			_animateXpSoundChannel.Stop();
			_animateXpSoundChannel = null;
		}

		AnimateNextLine(lineIndex + 1, maxLines);
	}
	
	/// <summary>
	/// Counts one reward line's SC into the total and the line label. It runs alongside
	/// AnimateXpBar for the same line.
	/// </summary>
	protected IEnumerator AnimateSoftCurrency(int lineIndex, int maxLines)
	{

		_scAnimationFinished[lineIndex] = false;

		SpriteText txtSource = _txtScReward[lineIndex];
		int scReward = _scReward[lineIndex];
		int finalSc = _scTotal + scReward;
		int totalSc = _scTotal;
		int sourceSc = _scPartial[lineIndex];
		int sourceScTotal = _scPartial[lineIndex] + scReward;
		float deltaSc = 0;
		// The step scales with the reward, so every line takes about 100 / _softCurrencySpeed
		// seconds. A zero reward skips the loop.
		float increment = (scReward / 100f) * _softCurrencySpeed;
		while (sourceSc + deltaSc < sourceScTotal)
		{
			deltaSc += increment * Time.deltaTime;
			_txtTotalSc.Text = "" + (totalSc + (int)deltaSc);
			txtSource.Text = "+" + (sourceSc + (int)deltaSc).ToString();
			
			if (_animateProgressBar)
				yield return null;
		}
		
		// Writes exact values after the loop because the truncated running count can fall short.
		_txtTotalSc.Text = "" + (finalSc);
		_scPartial[lineIndex] = sourceScTotal;
		txtSource.Text = "+" + sourceScTotal.ToString();
		_scTotal += scReward;
		_scAnimationFinished[lineIndex] = true;

		if (_animateSoftCurrencySoundChannel != null)
		{
			_animateSoftCurrencySoundChannel.Stop();
			_animateSoftCurrencySoundChannel = null;
		}

		AnimateNextLine(lineIndex + 1, maxLines);
	}

	/// <summary>
	/// Both coroutines for a line end here, so only the second to finish starts the next line or
	/// enables the buttons. The flag check keeps it from running twice.
	/// </summary>
	private void AnimateNextLine(int lineIndex, int maxLines)
	{
		if (lineIndex < maxLines)
		{
			// lineIndex is at least 1 here, since both callers pass their own index + 1.
			if (_scAnimationFinished[lineIndex - 1] && _xpAnimationFinished[lineIndex - 1])
			{
				StartCoroutine(AnimateXpBar(lineIndex, maxLines));
				StartCoroutine(AnimateSoftCurrency(lineIndex, maxLines));
			}
		}
		else
		{
			// maxLines must be at least 1 and no more than MAX_REWARD_SOURCES, or this indexing
			// throws.
			if (_scAnimationFinished[maxLines - 1] && _xpAnimationFinished[maxLines - 1])
			{
				_ready = false;		// Disable it again, at the end of the update we will handle the user input
				_animateProgressBar = true; // for next fight
				EnableButtons();
			}
		}
		
		// Plays once for each of the two finishing coroutines of every line, including the last
		// one.
		SoundManager.Instance.PlaySoundEffect(_animateRewardNewLine);
	}
	
	protected void SetupXpBar(GameObject window)
	{
		GameObject obj;
		obj = window.transform.Find("iconXP/XPbar").gameObject;
		_xpProgressBar  = obj.GetComponent<UIProgressBar>();
		obj = window.transform.Find("iconXP/LevelLabel").gameObject;
		_txtLevel = obj.GetComponent<SpriteText>();
		_txtLevel.Text = _level.ToString();
		obj = window.transform.Find("iconXP/XPAmountLabel").gameObject;
		_txtXpProgress = obj.GetComponent<SpriteText>();
	}
	
	/// <summary>
	/// The level-up window is searched by fixed child paths, so renaming prefab children breaks
	/// this.
	/// </summary>
	public void ShowLevelUp(int level, int earnedSkillPoints, int earnedHardCurrency)
	{
		_levelUpWindow = WindowManager.Instance.CreateWindow(_levelUpPrefab);
		SetupMultiplier(_levelUpWindow.transform.Find("AnchorLeft/Texts/multiplierHC").gameObject, MultiplierHc);
		SetupMultiplier(_levelUpWindow.transform.Find("AnchorLeft/Texts/multiplierStats").gameObject, MultiplierStats);
		_levelUpWindow.transform.Find("AnchorLeft/Texts/LevelLabel").GetComponent<SpriteText>().Text = level.ToString();
		_levelUpWindow.transform.Find("AnchorLeft/Texts/SkillPointsLabel").GetComponent<SpriteText>().Text = "+" + earnedSkillPoints;
		_levelUpWindow.transform.Find("AnchorLeft/Texts/HCLabel").GetComponent<SpriteText>().Text = "+" + earnedHardCurrency;
		
		if (SettingsManager.Instance.SFXEnabled)
		{
			AudioSource source = _levelUpWindow.GetComponent<AudioSource>();
			source.Play();
		}
		
		_levelUpContinueButton = _levelUpWindow.transform.Find("AnchorRight/buttonBack").GetComponent<UIButton>();
		// Only a tap moves on to the stats menu. Other pointer events are ignored in
		// ContinueToStatsMenu.
		_levelUpContinueButton.AddInputDelegate(ContinueToStatsMenu);
	}

	/// <summary>
	/// Enables the next view options
	/// </summary>
	protected virtual void EnableButtons()
	{
	}
	
	protected void ContinueToStatsMenu(ref POINTER_INFO inf)
	{
		if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP && EventGoToStatsMenu != null)
		{
		// Closes every open window, including the level-up one, before raising the event.
		WindowManager.Instance.CloseAllWindows();
			EventGoToStatsMenu();
		}
	}
	
	protected void MoreGames(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PlayHavenManagerWrapper.Instance.ShowMoreGames("CombatWindow");
		}
	}

	private void HandleBuyResult(StoreData storeData, BuyHelper.BuyResult result)
	{
		if (result == BuyHelper.BuyResult.Success)
		{
			_playerProfile.AddPointsStatPoints(_statPointsOffer.StatPoints);
		}
		else
		{
			PopupManager.Instance.ShowSimplePopup("Purchase Fail", "Your purchase cannot be completed", PopupManager.PopupType.Small);
		}
	}
	
	protected void SetupMultiplier(GameObject go, float multiplier)
	{
		// Multipliers of 1 or below hide their label instead of showing "x1".
		if (multiplier > 1)
		{
			go.GetComponent<SpriteText>().Text = "x" + multiplier;
		}
		else
		{
			go.SetActiveRecursively(false);
		}
	}	
}
