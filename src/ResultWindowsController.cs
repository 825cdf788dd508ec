/*
 * Runs the result screens shown after a fight. Awake instantiates the victory, defeat and
 * tournament-victory overlays from their prefabs and hides them. It also fetches the victory and
 * defeat window controllers from the same GameObject; every setter and window call forwards to
 * those controllers, so Awake must run first. The setters copy callbacks, reward multipliers and
 * tournament data onto one or both controllers, while the Show and Hide methods switch the
 * overlays on and off.
 */
using UnityEngine;
using System;

public class ResultWindowsController : MonoBehaviour
{
    enum CombatState
    {
        incomplete,
        finished,
        invictus

    }

    private const int MAX_TOURNAMENT_COMBATS = 10;
    private const int MAX_REWARD_SOURCES = 4;

    #region public variables
    public GameObject _victoryFeedbackPrefab;
    GameObject _victoryFeedback;

    public GameObject _tournamentVictoryFeedbackPrefab;
    GameObject _tournamentVictoryFeedback;

    public GameObject _defeatFeedbackPrefab;
    GameObject _defeatFeedback;


    public GameObject _levelUpPrefab;

    [TextId]
    public string _feedbackTournamentWinnerTextId = "";
    [TextId]
    public string _feedbackTournamentInvictusTextId = "";

    #endregion

    #region private variables

    CombatDefeatWindowController _combatDefeatWindowController;
    CombatVictoryWindowController _combatVictoryWindowController;

    #endregion

    #region public functions
    /// <summary>
    /// Only the defeat controller receives this callback; the victory controller is left unchanged.
    /// </summary>
    public void SetEventRestartBattle(Action e)
    {
        _combatDefeatWindowController.EventRestartBattle = e;
    }

    public void SetEventGoToEnemySelection(Action e)
    {
        _combatDefeatWindowController.EventGoToEnemySelection = e;
        _combatVictoryWindowController.EventGoToEnemySelection = e;
    }

    public void SetEventGoToLeagueMenu(Action e)
    {
        _combatDefeatWindowController.EventGoToLeagueMenu = e;
        _combatVictoryWindowController.EventGoToLeagueMenu = e;
    }

    public void SetEventGoToStatsMenu(Action e)
    {
        _combatDefeatWindowController.EventGoToStatsMenu = e;
        _combatVictoryWindowController.EventGoToStatsMenu = e;
    }

    /// <summary>
    /// Also wired to the defeat controller alone.
    /// </summary>
    public void SetEventEndCombat(Action<bool,bool,bool> e)
    {
        _combatDefeatWindowController.EventEndCombat = e;
    }

	/// <summary>
	/// Both controllers get the same four multipliers, so whichever window is shown uses the same
	/// values.
	/// </summary>
	public void SetMultipliers( float sc, float hc, float xp, float stats )
	{
		_combatVictoryWindowController.MultiplierSc = sc;
		_combatVictoryWindowController.MultiplierHc = hc;
		_combatVictoryWindowController.MultiplierXp = xp;
		_combatVictoryWindowController.MultiplierStats = stats;

		_combatDefeatWindowController.MultiplierSc = sc;
		_combatDefeatWindowController.MultiplierHc = hc;
		_combatDefeatWindowController.MultiplierXp = xp;
		_combatDefeatWindowController.MultiplierStats = stats;
	}

    #endregion

    #region unity runtime

    void Awake()
    {
        // Each overlay is a separate instantiated object, deactivated so none shows until a Show
        // method runs.
        _victoryFeedback = Instantiate(_victoryFeedbackPrefab) as GameObject;
        _victoryFeedback.SetActiveRecursively(false);

        _defeatFeedback = Instantiate(_defeatFeedbackPrefab) as GameObject;
        _defeatFeedback.SetActiveRecursively(false);

        _tournamentVictoryFeedback = Instantiate(_tournamentVictoryFeedbackPrefab) as GameObject;
        _tournamentVictoryFeedback.SetActiveRecursively(false);

        // Both components must sit on this GameObject; otherwise these are null and the later
        // forwarding calls throw.
        _combatDefeatWindowController = gameObject.GetComponent<CombatDefeatWindowController>();
        _combatVictoryWindowController = gameObject.GetComponent<CombatVictoryWindowController>();

        // Both windows share the same level-up prefab.
        _combatDefeatWindowController.LevelUpPrefab = _levelUpPrefab;
        _combatVictoryWindowController.LevelUpPrefab = _levelUpPrefab;
    }

    void Start()
    {
    }

    #endregion

    #region public methods

    /// <summary>
    /// Copied to both controllers so either result window can be shown next.
    /// </summary>
    public void Init(TournamentData  tournament, LevelTable levelTable, int level)
    {
        _combatDefeatWindowController.Tournament = tournament;
        _combatDefeatWindowController.LvlTable = levelTable;
        _combatDefeatWindowController.Level = level;

        _combatVictoryWindowController.Tournament = tournament;
        _combatVictoryWindowController.LvlTable = levelTable;
        _combatVictoryWindowController.Level = level;
    }

    public void ShowResultVictoryWindow( ResultVictoryData data )
    {
        _combatVictoryWindowController.ShowResultVictoryWindow(data);
    }

    public void ShowResultLoseWindow( ResultDefeatData data )
    {
        _combatDefeatWindowController.ShowResultDefeatWindow(data);
    }

    public void ShowVictoryFeedback(bool invictus, TournamentData tournament)
    {
        // The root is activated first because SetActiveRecursively turns on every child. The two
        // toggles that follow leave exactly one of InvictusText and VictoryText visible.
        _victoryFeedback.SetActiveRecursively(true);
        _victoryFeedback.transform.Find("InvictusText").gameObject.SetActiveRecursively(invictus);
        _victoryFeedback.transform.Find("VictoryText").gameObject.SetActiveRecursively(!invictus);
        // Children are found by path name, so renaming them in the prefab breaks these lookups.
        _victoryFeedback.transform.Find("Center/Progression").GetComponent<ProgressionController>().Show(tournament);
    }

    public void ShowDefeatFeedback(TournamentData tournament)
    {
        _defeatFeedback.SetActiveRecursively(true);
            _defeatFeedback.transform.Find("Center/Progression").GetComponent<ProgressionController>().Show(tournament);
    }

    public void ShowTournamentVictoryFeedback(bool invictus)
    {
        // The text id field is written directly into the SpriteText, and both branches then
        // activate the overlay.
        SpriteText text = _tournamentVictoryFeedback.transform.Find("TournamentVictoryText").GetComponent<SpriteText>();

        if (invictus == false)
        {
            text.Text = _feedbackTournamentWinnerTextId;
            _tournamentVictoryFeedback.SetActiveRecursively(true);
        }
        else
        {
            text.Text = _feedbackTournamentInvictusTextId;
            _tournamentVictoryFeedback.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// Hides the whole overlay, children included.
    /// </summary>
    public void HideVictoryFeedback()
    {
        _victoryFeedback.SetActiveRecursively(false);
    }

    public void HideDefeatFeedback()
    {
        _defeatFeedback.SetActiveRecursively(false);
    }

    public void HideTournamentVictoryFeedback()
    {
        _tournamentVictoryFeedback.SetActiveRecursively(false);
    }

    #endregion
}
