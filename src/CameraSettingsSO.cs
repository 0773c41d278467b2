/*
 * Camera height offsets, lerp speeds and player-velocity factors tuned in the editor; the asset
 * has no logic, and readers use the fields directly.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CameraSettings", menuName = "Global SO/Camera Settings Container")]
public class CameraSettingsSO : ScriptableObject
{
    public float AddHeight;
    public float LookDownHeight;
    public float LerpSpeed;
    public float ZoomLerpSpeed;
    public float PlayerVelocityMultiplier;
    public float PlayerVelocityLerpSpeed;
}
