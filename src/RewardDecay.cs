/*
 * Four tunable float factors, one each for Xp and Sc in regular and in elite tournaments. They are
 * serialized inline by Unity, default to 1.0 and are exposed read-only.
 */
using UnityEngine;

[System.Serializable]
public class RewardDecay
{
	public float _regularTournamentXpFactor = 1.0f;
	public float _regularTournamentScFactor = 1.0f;
	public float _eliteTournamentXpFactor = 1.0f;
	public float _eliteTournamentScFactor = 1.0f;


	public float RegularTournamentXpFactor
	{
		get
		{
			return _regularTournamentXpFactor;
		}
	}
	
	public float RegularTournamentScFactor
	{
		get
		{
			return _regularTournamentScFactor;
		}
	}

	public float EliteTournamentXpFactor
	{
		get
		{
			return _eliteTournamentXpFactor;
		}
	}

	public float EliteTournamentScFactor
	{
		get
		{
			return _eliteTournamentScFactor;
		}
	}
}
