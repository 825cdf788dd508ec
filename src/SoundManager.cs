using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects and crowd sounds through AudioSource channels on its own GameObject,
/// honouring the SFX and crowd options.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public int _maxChannels = 8;

	private static SoundManager _instance;
	private List<AudioSource> _channels = new List<AudioSource>();

	public static SoundManager Instance
	{
		get { return _instance; }
	}

	#region Unity Namesake Methods
	private void Awake()
	{
		_instance = this;
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
	#endregion

	#region Public Methods
	public AudioSource PlaySoundEffect(AudioClip clip)
	{
		return PlaySoundEffect(clip, false);
	}

	/// <summary>
	/// Returns the channel playing the clip, or null when nothing plays (no clip, SFX off).
	/// </summary>
	public AudioSource PlaySoundEffect(AudioClip clip, bool loop)
	{
		if (clip == null || !SettingsManager.Instance.SFXEnabled)
		{
			return null;
		}
		return Play(clip, loop);
	}

	/// <summary>
	/// Returns the channel playing the crowd clip, or null when the crowd option is off.
	/// </summary>
	public AudioSource PlayCrowdSound(AudioClip clip)
	{
		if (clip == null || !SettingsManager.Instance.CrowdFeedback)
		{
			return null;
		}
		return Play(clip, false);
	}

	/// <summary>
	/// Stops every channel playing the clip.
	/// </summary>
	public void StopSFX(AudioClip clip)
	{
		foreach (AudioSource channel in _channels)
		{
			if (channel.clip == clip && channel.isPlaying)
			{
				channel.Stop();
			}
		}
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Uses an idle channel, adds one while under _maxChannels, else takes over the first
	/// non-looping channel; with every channel looping nothing plays.
	/// </summary>
	private AudioSource Play(AudioClip clip, bool loop)
	{
		AudioSource channel = _channels.Find(c => !c.isPlaying);
		if (channel == null && _channels.Count < _maxChannels)
		{
			channel = gameObject.AddComponent<AudioSource>();
			_channels.Add(channel);
		}
		if (channel == null)
		{
			channel = _channels.Find(c => !c.loop);
		}
		if (channel == null)
		{
			return null;
		}
		channel.Stop();
		channel.clip = clip;
		channel.loop = loop;
		channel.Play();
		return channel;
	}
	#endregion
}
