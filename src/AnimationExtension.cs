using UnityEngine;

public static class AnimationExtension {
    /// <summary>
    /// Scales playback speed so one loop lasts newDuration seconds, e.g. a 2 s clip with
    /// newDuration 0.5 plays at speed 4. A newDuration of zero yields an infinite speed.
    /// </summary>
    public static void SetLength(this Animation animation, string anim, float newDuration){
        animation[anim].speed = animation.GetClip(anim).length / newDuration;
    }
}
