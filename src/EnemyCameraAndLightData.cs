/*
 * Holds one stage's camera and light settings for an enemy: a hold time, a from/to camera pair,
 * speed values and a light rotation.
 */
using UnityEngine;

public class EnemyCameraAndLightData : ScriptableObject
{
    public float HoldCameraTime;

    public float CameraMaxVelocity;
    public float CameraAcceleration;
    public float CameraDeceleration;

    /// <summary>
    /// Built anew on each read from the three speed fields, so edits to them show up at once.
    /// </summary>
    public EasyInOut CamSpeed
    {
        get { return new EasyInOut(CameraMaxVelocity, CameraAcceleration, CameraDeceleration); }
    }

    public CameraTransform StageCameraFrom;
    public CameraTransform StageCameraTo;

    public Vector3 LightRotation = Vector3.zero;
}
