using System;
using UnityEngine;

/// <summary>
/// Game-center hooks. Every query returns false; achievements and scores are handed to GameCenterManager.
/// </summary>
public class GameCenterControl : MonoBehaviour
{
    private bool _receivedTotalFriendsCount;
    private bool _receivedGameFriendsCount;
    private bool _sentFriendsCountEvent;

    private static GameCenterControl _instance = null;
    public static GameCenterControl Instance
    {
        get
        {
            // Unity's bool conversion also treats a destroyed instance as missing, so the scene
            // lookup runs again in that case.
            if (_instance == null || !_instance) // if this was executed from a Awake event it returns true as well, as it's not actually initialized yet...
                _instance = FindObjectOfType(typeof(GameCenterControl)) as GameCenterControl;
            return _instance;
        }
    }

    /// <summary>
    /// Subscribers are forwarded straight to GameCenterManager's static events. Removing one needs
    /// the same delegate that was added.
    /// </summary>
    public event System.Action PlayerAuthenticated 
    {
        add { GameCenterManager.playerAuthenticated += value; }
        remove { GameCenterManager.playerAuthenticated -= value; }
    }

    public event System.Action<string> PlayerFailedToAuthenticate 
    {
        add { GameCenterManager.playerFailedToAuthenticate += value; }
        remove { GameCenterManager.playerFailedToAuthenticate -= value; }
    }

    public int TotalFriendsCount { get; private set; }
    public int GameFriendsCount { get; private set; }

    /// <summary>
    /// Determines whether GameCenter is <b>available</b> or not for the current device.
    /// If this returns false, no need to make more calls to this class for this device.
    /// </summary>
    public bool IsGameCenterAvailable()
    {
        // This always returns false, so callers can skip every other call on this class.
        return false;
    }

    public void Authenticate()
    {
    }
    /// <summary>
    /// Determines whether GameCenter has been initialized and has a user.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is authenticated; otherwise, <c>false</c>.
    /// </returns>
    public bool IsAuthenticated()
    {
        return false;
    }

    public void ShowCompletionBanner()
    {
    }

    public void ReportAchievement(string identifier, float percent)
    {
        GameCenterManager.reportAchievement(identifier, percent);
    }

    public void ReportScore(int score, string leaderBoardId)
    {
        GameCenterManager.reportScore(score, leaderBoardId);
    }
}
