/*
 * Maps a shading choice to player shader settings and a camera background color. Exterior has no
 * player shading of its own and DepthsLight no background color; both fall back to the Regular
 * values.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ShadingSettings", menuName = "Global SO/Shading Settings Container")]
public class ShadingSettingsSO : ScriptableObject
{
    /// <summary>
    /// SavePointInfo stores this enum, and Unity serializes it as an integer, so reordering members
    /// changes saved choices.
    /// </summary>
    public enum EShadingChoice
    {
        Regular,
        Depths,
        DepthsLight,
        Exterior
    };

    public UnitShaderSettings HitFlashUnitShading;
    public UnitShaderSettings RegularPlayerShading;
    public UnitShaderSettings DepthsPlayerShading;
    public UnitShaderSettings DepthsLightPlayerShading;
    public Color RegularCameraBackgroundColor;
    public Color DepthsCameraBackgroundColor;
    public Color DepthsGroundColor;
    public Color ExteriorCameraBackgroundColor;

    public UnitShaderSettings GetPlayerShaderSettings(EShadingChoice what)
    {
        switch (what)
        {
            case EShadingChoice.Regular:
                return RegularPlayerShading;
            case EShadingChoice.Depths:
                return DepthsPlayerShading;
            case EShadingChoice.DepthsLight:
                return DepthsLightPlayerShading;
            // Reached by Exterior.
            default:
                return RegularPlayerShading;
        }
    }

    public Color GetCameraBackgroundColor(EShadingChoice what)
    {
        switch (what)
        {
            case EShadingChoice.Regular:
                return RegularCameraBackgroundColor;
            case EShadingChoice.Depths:
                return DepthsCameraBackgroundColor;
            case EShadingChoice.Exterior:
                return ExteriorCameraBackgroundColor;
            // Reached by DepthsLight.
            default:
                return RegularCameraBackgroundColor;
        }
    }
}
