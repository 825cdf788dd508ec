/// <summary>
/// Animates and voices the crowd in combat: attack calls switch every crowd UV animation to its
/// excited loop, play a random cheer if the sound cooldown has passed and show a text feedback
/// unlike the last one, and Update restores idle after _crowdAnimationTime seconds. A stage change
/// waits out the stage clip, replays it, then starts that countdown; victory replays the stage clip
/// until StopFinalCrowdChant. _curTime serves both the cooldown and these clip waits, so any reset
/// of it delays all of them.
/// </summary>
public class CrowdController : UnityEngine.MonoBehaviour
{
	public UnityEngine.AudioClip[] _crowdClip;				// Sound played when the crowd reacts to an attack made.
	public UnityEngine.AudioClip[] _crowdStageClip;			// Sound played when a stage is destroyed.
	/// <summary>
	/// Seconds of excited animation before Update restores idle.
	/// </summary>
	public float _crowdAnimationTime;
	public float _soundCooldown;
	private UnityEngine.AudioSource _chantSound;
	private AutoAnimationUV[] _crowdAnimationUV;
	private TextFeedbackCombatController _textFeedbackCombatController;
	private float _curTime;
	private float _animationTime;
	private float _currentSfxLength;
	private bool _cooldownFinished = true;
	private bool _isIdle = true;
	private bool _isVictory;
	private bool _isChangeStage;
	/// <summary>
	/// Starting at -1 lets the first pick, always 0 to 2, pass at once.
	/// </summary>
	private int _lastTextFeedback = -1;
	private bool _chantStopped;
	
	public void Init(TextFeedbackCombatController textFbController)
	{
		_textFeedbackCombatController = textFbController;
		_chantStopped = false;
		GetCrowdUV();
		_isVictory = false;
	}
	
	/// <summary>
	/// Caches the AutoAnimationUV children of CrowdGroup; if that object is missing it returns null
	/// and searches again on the next call. Presetting _curTime to the cooldown lets the first
	/// cheer skip the wait.
	/// </summary>
	private AutoAnimationUV[] GetCrowdUV()
	{
		if(_crowdAnimationUV == null)
		{
			var crowdGo = UnityEngine.GameObject.Find ("CrowdGroup");
			if(crowdGo)
			{
				_crowdAnimationUV = crowdGo.GetComponentsInChildren<AutoAnimationUV>();
				foreach(var crowdAnim in _crowdAnimationUV)
				{
					if(crowdAnim != null)
					{
						crowdAnim.IsIdleAnimation = true;
					    _curTime = _soundCooldown;
					}
				}	
			}
		}
		return _crowdAnimationUV;
	}
	
	private void Update()
	{
		_curTime += UnityEngine.Time.deltaTime;
		if(!_cooldownFinished && _curTime > _soundCooldown)
		{
			_cooldownFinished = true;
		}
		
		// _animationTime is held at 0 until the second stage clip starts; with a 2 s clip and 3 s
		// animation time, idle returns about 5 s after the stage change.
		if(_isChangeStage)
		{
			if(_curTime > _currentSfxLength)
			{
				_isChangeStage = false;
				_isIdle = false;
				if(_crowdStageClip != null)
				{
					SoundManager.Instance.PlayCrowdSound(_crowdStageClip[0]);
				}
			}
			_animationTime = 0f;
		}
		if(!_isIdle)
		{
			_animationTime += UnityEngine.Time.deltaTime;
			if(_animationTime > _crowdAnimationTime)
			{
				_isIdle = true;
				PlayCrowdIdleAnimation();
			}	
		}

		// Forcing _isIdle keeps the block above from restoring idle, and resetting _curTime loops
		// the chant once per clip length.
		if(_isVictory && !_chantStopped)
		{
			_isIdle = true;
			if(_curTime > _currentSfxLength)
			{
				if(_crowdStageClip != null)
				{
					_chantSound = SoundManager.Instance.PlayCrowdSound(_crowdStageClip[0]);
				}
				_curTime = 0f;
			}			
		}

	}
	
	public void StopFinalCrowdChant()
	{
		_chantStopped = true;
		if(_chantSound)
		{
			_chantSound.Stop();
		}
	}
	
	public void PlayLastAttackAnimation(int lastAttackSize, int hitCount)
	{
		PlayCrowdAnimation();	
	}
	
	public void PlaySpecialAttackAnimation(int value)
	{
		PlayCrowdAnimation();
	}
	
	/// <summary>
	/// Reacts only when hitCount is exactly 1; other counts and the critical flag are ignored.
	/// </summary>
	public void PlayRegularAttackAnimation(float hitCount, bool critical)
	{
		if(hitCount == 1)
		{
			PlayCrowdAnimation();
		}
	}
	
	public void PlayCrowdAnimation()
	{
		AutoAnimationUV[] crowdAnimGrp = GetCrowdUV();
		foreach(var crowdAnim in crowdAnimGrp)
		{
			if(crowdAnim != null)
			{
				crowdAnim.IsIdleAnimation = false;
				crowdAnim.ResetAnimation();
			}
		}

		// Int Random.Range excludes the upper bound, so any clip can be picked; this needs at
		// least one clip in _crowdClip.
		var index = UnityEngine.Random.Range (0, _crowdClip.Length);
		// Play Sound
		if(_curTime >= _soundCooldown)
		{
			SoundManager.Instance.PlayCrowdSound(_crowdClip[index]);
			_curTime = 0f;
		}
		// Rerolls until the pick differs from the last, e.g. a last value of 1 leaves only 0 or 2.
		var feedbackIndex = _lastTextFeedback;
		while(_lastTextFeedback == feedbackIndex)
		{
			feedbackIndex = UnityEngine.Random.Range(0, 3);
		}
		_lastTextFeedback = feedbackIndex;
		_textFeedbackCombatController.Crowd(_lastTextFeedback);
		_animationTime = 0f;
		_cooldownFinished = false;
		_isIdle = false;
	}
	
	public void PlayCrowdIdleAnimation()
	{
		AutoAnimationUV[] crowdAnimGrp = GetCrowdUV();
		foreach(var crowdAnim in crowdAnimGrp)
		{
			if(crowdAnim != null)
			{
				crowdAnim.IsIdleAnimation = true;
				crowdAnim.ResetAnimation();
			}
		}
		_isIdle = true;
	}
	
	/// <summary>
	/// Stage 0 is ignored; Update waits for the stored clip length before replaying.
	/// </summary>
	public void ChangeStageAnimation(int currentStage, EnemyData.EnemyStageVariationData currentStageData)
	{
		if(currentStage > 0)
		{
			AutoAnimationUV[] crowdAnimGrp = GetCrowdUV();
			foreach(var crowdAnim in crowdAnimGrp)
			{
				if(crowdAnim != null)
				{
					crowdAnim.IsIdleAnimation = false;
					crowdAnim.ResetAnimation();
				}
			}	
			if(_crowdStageClip != null)
			{
				SoundManager.Instance.PlayCrowdSound(_crowdStageClip[0]);
				_currentSfxLength = _crowdStageClip[0].length;
			}
			_curTime = 0f;
			
			_isChangeStage = true;
		}
	}
	
	/// <summary>
	/// Requires _crowdStageClip to hold at least one clip.
	/// </summary>
	public void PlayerVictoryAnimation(PlayerVictoryStageData victoryStageData)
	{
		_curTime = 0f;
		_animationTime = 0f;
		_isVictory = true;
		_isIdle = true;
		var crowdAnimGrp = GetCrowdUV();
		foreach(var crowdAnim in crowdAnimGrp)
		{
			if(crowdAnim != null)
			{
				crowdAnim.IsIdleAnimation = false;
				crowdAnim.ResetAnimation();
			}
		}
		_chantSound = SoundManager.Instance.PlayCrowdSound(_crowdStageClip[0]);
		_currentSfxLength = _crowdStageClip[0].length;
	}

	/// <summary>
	/// Only the animations pause; the timers in Update keep running.
	/// </summary>
	public void PauseCrowd(bool pause)
	{
		var crowdAnimGrp = GetCrowdUV();
		foreach(var crowdAnim in crowdAnimGrp)
		{
			if(crowdAnim != null)
			{
				crowdAnim.Pause = pause;
			}
		}
	}
	
}
