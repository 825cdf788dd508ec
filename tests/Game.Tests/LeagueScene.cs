using System.Linq;
using UnityEngine;

/// <summary>
/// The LEAGUE_MENU scene as the tests build it (scenes are not written): "LeagueMenuController" with its
/// "PageList", the arrows, and the game's page, row, button, label and elite-window prefabs under
/// Resources/LeagueMenu; the league data is the LeagueManager's leagues.
/// </summary>
public static class LeagueScene
{
	#region Scene
	public static void Register()
	{
		EngineHost.RegisterScene("LEAGUE_MENU", Build);
	}

	/// <summary>
	/// The controller is made under an inactive root, so it wakes up with its fields set.
	/// </summary>
	public static void Build()
	{
		GameObject root = new GameObject("LeagueMenuController");
		root.SetActive(false);
		LeagueMenuController menu = root.AddComponent<LeagueMenuController>();
		menu._leagueData = GameObject.Find("LeagueManager").GetComponent<LeagueManager>().GetLeagues();
		StoreScene.Part<UIScrollList>(root, "PageList");
		menu._arrowRight = StoreScene.Part<MeshRenderer>(root, "ArrowRight").gameObject;
		menu._arrowLeft = StoreScene.Part<MeshRenderer>(root, "ArrowLeft").gameObject;

		menu._leaguePage = Prefab("Page");
		menu._comingSoonPage = Prefab("ComingSoon");
		menu._tournamentLine = Prefab("Row");
		menu._eliteTournamentLine = Prefab("EliteRow");
		menu._waveBar = Prefab("WaveBar");
		menu._labelNumber = Prefab("Number");
		menu._fadeBGPrefab = Prefab("Fade");
		menu._eliteTournamentWindowPrefab = Prefab("EliteWindow");
		menu._buttonLocked = Prefab("ButtonLocked");
		menu._buttonUnlocked = menu._buttonUnlockedElite = Prefab("ButtonOpen");
		menu._buttonWon = menu._buttonWonElite = Prefab("ButtonWon");
		menu._buttonInvictus = menu._buttonInvictusCN = menu._buttonInvictusTW = Prefab("ButtonInvictus");
		menu._buttonInvictusElite = menu._buttonInvictusEliteCN = menu._buttonInvictusEliteTW = menu._buttonInvictus;
		menu._tutorialLabel = "TutorialLabel";
		menu._tutorialLabelScale = Vector3.one;

		root.SetActive(true);
	}

	private static GameObject Prefab(string name)
	{
		return Resources.Load<GameObject>("LeagueMenu/" + name);
	}
	#endregion

	#region Looks and taps
	/// <summary>
	/// The button shown for a tournament of the set, once the pages are in the list (the menu's first frame).
	/// </summary>
	public static UIButton Button(int set, int tournament)
	{
		return GameObject.Find("LeagueMenuController").GetComponentsInChildren<TournamentButton>()
			.Single(b => b.SetIndex == set && b.TournamentIndex == tournament).GetComponent<UIButton>();
	}

	/// <summary>
	/// Locked, Open, Won or Invictus: the button prefab the menu chose.
	/// </summary>
	public static string Shows(int set, int tournament)
	{
		return Button(set, tournament).name.Replace("Button", "").Replace("(Clone)", "");
	}
	#endregion
}
