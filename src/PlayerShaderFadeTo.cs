/*
 * When the player enters the PlayerTrigger on this GameObject, fades the player's pawn to the
 * chosen shading preset over _duration and switches the camera background to that preset's colour.
 */
using UnityEngine;

public class PlayerShaderFadeTo : MonoBehaviour
{
    [SerializeField]
    private ShadingSettingsSO.EShadingChoice _targetSettings;
    [SerializeField]
    private float _duration;

    private PlayerTrigger _trigger;

    private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        // Player/Enemies
        player.UnitPawn.ApplyShading(_targetSettings, _duration);

        // Camera
        Color targetColor = AssetDatabaseSO.Instance.SceneShadingSettings
            .GetCameraBackgroundColor(_targetSettings);
        Singleton<CameraController>.Instance.SetBackgroundColor(targetColor);
    }

    private void Awake()
    {
        _trigger = GetComponent<PlayerTrigger>();
        _trigger.OnPlayerEnter += OnPlayerEnter;
    }
}
