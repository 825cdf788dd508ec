/*
 * Drives a spawned enemy model through a looping attack sequence. Awake adds a ModelSpawner,
 * builds the enemy from _enemyVisual and plays the stance-in clip. Update then steps each Anim
 * entry through preparation, execution, overshoot and blend. Preparation crossfades in once the
 * previous clip has no more remaining time than the entry's crossfade time; the previous clip is
 * stance-in for the first entry and the prior entry's blend otherwise. Each later phase starts
 * with Play once nothing is playing. After the last entry it crossfades to stance-out, then
 * restarts from stance-in.
 */
using UnityEngine;

public class AnimationTest : MonoBehaviour {
	
	[System.Serializable]
	public class Anim {
		public AnimationClip _preparation;
		public AnimationClip _execution;
		public AnimationClip _overshoot;
		public AnimationClip _blend;
		public float _preparationTime;
		public float _executionTime;
		public float _overshootTime;
		public float _blendTime;
		public float _crossfadeTime;
		public AnimationClip Preparation {
			get {
				return _preparation;
			}
		}
		public AnimationClip Execution {
			get {
				return _execution;
			}
		}
		public AnimationClip Overshoot {
			get {
				return _overshoot;
			}
		}
		public AnimationClip Blend {
			get {
				return _blend;
			}
		}
		public float PreparationTime {
			get {
				return _preparationTime;
			}
		}
		public float ExecutionTime {
			get {
				return _executionTime;
			}
		}
		public float OvershootTime {
			get {
				return _overshootTime;
			}
		}
		public float BlendTime {
			get {
				return _blendTime;
			}
		}
		public float CrossfadeTime 
		{
			get { return _crossfadeTime; }
		}
	}
	
	public EnemyData.EnemyVisualData _enemyVisual;
	public GameObject[] _animationPack;
	/// <summary>
	/// Played in order on each loop; the stance-out step reads _animation[_count-1], so this must
	/// hold at least one entry.
	/// </summary>
	public Anim[] _animation;
	public AnimationClip _attackStanceIn;
	public float _attackStanceInTime;
	public AnimationClip _attackStanceOut;
	public float _attackStanceOutTime;
	private enum AnimState {
		Preparation,
		Execution,
		Overshoot,
		Blend
	}
	private ModelSpawner _modelSpawner;
	/// <summary>
	/// Index of the entry being played; it equals _animation.Length while stance-out runs.
	/// </summary>
	private int _count;
	private AnimationUtil _animUtil;
	private AnimState _animState;
	/// <summary>
	/// Set while stance-out plays, so the next idle frame restarts the loop instead of crossfading
	/// again.
	/// </summary>
	private bool _stanceOut;
	
	void Awake () {
		_modelSpawner = gameObject.AddComponent<ModelSpawner>();
		_modelSpawner.InitEnemy(_enemyVisual);
		
		// Every later clip call goes through this AnimationUtil, so InitEnemy must run first.
		_animUtil = _modelSpawner.GetAnimationUtil(); 
		_animUtil.Play(_attackStanceIn,_attackStanceInTime);
		
	}
	
	// Update is called once per frame
	void Update () {
		if (_count < _animation.Length) {
			switch(_animState){
				case AnimState.Preparation:
					if (_count==0) {
						if (_animUtil.GetRemainingTime(_attackStanceIn,_attackStanceInTime) <= _animation[_count].CrossfadeTime) {
							_animUtil.CrossFade(_animation[_count].Preparation,_animation[_count].PreparationTime,_animation[_count].CrossfadeTime);
							_animState = AnimState.Execution;
						}
					} else {
						if (_animUtil.GetRemainingTime(_animation[_count-1].Blend, _animation[_count-1].BlendTime) <= _animation[_count].CrossfadeTime ) {
							_animUtil.CrossFade(_animation[_count].Preparation,_animation[_count].PreparationTime,_animation[_count].CrossfadeTime);
							_animState = AnimState.Execution;
						}
					}
				break;
				case AnimState.Execution:
					if (!_animUtil.IsPlaying()) {
						_animUtil.Play(_animation[_count].Execution,_animation[_count].ExecutionTime);
						_animState = AnimState.Overshoot;
					}
				break;
				case AnimState.Overshoot:
					if (!_animUtil.IsPlaying()) {
						_animUtil.Play(_animation[_count].Overshoot,_animation[_count].OvershootTime);
						_animState = AnimState.Blend;
					}
				break;
				case AnimState.Blend:
					if (!_animUtil.IsPlaying()) {
						_animUtil.Play(_animation[_count].Blend,_animation[_count].BlendTime);
						_animState = AnimState.Preparation;
						// _count advances only after the blend is queued, so the next entry's
						// Preparation check measures this entry's blend.
						_count++;
					}
				break;
			}
		} else {
			if (!_stanceOut) {
				if (!_animUtil.IsPlaying()) {
					_stanceOut = true;
					// Borrows the last entry's blend time as the crossfade length.
					_animUtil.CrossFade(_attackStanceOut,_attackStanceOutTime, _animation[_count-1].BlendTime);
				}
			} else {
				if (!_animUtil.IsPlaying()) {
					_animUtil.Play(_attackStanceIn,_attackStanceInTime);
					// Resetting _count and the phase together restarts the sequence; the first
					// Preparation then measures stance-in again.
					_count = 0;
					_stanceOut = false;
					_animState = AnimState.Preparation;
				}
			}
			
		} 
	}
}
