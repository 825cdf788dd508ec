/*
 * Plays a combat participant's sounds through SoundManager.Instance from banks of clips. The On*
 * methods play a random clip from one bank, and PlayEventClip plays a clip named by a bank keyword
 * plus an index. PlayRandomEventClip plays either a voice-over from the subset chosen by
 * SetUpRandomVoiceSounds or the victory clip chosen once in Awake, so voice-over events play
 * nothing until that subset is filled. StopSFX stops four of the banks.
 */
using UnityEngine;
using System.Collections;

public class ParticipantSoundController : MonoBehaviour 
{	
	// ################################## PUBLIC VARIABLES
	
	public AudioClip[] _damageWeakClip;
	public AudioClip[] _damageStrongClip;
	public AudioClip[] _blockClip;
	public AudioClip[] _slowDownClip;
	public AudioClip[] _raiseShieldClip;
	
	[LateAttribute]public AudioClip[] _voicesOver;
	[HideInInspector]public string[] _voicesOverIds;
	[LateAttribute]public AudioClip[] _victoryClip;
	[HideInInspector]public string[] _victoryClipIds;
	
	public AudioClip[] _screams;
	public AudioClip[] _effects;
	public AudioClip[] _combat;
	
	/// <summary>
	/// Chosen once in Awake, so every random victory event on this object plays the same clip.
	/// </summary>
	private AudioClip _randomVictoryClip;
	
	// PRIVATE
	private ArrayList _randomVoices;
	private ArrayList _selectedRandomVoiceOver;
	private int _stagesToPlay;

    /// <summary>
    /// Each access builds a new LateList from the clip array and its ids.
    /// </summary>
    public LateList<AudioClip> VoiceOverClips { get { return new LateList<AudioClip>(_voicesOver, _voicesOverIds); } }
	public LateList<AudioClip> VictoryClip { get { return new LateList<AudioClip>(_victoryClip, _victoryClipIds); } }
	public AudioClip[] DamageStrongClip { get { return _damageStrongClip; } }
	public AudioClip[] DamageWeakClip { get { return _damageWeakClip; } }
	public AudioClip[] SlowDownClip { get { return _slowDownClip; } }
	public AudioClip[] RaiseShieldClip { get { return _raiseShieldClip; } }
	public AudioClip[] BlockClip { get { return _blockClip; } }
	
	public AudioClip[] ScreamsClips { get { return _screams; } }
	public AudioClip[] EffectsClips { get { return _effects; } }
	public AudioClip[] CombatClips { get { return _combat; } }
	
	
	
	// ################################## PUBLIC METHODS
	
	public void Awake()
	{
		_selectedRandomVoiceOver = new ArrayList();
		_randomVoices = new ArrayList();
		
		if (_victoryClip != null && _victoryClip.Length > 0)
		{
			// Integer Random.Range excludes its maximum, so the index stays inside the array.
			_randomVictoryClip = _victoryClip[Random.Range(0, _victoryClip.Length)];
		}
	}
	
	public void SetUpRandomVoiceSounds(int numOfStages)
	{
        _stagesToPlay = numOfStages;

		// Picks only when there are enough clips; otherwise nothing is picked. Retrying on
		// duplicates keeps the picks distinct, e.g. 3 stages from 5 clips gives 3 different
		// indices.
		if (numOfStages <= VoiceOverClips.Length)
		{
			// pick random stages to play voice over
			for (int i = 0; i < numOfStages; i++)
			{
				int randomStage = Random.Range(0, VoiceOverClips.Length);
				
				while(_selectedRandomVoiceOver.Contains(randomStage))
				{
					randomStage = Random.Range(0, VoiceOverClips.Length);
				}
				_selectedRandomVoiceOver.Add(randomStage);
			}
			// store chosen stages clips in a list
			for (int j = 0; j < _selectedRandomVoiceOver.Count; j++)
			{
				_randomVoices.Add(VoiceOverClips[(int)_selectedRandomVoiceOver[j]]);
			}
		}
	}
	
	public void OnSlowDown()
	{
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_slowDownClip));
	}
	
	public void OnRaiseShield()
	{
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_raiseShieldClip));
	}
	
	public void OnDamageWeak()
	{
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_damageWeakClip));
	}
	
	public void OnDamageStrong()
	{
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_damageStrongClip));
	}
	
	public void OnBlock()
	{
		SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_blockClip));
	}

	public void PlayRandomEventClip(string name)
	{
		// Contains is case-sensitive, so "VoiceOver" routes here while PlayEventClip looks for
		// "Voiceover".
		if (name.Contains("VoiceOver"))
		{
			// _stagesToPlay is passed by reference so each played voice-over lowers the stored
			// count.
			AudioClip[] clips = (AudioClip[])_randomVoices.ToArray(typeof(AudioClip));
			ExecuteRandomClip(clips, ref _stagesToPlay);
		}
		if (name.Contains("Victory"))
		{
			SoundManager.Instance.PlaySoundEffect(_randomVictoryClip);
		}
	}
	
	private void ExecuteRandomClip(AudioClip[] clips, ref int stagesToPlay)
	{
		int randomIndex = 0;
		
		if (stagesToPlay > 0)
		{
			// Clips may repeat, since a played index stays in the list; with an empty list the
			// index is 0 and the check below plays nothing.
			randomIndex = Random.Range(0, clips.Length);
		}
		else
		{
			randomIndex = stagesToPlay;
		}
		
		if (randomIndex < clips.Length)
		{
			SoundManager.Instance.PlaySoundEffect(clips[randomIndex]);
			// Counts the stages left down to 0; from then on the first chosen clip plays.
			if (stagesToPlay > 0)
				stagesToPlay--;
		}
    }

    protected AudioClip GetRandomSFXFromBank(AudioClip[] bank)
    {
        int numOfClips = bank.Length;
        // An empty bank returns null, and the On* methods still pass that result to
        // PlaySoundEffect.
        if (numOfClips > 0)
        {
            int clipIndex = UnityEngine.Random.Range(0, numOfClips);
            return bank[clipIndex];
        }

        return null;
    }
	
	// ################################## VIRTUAL METHODS
	
	public virtual void PlayEventClip(string name)
	{
		// Each keyword block runs on its own, so every keyword found in the name is tried. The
		// name must start with the keyword followed by a number: "Screams3" plays _screams[3].
		// int.Parse throws if the rest is not an integer, and an index past the bank only logs a
		// warning.
		if (name.Contains("Voiceover"))
		{
			int clipIndex = int.Parse(name.Substring("Voiceover".Length));
			if (clipIndex < VoiceOverClips.Length)
			{
				SoundManager.Instance.PlaySoundEffect(VoiceOverClips[clipIndex]);
			}
			else
			{
				Debug.LogWarning("SoundClip not found: " + name);
			}
		}
		
		if (name.Contains("Screams"))
		{
			int clipIndex = int.Parse(name.Substring("Screams".Length));
			if (clipIndex < ScreamsClips.Length)
			{
				SoundManager.Instance.PlaySoundEffect(ScreamsClips[clipIndex]);
			}
			else
			{
				Debug.LogWarning("SoundClip not found: " + name);
			}
		}
		
		if (name.Contains("Effects"))
		{
			int clipIndex = int.Parse(name.Substring("Effects".Length));
			if (clipIndex < EffectsClips.Length)
			{
				SoundManager.Instance.PlaySoundEffect(EffectsClips[clipIndex]);
			}
			else
			{
				Debug.LogWarning("SoundClip not found: " + name);
			}
		}
		
		if (name.Contains("Combat"))
		{
			int clipIndex = int.Parse(name.Substring("Combat".Length));
			if (clipIndex < CombatClips.Length)
			{
				SoundManager.Instance.PlaySoundEffect(CombatClips[clipIndex]);
			}
			else
			{
				Debug.LogWarning("SoundClip not found: " + name);
			}
		}
		
		if (name.Contains("Block"))
		{
			int clipIndex = int.Parse(name.Substring("Block".Length));
			if (clipIndex < BlockClip.Length)
			{
				SoundManager.Instance.PlaySoundEffect(BlockClip[clipIndex]);
			}
			else
			{
				Debug.LogWarning("SoundClip not found: " + name);
			}
		}
		
		if (name.Contains("DamageStrong"))
		{
			int clipIndex = int.Parse(name.Substring("DamageStrong".Length));
			if (clipIndex < DamageStrongClip.Length)
			{
				SoundManager.Instance.PlaySoundEffect(DamageStrongClip[clipIndex]);
			}
			else
			{
				Debug.LogWarning("SoundClip not found: " + name);
			}
		}
		
		if (name.Contains("DamageWeak"))
		{
			int clipIndex = int.Parse(name.Substring("DamageWeak".Length));
			if (clipIndex < DamageWeakClip.Length)
			{
				SoundManager.Instance.PlaySoundEffect(DamageWeakClip[clipIndex]);
			}
			else
			{
				Debug.LogWarning("SoundClip not found: " + name);
			}
		}
		
		if (name.Contains("SlowDown"))
		{
			int clipIndex = int.Parse(name.Substring("SlowDown".Length));
			if (clipIndex < SlowDownClip.Length)
			{
				SoundManager.Instance.PlaySoundEffect(SlowDownClip[clipIndex]);
			}
			else
			{
				Debug.LogWarning("SoundClip not found: " + name);
			}
		}
		
		if (name.Contains("RaiseShield"))
		{
			int clipIndex = int.Parse(name.Substring("RaiseShield".Length));
			if (clipIndex < RaiseShieldClip.Length)
			{
				SoundManager.Instance.PlaySoundEffect(RaiseShieldClip[clipIndex]);
			}
			else
			{
				Debug.LogWarning("SoundClip not found: " + name);
			}
		}
		
		// Unlike the "Victory" branch of PlayRandomEventClip, this plays a specific victory clip
		// by index.
		if (name.Contains("Victory"))
		{
			int clipIndex = int.Parse(name.Substring("Victory".Length));
			if (clipIndex < VictoryClip.Length)
			{
				SoundManager.Instance.PlaySoundEffect(VictoryClip[clipIndex]);
			}
			else
			{
				Debug.LogWarning("SoundClip not found: " + name);
			}
		}
	}
	
	public void StopSFX()
	{
		// Damage, block, slow-down, shield and victory clips are not stopped here.
		for (int i = 0; i < _voicesOver.Length; i++)
		{
			SoundManager.Instance.StopSFX(_voicesOver[i]);
		}
		for (int i = 0; i < _combat.Length; i++)
		{
			SoundManager.Instance.StopSFX(_combat[i]);
		}
		for (int i = 0; i < _effects.Length; i++)
		{
			SoundManager.Instance.StopSFX(_effects[i]);
		}
		for (int i = 0; i < _screams.Length; i++)
		{
			SoundManager.Instance.StopSFX(_screams[i]);
		}
	}
}
