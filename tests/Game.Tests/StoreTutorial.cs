using UnityEngine;

/// <summary>
/// For the tests of other screens: a player past the store tutorial, as its last step leaves the
/// game (FinishedStoreTutorial set, then saved), so the store opens where it is asked to and the
/// enemy selection sells potions.
/// </summary>
public static class StoreTutorial
{
	public static GameManager Skip(GameManager game)
	{
		GameObject.Find("TutorialManager").GetComponent<TutorialManager>().FinishedStoreTutorial = true;
		game.SaveImmediately();
		return game;
	}
}
