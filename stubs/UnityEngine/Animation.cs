// Part of the plain stand-in for the Unity engine: Animation with its clips and states (timed, nothing drawn), AnimationCurve and Keyframe.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		[SerializeField]
		float _length = 0f;
		[SerializeField]
		WrapMode _wrapMode;

		public float length { get { return _length; } }

		public WrapMode wrapMode
		{
			get { return _wrapMode; }
			set { _wrapMode = value; }
		}
	}

	public class AnimationState
	{
		#region Fields
		readonly Animation _owner;
		float _time;
		bool _atEnd;
		internal float _fadeOut = -1f;
		#endregion

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			_owner = owner;
			this.clip = clip;
			this.name = name;
		}

		#region Properties
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }

		public float length { get { return clip != null ? clip.length : 0f; } }

		public float time
		{
			get { return _time; }
			set
			{
				_time = value;
				_atEnd = false;
			}
		}

		/// <summary>
		/// time / length; keeps rising past 1 on Loop, PingPong and ClampForever. A clip of length 0 is at 1 once
		/// it has run a frame.
		/// </summary>
		public float normalizedTime
		{
			get { return length > 0f ? _time / length : _atEnd ? 1f : 0f; }
			set { time = value * length; }
		}

		internal WrapMode EffectiveWrapMode
		{
			get
			{
				if (wrapMode != WrapMode.Default)
					return wrapMode;
				if (clip != null && clip.wrapMode != WrapMode.Default)
					return clip.wrapMode;
				return _owner.wrapMode == WrapMode.Default ? WrapMode.Once : _owner.wrapMode;
			}
		}
		#endregion

		internal void Stop()
		{
			enabled = false;
			time = 0f;
			_fadeOut = -1f;
		}

		/// <summary>
		/// Moves the state on by the frame's delta times its speed; Once stops at the end and rewinds.
		/// </summary>
		internal void Advance(float deltaTime)
		{
			if (_fadeOut >= 0f)
			{
				_fadeOut -= deltaTime;
				if (_fadeOut <= 0f)
				{
					Stop();
					return;
				}
			}
			_time += deltaTime * speed;
			bool ended = length <= 0f ? true : speed >= 0f ? _time >= length : _time <= 0f;
			if (!ended)
				return;
			if (EffectiveWrapMode == WrapMode.Once)
			{
				Stop();
				return;
			}
			if (length <= 0f)
			{
				_time = 0f;
				_atEnd = true;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		#region Fields
		[SerializeField]
		AnimationClip _clip;
		[SerializeField]
		List<AnimationClip> _clips = new List<AnimationClip>();
		[SerializeField]
		bool _playAutomatically = true;
		[SerializeField]
		WrapMode _wrapMode;
		List<AnimationState> _states;
		bool _autoPlayed;
		#endregion

		#region Properties
		public AnimationClip clip
		{
			get { return _clip; }
			set { _clip = value; }
		}

		public WrapMode wrapMode
		{
			get { return _wrapMode; }
			set { _wrapMode = value; }
		}

		public bool isPlaying { get { return States.Any(s => s.enabled); } }

		public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.name == name); } }

		/// <summary>The states, one per clip (named after the clip) plus the default clip, built on first use.</summary>
		List<AnimationState> States
		{
			get
			{
				if (_states == null)
				{
					_states = new List<AnimationState>();
					foreach (AnimationClip c in _clips.Concat(new[] { _clip }))
					{
						if (c != null && !_states.Any(s => s.name == c.name))
							_states.Add(new AnimationState(this, c, c.name));
					}
				}
				return _states;
			}
		}

		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }
		#endregion

		#region Clips
		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState state = this[newName];
			if (state != null)
				state.clip = clip;
			else
				States.Add(new AnimationState(this, clip, newName));
		}

		public AnimationClip GetClip(string name) { return this[name]?.clip; }
		#endregion

		#region Playback
		public bool Play() { return _clip != null && Play(_clip.name); }

		/// <summary>
		/// Plays the state from its current time (a playing state does not rewind) and stops the others of its layer.
		/// </summary>
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			foreach (AnimationState other in States.Where(s => s != state && s.layer == state.layer))
				other.Stop();
			state.enabled = true;
			state.weight = 1f;
			state._fadeOut = -1f;
			return true;
		}

		/// <summary>
		/// Plays the state; the others of its layer go on playing for fadeLength seconds, then stop.
		/// </summary>
		public void CrossFade(string animation, float fadeLength)
		{
			AnimationState state = this[animation];
			if (state == null)
				return;
			// Unity ramps the old states' weights down and the new one's up over fadeLength. This
			// stub gives the new state full weight at once and leaves the old ones at their weight
			// until they stop.
			foreach (AnimationState other in States.Where(s => s != state && s.layer == state.layer && s.enabled))
				other._fadeOut = fadeLength;
			state.enabled = true;
			state.weight = 1f;
			state._fadeOut = -1f;
		}

		public void Stop()
		{
			foreach (AnimationState state in States)
				state.Stop();
		}

		public void Stop(string name) { this[name]?.Stop(); }

		public bool IsPlaying(string name) { return this[name]?.enabled == true; }

		internal void Advance(float deltaTime)
		{
			if (!_enabled)
				return;
			foreach (AnimationState state in States.ToArray())
			{
				if (state.enabled)
					state.Advance(deltaTime);
			}
		}

		internal override void Refresh()
		{
			if (_autoPlayed || _gameObject._isAsset || !_enabled || !_gameObject.activeInHierarchy)
				return;
			_autoPlayed = true;
			if (_playAutomatically)
				Play();
		}
		#endregion
	}

	[Serializable]
	public struct Keyframe
	{
		[SerializeField]
		float _time;
		[SerializeField]
		float _value;
		[SerializeField]
		float _inTangent;
		[SerializeField]
		float _outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			_time = time;
			_value = value;
			_inTangent = inTangent;
			_outTangent = outTangent;
		}

		public float time { get { return _time; } set { _time = value; } }
		public float value { get { return _value; } set { _value = value; } }
		public float inTangent { get { return _inTangent; } set { _inTangent = value; } }
		public float outTangent { get { return _outTangent; } set { _outTangent = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField]
		Keyframe[] _keys = new Keyframe[0];

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve() { }

		/// <summary>A copy of the keys, sorted by time.</summary>
		public Keyframe[] keys
		{
			get { return (Keyframe[])_keys.Clone(); }
			set { _keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
		}

		public int length { get { return _keys.Length; } }

		/// <summary>
		/// Unity adds nothing and returns -1 when a key already sits at that time. This stub
		/// inserts the duplicate ahead of the existing equal-time keys and returns its index.
		/// </summary>
		public int AddKey(Keyframe key)
		{
			var list = _keys.ToList();
			int index = list.Count(k => k.time < key.time);
			list.Insert(index, key);
			_keys = list.ToArray();
			return index;
		}

		/// <summary>
		/// Hermite interpolation between the keys around time; clamped to the first and last key outside them.
		/// </summary>
		public float Evaluate(float time)
		{
			if (_keys.Length == 0)
				return 0f;
			if (time <= _keys[0].time)
				return _keys[0].value;
			Keyframe last = _keys[_keys.Length - 1];
			if (time >= last.time)
				return last.value;
			int i = 0;
			while (_keys[i + 1].time < time)
				i++;
			Keyframe a = _keys[i], b = _keys[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f)
				return b.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
				+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}

		/// <summary>
		/// When timeStart equals timeEnd, Unity returns a curve with a single key; this stub still
		/// makes two keys at the same time with flat tangents.
		/// </summary>
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
	}
}
