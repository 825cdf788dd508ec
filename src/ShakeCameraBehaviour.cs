/*
 * Maps ShakeConfig ids to serialized shake presets and keeps one current preset. Start records the
 * preset and triggers its Shake. Update forwards the camera transforms to it each frame.
 */
using System;
using UnityEngine;
[Serializable]

public class ShakeCameraBehaviour : ICameraBehaviour
{
    public enum ShakeConfig
    {
        NONE,
        ENEMY_BLOCK,
        PLAYER_BLOCK,
        PLAYER_DAMAGE_LOW,
        PLAYER_DAMAGE_HIGH,
        PLAYER_HIT_SWIPE
    }

    public CameraOscilate _enemyBlock;
	
    public CameraVibrate _playerBlock;
	
	public CameraVibrate _PlayerDamageLow;
	public CameraVibrate _PlayerDamageHigh;

    public CameraVibrate _PlayerHitSwipe;

	private CameraShake _currentImp;
	public void Start(CameraShake imp)	
	{		
        _currentImp = imp;		
        _currentImp.Shake();
	}

    /// <summary>
    /// NONE and any other unmatched value fall through, leaving the current preset as it was.
    /// </summary>
    public void Start( ShakeConfig id )
    {
        switch ( id )
        {
            case ShakeConfig.ENEMY_BLOCK: Start( _enemyBlock ); break;
            case ShakeConfig.PLAYER_BLOCK: Start( _playerBlock ); break;
            case ShakeConfig.PLAYER_DAMAGE_LOW: Start( _PlayerDamageLow ); break;
            case ShakeConfig.PLAYER_DAMAGE_HIGH: Start( _PlayerDamageHigh ); break;
            case ShakeConfig.PLAYER_HIT_SWIPE: Start( _PlayerHitSwipe ); break;
        }
    }
	
	public void Update( CameraTransform localTransform, CameraTransform globalTransform)
	{
		if ( _currentImp != null )
		{
			_currentImp.Update( localTransform, globalTransform );
		}
	}
	
	/// <summary>
	/// Stops four of the presets, but _currentImp stays set, so Update keeps forwarding to the last
	/// started preset.
	/// </summary>
	public void StopBehaviour()
	{
		_enemyBlock.StopBehaviour();
		_playerBlock.StopBehaviour();
		_PlayerDamageLow.StopBehaviour();
		_PlayerDamageHigh.StopBehaviour();
	}
}
