// Stands in for the game-center plugin. The player is never signed in here, so neither event is
// raised.
using System;

public static class GameCenterManager
{
#pragma warning disable 67
	public static event Action playerAuthenticated;
	public static event Action<string> playerFailedToAuthenticate;
#pragma warning restore 67
}
