/*
 * Shows a text that animates in, holds, then animates out. Show plays the clip forward, and Update
 * starts a wait timer when it ends. After _waitTime, Hide plays the clip backward at
 * _hideSpeedMultiplier speed, then hides all renderers and optionally destroys the parent object.
 * Calling Show while the text is holding restarts the timer.
 */
using UnityEngine;

[RequireComponent (typeof (AnimationUtil))]
[RequireComponent (typeof (Animation))]
[RequireComponent (typeof (SpriteText))]
public class TextFeedback : MonoBehaviour {

	public float _waitTime = 1.0f;
	public bool _autoDestroy = false;
	public bool _forwardOnly = false;
	public float _hideSpeedMultiplier = 1.0f;
	
	private Renderer[] _renders;
	private AnimationUtil _animUtil;
	private float _startTime;
	private bool _countWaitTime = false;
	private float _speed;
	private bool _showing = false;
	private bool _hiding = false;
	private bool _isPaused = false;

	public void Awake(){
		_animUtil = GetComponent<AnimationUtil>();
		_renders = GetComponentsInChildren<Renderer>(true);
		DisableRender();
	}

	private void DisableRender(){
		renderer.enabled = false;
		foreach(Renderer r in _renders){
			r.enabled = false;
		}
	}

	private void EnableRender(){
		renderer.enabled = true;
		foreach(Renderer r in _renders){
			r.enabled = true;
		}
		
	}

	public void SetText(string text){
		SpriteText st = GetComponent<SpriteText>();
		st.Text = text;
	}
	
	public void HideNow(){
		_animUtil.Stop();
		DisableRender();
	}
	
	public void Pause(){
		_animUtil.Pause();
		_isPaused = true;
	}

	public void Resume(){
		_animUtil.Resume();
		_isPaused = false;
	}

	public void Show(){
		if(!_showing){
			if(!_countWaitTime){
				PlayAnim(true);
				_showing = true;
				EnableRender();
				_hiding = false;
			}
			else{
				_startTime = Time.time;
			}
		}
	}

	public void Hide(){
		if(!_hiding){
			PlayAnim(false);
			_showing = false;
			_hiding = true;
		}
	}

	/// <summary>
	/// A clip that is already playing keeps its current time, so reversing midway continues from
	/// that point; otherwise it starts from 0 for showing or 1 for hiding.
	/// </summary>
	private void PlayAnim(bool inAnim){
		if(_animUtil.IsPlaying()){
			_animUtil.SetNormalizedTime(animation.clip, _animUtil.GetNormalizedTime(animation.clip));	
		}
		else{
			_animUtil.SetNormalizedTime(animation.clip, inAnim?(0.0f):(1.0f));
		}
		_speed = inAnim?(1.0f):(-1.0f * _hideSpeedMultiplier);
		_animUtil.SetSpeed(animation.clip, _speed);
		_animUtil.Play(animation.clip);
	}

	public void Update(){
		if(!_isPaused){
			if(_showing){
				// Dividing by the time scale keeps the clip at its set speed in real time: at a
				// time scale of 0.5 the speed becomes 2.
				_animUtil.SetSpeed(animation.clip, _speed / Time.timeScale);
				if(!_animUtil.IsPlaying()){
					_showing = false;
					_countWaitTime = true;
					_startTime = Time.time;
				}
			}
			else if(_hiding){
				_animUtil.SetSpeed(animation.clip, _speed / Time.timeScale);
				if(!_animUtil.IsPlaying()){
					_hiding = false;
					DisableRender();
					//Auto destroy
					if(_autoDestroy){
						GameObject parentObj = gameObject.transform.parent.gameObject;
						Destroy(parentObj);	
					}
				}
			}
			
			if(_countWaitTime){
				float diffTime = Time.time - _startTime;
				if(diffTime > _waitTime){
					_countWaitTime = false;
					// With _forwardOnly the renderers go off as the hold ends, so the reverse
					// animation runs unseen.
					if(_forwardOnly){
						DisableRender();
					}
					Hide();
				}
			}
		}
	}
}
