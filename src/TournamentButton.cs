using UnityEngine;

public class TournamentButton : MonoBehaviour {

	
	/// <summary>
	/// The tournament, league and set indices this menu button stands for.
	/// </summary>
	public int TournamentIndex { get; set;  }
	
	public int LeagueIndex { get; set; }
	
	public int SetIndex { get; set; }
}
