/*
 * Wraps the Animation component on the same object. Clips are registered on first use, and each
 * clip keeps a base speed that is multiplied by a shared time scale; the wrapper also adds
 * pause/resume and crossfade tracking. Every method that takes a clip calls AddClip first.
 * SetLength and SetSpeed store the base speed, while Resume, the TimeScale setter and crossfade
 * completion reapply base × scale to playing states. CrossFade clamps its target, and Update stops
 * everything once that target reaches the end.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class AnimationUtil : MonoBehaviour {
    /// <summary>
    /// Holds two parallel lists: the clip and its base speed share an index, and every add and
    /// remove touches both so they stay aligned.
    /// </summary>
    public class Properties
    {
        private List<AnimationClip> _states;
        public List<AnimationClip> States { get { return _states; } }

        private List<float> _speed;

        public Properties()
        {
            _states = new List<AnimationClip>();
            _speed = new List<float>();
        }

        public void Add( AnimationClip state )
        {
            _states.Add( state );
            _speed.Add( 1.0f );
        }

        /// <summary>
        /// The clip must be present. Otherwise IndexOf gives -1 and RemoveAt throws; the same holds
        /// for GetSpeed and SetSpeed.
        /// </summary>
        public void Remove( AnimationClip state )
        {
            int index = _states.IndexOf( state );
            _states.RemoveAt( index );
            _speed.RemoveAt( index );
        }

        public void Clear()
        {
            _states.Clear();
            _speed.Clear();
        }

        public bool Contains( AnimationClip state )
        {
            return _states.Contains( state );
        }

        public float GetSpeed( AnimationClip state )
        {
            int index = _states.IndexOf( state );
            return _speed[index];
        }
        public void SetSpeed( AnimationClip state, float speed )
        {
            int index = _states.IndexOf( state );
            _speed[index] = speed;
        }
    }

	private Animation _animation;
    private Properties _animationProperties;
    private bool _isPaused;
    /// <summary>
    /// The state being crossfaded into. It is non-null only while Update still waits for that state
    /// to reach the end.
    /// </summary>
    private AnimationState _crossfade;
    private AnimationClip _currentAnim;
    /// <summary>
    /// Multiplies every base speed. For example, base 1.5 at scale 2 plays at speed 3.
    /// </summary>
    private float _timeScale = 1.0f;

    public void Awake()
    {
        _animation = GetComponent<Animation>();
        _animationProperties = new Properties();
    }
    /// <summary>
    /// The Contains check makes repeat calls harmless: each clip enters the lists and the component
    /// once, under its own name.
    /// </summary>
    void AddClip( AnimationClip state )
    {
        if ( !_animationProperties.Contains( state ) )
        {
            _animationProperties.Add( state );
            _animation.AddClip( state, state.name );
        }
    }

	public void Update()
	{
		// ClampForever holds the target at normalizedTime 1 instead of wrapping. Once it gets
		// there, speeds are restored, the wrap mode returns to Once and all playback stops.
		if( !_isPaused && _crossfade != null && _crossfade.normalizedTime >= 1 )
		{
            foreach ( AnimationState state in _animation )
			{
                if (_animation.IsPlaying(state.name))
                {
                    state.speed = _animationProperties.GetSpeed(state.clip) * _timeScale;
                }
            }
			_crossfade.wrapMode = WrapMode.Once;
			_crossfade = null;

            Stop();
		}		
	}

    /// <summary>
    /// Zeroes every state, playing or not. With no states the loop body never runs, so _isPaused
    /// stays false.
    /// </summary>
    public void Pause()
    {
        foreach ( AnimationState state in _animation )
        {
            state.speed = 0.0f;
            _isPaused = true;
        }
	}
	
	/// <summary>
	/// Only playing states get base × scale back; the rest keep speed 0.
	/// </summary>
	public void Resume()
	{
		if( _isPaused )
		{
            foreach ( AnimationState state in _animation )
            {
                if ( _animation.IsPlaying( state.name ) )
                {
                    state.speed = _animationProperties.GetSpeed( state.clip ) * _timeScale;
                }
            }
			_isPaused = false;
		}
	}

    public float TimeScale
    {
        get
        {
            return _timeScale;
        }
        // While paused, the new scale is only stored, and Resume applies it later.
        set
        {
            _timeScale = value;

            if ( !_isPaused )
            {
                foreach ( AnimationState state in _animation )
                {
                    if ( _animation.IsPlaying( state.name ) )
                    {
                        state.speed = _animationProperties.GetSpeed( state.clip ) * _timeScale;
                    }
                }
            }
        }
    }

	/// <summary>
	/// The fade lasts 10% of the clip length, so a 2 s clip fades in 0.2 s. Playing states are
	/// frozen first so outgoing poses hold while blending; SetLength runs after the freeze, so the
	/// target gets its speed back even if it was playing.
	/// </summary>
	public void CrossFade( AnimationClip state )
	{
        AddClip( state );
        var anim = state.name;
		
		if( !_isPaused )
		{
			ResetCrossFade();
			
			foreach(AnimationState animState in _animation)
            {
				if(_animation.IsPlaying(animState.name))
				{
					animState.speed = 0.0f;
				}
			}
			
			animation[anim].wrapMode = WrapMode.ClampForever;
            // Passing the state's own length gives speed = length / length = 1, which resets the
            // base speed to the clip's natural rate.
            SetLength( state, animation[anim].length );
			_animation.CrossFade(anim, GetLenght(state) * 0.10f);			
			_crossfade = animation[anim];
            _currentAnim = state;
		}
	}

	/// <summary>
	/// Same as the overload above, but with a caller-chosen fade time.
	/// </summary>
	public void CrossFade( AnimationClip state, float fadeDuration )
	{
        AddClip( state );
        var anim = state.name;

		if( !_isPaused )
		{
			ResetCrossFade();
			
			foreach(AnimationState animState in _animation)
            {
				if(_animation.IsPlaying(animState.name))
				{
					animState.speed = 0.0f;
				}
			}
			
			animation[anim].wrapMode = WrapMode.ClampForever;
            SetLength( state, animation[anim].length );
			_animation.CrossFade(anim, fadeDuration);			
			_crossfade = animation[anim];
            _currentAnim = state;
		}
	}
	
	/// <summary>
	/// Retimes the target to animDuration instead of its natural length before fading.
	/// </summary>
	public void CrossFade(AnimationClip state, float animDuration, float fadeDuration)
	{
        AddClip( state );
        var anim = state.name;
		
		if( !_isPaused )
		{
			ResetCrossFade();
			
			foreach(AnimationState animState in _animation)
            {
				if(_animation.IsPlaying(animState.name))
				{
					animState.speed = 0.0f;
				}
			}
			
			animation[anim].wrapMode = WrapMode.ClampForever;
            SetLength( state, animDuration );
			_animation.CrossFade(anim, fadeDuration);			
			_crossfade = animation[anim];
            _currentAnim = state;
		}
	}
	
	/// <summary>
	/// Returns a pending crossfade target to Once so it no longer clamps. _currentAnim is cleared
	/// only in that case.
	/// </summary>
	private void ResetCrossFade()
	{
		if( _crossfade != null)
		{
			_crossfade.wrapMode = WrapMode.Once;
			_crossfade = null;
            _currentAnim = null;
		}
	}
	
	/// <summary>
	/// Does not freeze other states the way CrossFade does. Everything is ignored while paused.
	/// </summary>
	public void Play(AnimationClip state, float animDuration)
	{
        AddClip( state );
        var anim = state.name;
		
		if( !_isPaused )
		{
			ResetCrossFade();
            SetLength( state, animDuration );
			_animation.Play(anim);
            _currentAnim = state;
		}
	}
	
	public void Play(AnimationClip state, float animDuration, WrapMode wrap)
	{
        AddClip( state );
        var anim = state.name;
		
		if( !_isPaused )
		{
			ResetCrossFade();
            SetLength( state, animDuration );
			_animation.Play(anim);
			// The wrap mode is set after Play and only on the started state.
			_animation[anim].wrapMode = wrap;
            _currentAnim = state;
		}
	}
	
	public void Play(AnimationClip state)
	{
        AddClip( state );
        var anim = state.name;
		
		if( !_isPaused )
		{
			ResetCrossFade();
            // Retiming to the clip's own length resets its base speed to 1 before playing.
            SetLength( state, GetLenght( state ) );
			_animation.Play(anim);
            _currentAnim = state;
		}
	}
	
	public void Play(AnimationClip state, WrapMode wrap)
	{
        AddClip( state );
        var anim = state.name;
		
		if( !_isPaused )
		{
			ResetCrossFade();
            SetLength( state, GetLenght( state ) );
			_animation.Play(anim);
			_animation[anim].wrapMode = wrap;
			_currentAnim = state;
		}
	}
	
	/// <summary>
	/// Unlike most calls, this one also works while paused: it resumes first, so speeds are
	/// restored, then cancels any crossfade and stops every state.
	/// </summary>
	public void Stop()
	{
		if ( _isPaused )
		{
			Resume();
		}
		
		ResetCrossFade();
		
		_animation.Stop();
        _currentAnim = null;
	}
	
	/// <summary>
	/// Ignored while paused, and _currentAnim is cleared whichever clip was stopped.
	/// </summary>
	public void Stop( AnimationClip state)
	{
        AddClip( state );
        var anim = state.name;
		
		if( !_isPaused )
		{
			ResetCrossFade();
			
			_animation.Stop(anim);
            _currentAnim = null;
		}
	}
	
	/// <summary>
	/// Stores speed as the base and plays at speed × scale; for example, 0.5 at scale 2 plays at 1.
	/// Ignored while paused.
	/// </summary>
	public void SetSpeed(AnimationClip state, float speed)
	{
        AddClip( state );
        var anim = state.name;
		
		if( !_isPaused )
		{
            _animationProperties.SetSpeed( _animation[anim].clip , speed );
			_animation[anim].speed = speed * _timeScale;					
		}
	}
	
	/// <summary>
	/// Returns the live speed, which includes the time scale and is 0 while paused, not the stored
	/// base.
	/// </summary>
	public float GetSpeed(AnimationClip state)
	{
        AddClip( state );
        var anim = state.name;
        return _animation[anim].speed;
	}
	
	/// <summary>
	/// The extension sets speed = clip length / animDuration, which becomes the base before
	/// scaling. For example, a 2 s clip in 1 s at scale 0.5 gives base 2 and speed 1.
	/// </summary>
	public void SetLength(AnimationClip state, float animDuration)
	{
        AddClip( state );
        var anim = state.name;
        
        if( !_isPaused )
		{
            _animation.SetLength( anim, animDuration );
            _animationProperties.SetSpeed( _animation[anim].clip , _animation[anim].speed );
			_animation[anim].speed *= _timeScale;
		}
	}
	
	public float GetNormalizedTime(AnimationClip state)
	{
        AddClip( state );
        var anim = state.name;
		
		return _animation[anim].normalizedTime;
	}
	
	public void SetNormalizedTime(AnimationClip state, float normalizedTime)
	{
        AddClip( state );
        var anim = state.name;
		
		if( !_isPaused )
		{
			_animation[anim].normalizedTime = normalizedTime;
		}
	}
	
	/// <summary>
	/// Scales normalized time by a caller-supplied length, so 0.25 of 4 s gives 1 s.
	/// </summary>
	public float GetCurrentTime(AnimationClip state, float currentLenght)
	{
        AddClip( state );
		return GetNormalizedTime(state) * currentLenght;
	}
	
	/// <summary>
	/// normalizedTime can pass 1 on looping or clamped states, so the result is floored. For
	/// example, 1.2 gives -0.2 × length, which becomes 0.
	/// </summary>
	public float GetRemainingTime(AnimationClip state, float currentLenght)
	{
        AddClip( state );
		float normalizedTime = GetNormalizedTime(state);
		float newRemainingTime = (1f - normalizedTime) * currentLenght;
		if( newRemainingTime < 0f ) newRemainingTime = 0f;
            
		return newRemainingTime;
	}

	/// <summary>
	/// This is the clip's length, unaffected by speed or time scale.
	/// </summary>
	public float GetLenght( AnimationClip state )
	{
        AddClip( state );
        var anim = state.name;
        return _animation[anim].length;
	}
	
	public bool IsPlaying()
	{
        return _animation.isPlaying;
	}

    public bool IsPlaying( AnimationClip state )
    {
        AddClip( state );
        var anim = state.name;
        return _animation.IsPlaying( anim );
    }

    /// <summary>
    /// The clip last started by Play or CrossFade. It is null after Stop or after a pending
    /// crossfade is reset.
    /// </summary>
    public AnimationClip GetCurrentAnim()
    {
        return _currentAnim;
    }
}
