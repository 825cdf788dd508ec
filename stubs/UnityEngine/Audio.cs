// Part of the plain stand-in for the Unity engine: AudioClip and AudioSource (timed by the clip length, nothing heard).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		[SerializeField]
		float _length = 0f;

		public float length { get { return _length; } }
	}

	public class AudioSource : Behaviour
	{
		#region Fields
		[SerializeField]
		AudioClip _clip;
		[SerializeField]
		bool _loop;
		float _playedTime;
		#endregion

		public AudioClip clip
		{
			get { return _clip; }
			set { _clip = value; }
		}

		public bool loop
		{
			get { return _loop; }
			set { _loop = value; }
		}

		public bool isPlaying { get; private set; }

		/// <summary>Plays until the clip's length has passed (a clip of length 0 stops on the next frame) unless looping.</summary>
		public void Play()
		{
			if (_clip == null)
				return;
			isPlaying = true;
			_playedTime = 0f;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		/// <summary>Audio runs on unscaled time.</summary>
		internal void Advance(float hostDelta)
		{
			if (!isPlaying || !_enabled)
				return;
			_playedTime += hostDelta;
			if (!_loop && (_clip == null || _playedTime >= _clip.length))
				isPlaying = false;
		}
	}
}
