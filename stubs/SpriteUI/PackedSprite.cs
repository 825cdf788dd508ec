// Part of the plain stand-in for the sprite UI toolkit: a sprite playing named frame animations on the engine clock.
using UnityEngine;

public class PackedSprite : SpriteRoot
{
	#region Fields
	public UVAnimation[] animations = new UVAnimation[0];

	private UVAnimation _curAnim;
	private int _curFrame;
	private float _animTime;
	private bool _animating;
	#endregion

	#region Properties
	public int CurFrame
	{
		get { return _curFrame; }
	}
	#endregion

	#region Methods
	/// <summary>A name the sprite has no animation for plays an empty one of that name.</summary>
	public void PlayAnim(string name)
	{
		foreach (UVAnimation anim in animations)
		{
			if (anim.name == name)
			{
				Play(anim);
				return;
			}
		}
		Play(new UVAnimation { name = name });
	}

	public void PlayAnim(int index)
	{
		Play(index >= 0 && index < animations.Length ? animations[index] : new UVAnimation { name = index.ToString() });
	}

	/// <summary>Plays the animation unless it is already playing.</summary>
	public void DoAnim(string name)
	{
		if (!_animating || _curAnim.name != name)
		{
			PlayAnim(name);
		}
	}

	/// <summary>The last animation played, also once it has ended.</summary>
	public UVAnimation GetCurAnim()
	{
		return _curAnim;
	}

	public bool IsAnimating()
	{
		return _animating;
	}

	public void SetCurFrame(int index)
	{
		_curFrame = index;
		if (_curAnim != null)
		{
			_animTime = index / _curAnim.framerate;
		}
	}

	private void Play(UVAnimation anim)
	{
		_curAnim = anim;
		_curFrame = 0;
		_animTime = 0f;
		_animating = anim.frameCount > 0;
	}

	private void Update()
	{
		if (!_animating)
		{
			return;
		}
		_animTime += Time.deltaTime;
		int frame = (int)(_animTime * _curAnim.framerate);
		if (frame >= _curAnim.frameCount)
		{
			if (_curAnim.loop)
			{
				frame %= _curAnim.frameCount;
			}
			else
			{
				frame = _curAnim.frameCount - 1;
				_animating = false;
			}
		}
		_curFrame = frame;
	}
	#endregion
}
