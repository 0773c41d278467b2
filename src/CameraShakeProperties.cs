/*
 * Serializable bundle of camera-shake curves and settings that Apply hands unchanged to the
 * CameraController singleton, with an optional horizontal flip.
 */
using UnityEngine;

[System.Serializable]
public class CameraShakeProperties
{
    public AnimationCurve TranslateX = AnimationCurve.Linear(0, 0, 1, 0);
    public AnimationCurve TranslateY = AnimationCurve.Linear(0, 0, 1, 0);
    /// <summary>
    /// Defaults are flat, with the translation curves at 0 and zoom at 1, so an unedited shake
    /// moves nothing.
    /// </summary>
    public AnimationCurve Zoom = AnimationCurve.Linear(0, 1, 1, 1);
    public float Duration = 1.0f;
    public float TranslateMultiplier = 1.0f;

    public string DeveloperComment;

    public void Apply(bool flipX = false)
    {
        Singleton<CameraController>.Instance.ApplyCameraShake(
            TranslateX, TranslateY,
            Zoom, Duration, TranslateMultiplier, flipX);
    }
}
