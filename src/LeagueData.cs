/*
 * Asset holding one league's localized name and description text ids, its menu backgrounds and
 * environment map, and its tournaments grouped into named sets. Each asset keeps a direct
 * reference beside a hidden id string, and its property passes both to AssetId.Resolve.
 */
using UnityEngine;

public class LeagueData : ScriptableObject 
{
	[TextId]
	public string _leagueName;

	[TextId]
	public string _leagueDescription;

	[Late(AllowedAssets.Prefab)]
	public GameObject _leagueMenuBackground;
	[HideInInspector]
	public string _leagueMenuBackgroundId;

	[Late(AllowedAssets.Prefab)]
	public GameObject _statsMenuBackground;
	[HideInInspector]
	public string _statsMenuBackgroundId;

	[Late(AllowedAssets.Texture2D)]
	public Texture2D _leagueEnvironmentMap;
	[HideInInspector]
	public string _leagueEnvironmentMapId;

	/// <summary>
	/// A named group of tournaments, stored inline in the league asset by the Unity serializer.
	/// </summary>
	[System.Serializable]
	public class TournamentSet
    {
		[TextId]
		public string _tournamentSetName;

		public TournamentData[] _tournaments;

		public string TournamentSetName
		{
			get { return _tournamentSetName; }
			set { _tournamentSetName = value; }
		}

		public TournamentData[] Tournaments
		{
			get { return _tournaments; }
		}
	}

	public TournamentSet[] _tournamentSets;


    public string LeagueName
    {
        get
        {
            return _leagueName;
        }
    }

    public string LeagueDescription
    {
        get
        {
            return _leagueDescription;
        }
    }

    public GameObject LeagueMenuBackground
	{
		get { return AssetId.Resolve<GameObject>(_leagueMenuBackground, _leagueMenuBackgroundId); }
	}

	public GameObject StatsMenuBackground
	{
		get { return AssetId.Resolve<GameObject>(_statsMenuBackground, _statsMenuBackgroundId); }
	}

	public Texture2D LeagueEnvironmentMap
	{
		get { return AssetId.Resolve<Texture2D>(_leagueEnvironmentMap, _leagueEnvironmentMapId); }
	}

	public TournamentSet[] TournamentSets
	{
		get { return _tournamentSets; }
	}
    
}
