/*
 * Stores a camera pose as a ScriptableObject: position, look-at point, roll in radians, field of
 * view and rotation. It also derives forward and horizontal right directions from the position and
 * look-at point. Create and Clone build new instances through CreateInstance, and Approximately
 * compares poses within a fixed tolerance.
 */
using UnityEngine;

public class CameraTransform : ScriptableObject
{
	[HideInInspector]
	public float _tilt;
	[HideInInspector]
	public float _fov;
	[HideInInspector]
	public Vector3 _position;
	[HideInInspector]
	public Vector3 _eye;
	[HideInInspector]
	public Quaternion _rotation;
    public CombatEnums.PlayerScreenPosition _playerScreenPosition = CombatEnums.PlayerScreenPosition.None;

    public CameraTransform()
    {
        Position = Vector3.zero;
        Eye = Vector3.zero;
        Rotation = Quaternion.identity;
    }
	
    public CombatEnums.PlayerScreenPosition PlayerScreenPosition
    {
        get
        {
            return _playerScreenPosition;
        }
    }

	public float Tilt
	{
		get
		{
			return _tilt;
		}
		
		set
		{
			_tilt = value;
		}
	}
	
	public float Fov
	{
		get
		{
			return _fov;
		}
		
		set
		{
			_fov = value;
		}
	}
	
	public Vector3 Position
	{
		get
		{
			return _position;
		}
		
		set
		{
			_position = value;
		}
	}
	
	public Quaternion Rotation
	{
		get
		{
			return _rotation;
		}
		
		set
		{
			_rotation = value;
		}
	}
	
	public Vector3 Eye
	{
		get
		{
			return _eye;
		}
		
		set
		{
			_eye = value;
		}
	}
	
	/// <summary>
	/// Unity's Normalize yields a zero vector when the eye equals the position.
	/// </summary>
	public Vector3 Forward
	{
		get
		{
			Vector3 dir = Eye - Position;
			dir.Normalize();
				
			return dir;
		}
	}
	
	/// <summary>
	/// Crossing with world up keeps this direction horizontal. It becomes zero when Forward points
	/// straight up or down.
	/// </summary>
	public Vector3 Right
	{
		get
		{
			Vector3 right = Vector3.Cross( Vector3.up, Forward ); 
			right.Normalize();
                                
			return right;
		}
	}
	
    public void Init(Transform transform, Vector3 eye, float fov)
    {
        Position = transform.position;
        Rotation = transform.rotation;
        Eye = eye;
        Fov = fov;
        // Converts the local z euler angle from degrees to radians, so 90° becomes about 1.571.
        Tilt = transform.localRotation.eulerAngles.z * Mathf.Deg2Rad;
    }

    public void Reset()
    {
        Position = Vector3.zero;
        Eye = Vector3.zero;
        Rotation = Quaternion.identity;
        // A Fov of 0 makes CameraController leave the camera's own field of view unchanged.
        Fov = 0f;
        Tilt = 0f;
    }

    public static CameraTransform Create( Transform transform, Vector3 eye, float fov )
    {
        CameraTransform cameraTransform = ScriptableObject.CreateInstance<CameraTransform>();

        cameraTransform.Init( transform, eye, fov );

        return cameraTransform;
    }

    /// <summary>
    /// PlayerScreenPosition is not copied, so a clone reports None.
    /// </summary>
    public CameraTransform Clone()
    {
        CameraTransform transform = ScriptableObject.CreateInstance<CameraTransform>();
        transform.Position = Position;
        transform.Rotation = Rotation;
        transform.Eye = Eye;
        transform.Tilt = Tilt;
        transform.Fov = Fov;

        return transform;
    }

    /// <summary>
    /// Every position, eye, fov and tilt component must differ by less than 0.0001. Rotation and
    /// screen position are not compared.
    /// </summary>
    public bool Approximately( CameraTransform b )
    {
        float epsilon = 0.0001f;

        return Mathf.Abs( Position.x - b.Position.x ) < epsilon &&
                Mathf.Abs( Position.y - b.Position.y ) < epsilon &&
                Mathf.Abs( Position.z - b.Position.z ) < epsilon &&
                Mathf.Abs( Eye.x - b.Eye.x ) < epsilon &&
                Mathf.Abs( Eye.y - b.Eye.y ) < epsilon &&
                Mathf.Abs( Eye.z - b.Eye.z ) < epsilon &&
                Mathf.Abs( Fov - b.Fov ) < epsilon &&
                Mathf.Abs( Tilt - b.Tilt ) < epsilon;
    }
 }
