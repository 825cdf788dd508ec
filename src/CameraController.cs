/*
 * Positions a Unity camera from two CameraTransform layers: a global pose that can be animated and
 * a local offset applied on top each frame. MoveToTransform takes snapshots of both ends of a
 * move, and an Interpolation object supplies the blend factor. Update applies the current pose and
 * then advances the interpolation, so each new factor shows on the next frame. When the factor
 * reaches 1 the target is copied in and EventEndMove fires.
 */
using UnityEngine;
using System;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Raised once when an interpolated move finishes. JumpToTransform does not raise it.
    /// </summary>
    public Action EventEndMove;
    CameraTransform _interpolateFrom;
    CameraTransform _interpolateTo;
    /// <summary>
    /// Starts at 1 and is reset to 0 for each move. It trails the applied pose by one frame.
    /// </summary>
    float _currentFactor = 1.0f;

    public float MovimentProgress
    {
        get
        {
            return _currentFactor;
        }
    }

    Camera _cameraComponent;
    public CameraTransform GlobalTransform { get; set; }
    public CameraTransform LocalTransform { get; set; }

    void Awake()
    {
        // Created in Awake, which Update depends on. Other scripts must not use these before Awake
        // runs.
        LocalTransform = ScriptableObject.CreateInstance<CameraTransform>(); ;
        GlobalTransform = ScriptableObject.CreateInstance<CameraTransform>(); ;
        _cameraComponent = GetComponent<Camera>();

        _isInitialized = true;
    }
	
	
	GameObject _anchorObject;
	/// <summary>
	/// Replaces the anchor with a fresh child of the given transform. Global positions are then
	/// read as local to that parent.
	/// </summary>
	public Transform GlobalOffset
	{
		set
		{
			if ( _anchorObject != null )
				Destroy( _anchorObject );
			
			_anchorObject = new GameObject();
			_anchorObject.transform.parent = value;
		}
	}
	
	private bool _isInitialized;
    public bool IsInitialized { get { return _isInitialized; } }

    private Interpolation _interpolation;

	private bool _doInterpolation;
	private float _fovZoomOutIn;

    public void MoveToTransform(CameraTransform globalTransform, Interpolation interpolation, float fovZoom)
	{
        SetMoveToTransform(globalTransform, interpolation, fovZoom);
	}
	
	public void MoveToTransform(CameraTransform globalTransform, Interpolation interpolation)
	{
        SetMoveToTransform(globalTransform, interpolation, 0f);
	}

    private void SetMoveToTransform(CameraTransform globalTransform, Interpolation interpolation, float fovZoom)
    {
        // Both ends are cloned, so later edits to the caller's transform or to GlobalTransform
        // cannot shift the endpoints mid-move.
        _interpolateFrom = GlobalTransform.Clone();
        _interpolateTo = globalTransform.Clone();
        _currentFactor = 0f;
        _fovZoomOutIn = fovZoom;
        _interpolation = interpolation;
        _interpolation.Reset();
        
        // Takes the short way around the circle. For example, from 0.1 to 6.0 rad gives dif 5.9 >
        // π, so the target becomes 0.1 − (2π − 5.9) ≈ -0.283.
        float dif = Mathf.Abs( _interpolateFrom.Tilt - _interpolateTo.Tilt );
        
        if ( dif > Mathf.PI )
        {
            if ( _interpolateFrom.Tilt > _interpolateTo.Tilt )
            {
                _interpolateTo.Tilt = _interpolateFrom.Tilt + ( 2.0f * Mathf.PI - dif );
            }
            else
            {
                _interpolateTo.Tilt = _interpolateFrom.Tilt - ( 2.0f * Mathf.PI - dif );
            }
        }
        
        _doInterpolation = true;
    }

    /// <summary>
    /// Snaps to a copy of the pose and cancels any move in progress.
    /// </summary>
    public void JumpToTransform( CameraTransform globalTransform )
    {
        GlobalTransform = globalTransform.Clone();
        _doInterpolation = false;
    }

    /// <summary>
    /// The anchor converts points: setting its local position and reading its world position maps v
    /// from the parent's space into world space. Without an anchor, v is used as is.
    /// </summary>
    Vector3 ApplyGlobalOffset( Vector3 v )
    {
		if ( _anchorObject != null )
		{
			_anchorObject.transform.localPosition = v;
			return _anchorObject.transform.position;
		}
		
		return v;
    }

    /// <summary>
    /// Order matters: place the camera, aim at the eye, translate by the local offset in the
    /// camera's own axes, aim again at an eye shifted sideways and up, then roll by the tilt in
    /// radians.
    /// </summary>
    public void Update()
    {
        var position = ApplyGlobalOffset( GlobalTransform.Position );
        var eye = ApplyGlobalOffset( GlobalTransform.Eye );

        transform.position = position;
        transform.LookAt( eye );

        transform.Translate( LocalTransform.Position );
        Vector3 lookVector = eye - position;
        Vector3 sideVector = Vector3.Cross( Vector3.up, lookVector );
        sideVector.Normalize();
        Vector3 newEye = eye;
        newEye += LocalTransform.Eye.x * sideVector;
        newEye.y += LocalTransform.Eye.y;
        transform.LookAt( newEye );

        transform.RotateAroundLocal( Vector3.forward, GlobalTransform.Tilt + LocalTransform.Tilt );

        // A Fov of 0 or less, such as after CameraTransform.Reset, leaves the camera's field of
        // view untouched.
        if ( GlobalTransform.Fov > 0 && _cameraComponent.fieldOfView != GlobalTransform.Fov )
        {
            _cameraComponent.fieldOfView = GlobalTransform.Fov;
        }

        InterpolateCamera();
    }

    /// <summary>
    /// The first frame of a move uses factor 0, so it shows the start pose.
    /// </summary>
    void InterpolateCamera() 
    {
		if ( _doInterpolation )
		{
			GlobalTransform.Position = Vector3.Lerp( _interpolateFrom.Position, _interpolateTo.Position, _currentFactor );
			GlobalTransform.Eye = Vector3.Lerp( _interpolateFrom.Eye, _interpolateTo.Eye, _currentFactor );

            // With a zoom, the first half blends to the start fov plus the zoom and the second
            // half blends to the target. For example, from 60 to 50 with zoom 10 gives 65 at
            // factor 0.25 and 60 at 0.75.
            if ( _fovZoomOutIn != 0f )
            {
                if ( _currentFactor <= 0.5f )
                {
                    GlobalTransform.Fov = Mathf.Lerp( _interpolateFrom.Fov, _interpolateFrom.Fov + _fovZoomOutIn, _currentFactor * 2.0f );
                }
                else
                {
                    GlobalTransform.Fov = Mathf.Lerp( _interpolateFrom.Fov + _fovZoomOutIn, _interpolateTo.Fov, ( _currentFactor - 0.5f ) * 2.0f );
                }
            }
            else
            {
                GlobalTransform.Fov = Mathf.Lerp( _interpolateFrom.Fov, _interpolateTo.Fov, _currentFactor );
            }
 
            GlobalTransform.Tilt = Mathf.Lerp( _interpolateFrom.Tilt, _interpolateTo.Tilt, _currentFactor );
			
            _currentFactor = _interpolation.Current();

            // Ends the move by copying the exact target, so no lerp rounding remains, then fires
            // the event.
            if ( _currentFactor >= 1.0d )
			{
				_doInterpolation = false;
				JumpToTransform( _interpolateTo );
				
                if ( EventEndMove != null )
                {
                    EventEndMove();
                }
			}
		}
		
    }
}
