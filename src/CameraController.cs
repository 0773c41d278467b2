using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game camera rig. Each LateUpdate it moves its own transform toward a target: a position set
/// by a scripted event, else the most recently entered camera zone, else the player (raised by
/// AddHeight, lowered by LookDownHeight while wall sliding, and led by the player's velocity). The
/// zone's zoom drives the camera's orthographic size. Camera shakes add an offset and a zoom factor
/// on top, scaled by the screen-shake option.
/// </summary>
public class CameraController : Singleton<CameraController>
{
    public Camera Camera;
    public Camera CameraUI;
    public AudioListener AudioListener;
    /// <summary>
    /// The pixel grid that the pixelation shader snaps to; read once by PixelShader.
    /// </summary>
    public Vector4 PixelCount;

    /// <summary>
    /// 0 turns shakes off, 1 plays them at full strength. Read from the options on Awake and set
    /// again by the options when they change.
    /// </summary>
    [System.NonSerialized] public float CameraShakeStrengthFromOptions = 1f;
    [System.NonSerialized] public bool IsPlayerWallsliding;

    private class ActiveShake
    {
        public AnimationCurve TranslateX;
        public AnimationCurve TranslateY;
        public AnimationCurve Zoom;
        public float Duration;
        public float Multiplier;
        public bool FlipX;
        public float Elapsed;
    }

    /// <summary>
    /// Zones in the order they were entered; the last one holds the camera.
    /// </summary>
    private readonly List<CameraZone> _zones = new List<CameraZone>();
    private readonly List<ActiveShake> _shakes = new List<ActiveShake>();

    private PlayerController _player;
    private bool _hasScriptedTarget;
    private Vector2 _scriptedTarget;

    /// <summary>
    /// Where the camera is without the shake offset.
    /// </summary>
    private Vector3 _followPosition;
    private Vector2 _velocityOffset;
    private float _defaultZoom;
    private float _zoom;

    private CameraSettingsSO Settings
    {
        get
        {
            AssetDatabaseSO database = AssetDatabaseSO.Instance;
            return database != null ? database.CameraSettings : null;
        }
    }

    /// <summary>
    /// Vector2.zero releases the camera back to the zones and the player.
    /// </summary>
    public void SetCameraTargetPosition(Vector2 position)
    {
        _hasScriptedTarget = position != Vector2.zero;
        _scriptedTarget = position;
    }

    /// <summary>
    /// The curves are read over the shake's normalised time, 0 to 1. Shakes that overlap add their
    /// offsets and multiply their zooms.
    /// </summary>
    public void ApplyCameraShake(AnimationCurve translateX, AnimationCurve translateY, AnimationCurve zoom, float duration, float translateMultiplier, bool flipX)
    {
        if (duration <= 0f)
        {
            return;
        }

        _shakes.Add(new ActiveShake
        {
            TranslateX = translateX,
            TranslateY = translateY,
            Zoom = zoom,
            Duration = duration,
            Multiplier = translateMultiplier,
            FlipX = flipX,
            Elapsed = 0f
        });
    }

    /// <summary>
    /// Entering a zone again moves it to the top.
    /// </summary>
    public void CameraZoneEnter(CameraZone zone)
    {
        _zones.Remove(zone);
        _zones.Add(zone);
    }

    public void CameraZoneExit(CameraZone zone)
    {
        _zones.Remove(zone);
    }

    public void SetBackgroundColor(Color color)
    {
        if (Camera != null)
        {
            Camera.backgroundColor = color;
        }
    }

    /// <summary>
    /// Follows this player from now on and jumps to it without easing.
    /// </summary>
    public void RecenterOnPlayer(PlayerController player)
    {
        _player = player;
        Recenter();
    }

    /// <summary>
    /// Jumps to the scene's current player.
    /// </summary>
    public void RecenterOnPlayer()
    {
        SceneController sceneController = Singleton<SceneController>.Instance;
        if (sceneController != null && sceneController.Player != null)
        {
            _player = sceneController.Player;
        }
        Recenter();
    }

    private void Recenter()
    {
        if (_player == null)
        {
            return;
        }

        _velocityOffset = Vector2.zero;
        Vector2 target = GetPlayerTarget(Settings);
        _followPosition = new Vector3(target.x, target.y, _followPosition.z);
        _zoom = GetTargetZoom();
        ApplyToTransformAndCamera(Vector2.zero, 1f);
    }

    private Vector2 GetPlayerTarget(CameraSettingsSO settings)
    {
        Vector2 position = _player.transform.position;
        if (settings == null)
        {
            return position;
        }

        float height = IsPlayerWallsliding ? settings.AddHeight - settings.LookDownHeight : settings.AddHeight;
        return position + new Vector2(0f, height) + _velocityOffset;
    }

    private float GetTargetZoom()
    {
        CameraZone zone = GetActiveZone();
        return zone != null && zone.AffectZoom ? zone.TargetZoom : _defaultZoom;
    }

    /// <summary>
    /// Drops zones that were destroyed or switched off without an exit.
    /// </summary>
    private CameraZone GetActiveZone()
    {
        for (int i = _zones.Count - 1; i >= 0; i--)
        {
            if (_zones[i] == null || !_zones[i].isActiveAndEnabled)
            {
                _zones.RemoveAt(i);
            }
        }
        return _zones.Count > 0 ? _zones[_zones.Count - 1] : null;
    }

    private void UpdateFollow(float deltaTime)
    {
        CameraSettingsSO settings = Settings;

        if (_player == null)
        {
            _player = FindObjectOfType<PlayerController>();
        }

        // The velocity lead eases in and out on its own so that landing does not jolt the view.
        Vector2 desiredLead = Vector2.zero;
        if (_player != null && _player.PlayerPawn != null && settings != null)
        {
            desiredLead = _player.PlayerPawn.VelocityRigidbody * settings.PlayerVelocityMultiplier;
        }
        float leadLerp = settings != null ? Mathf.Clamp01(settings.PlayerVelocityLerpSpeed * deltaTime) : 1f;
        _velocityOffset = Vector2.Lerp(_velocityOffset, desiredLead, leadLerp);

        CameraZone zone = GetActiveZone();
        bool hasTarget = true;
        Vector2 target;
        if (_hasScriptedTarget)
        {
            target = _scriptedTarget;
        }
        else if (zone != null)
        {
            target = zone.TargetPos;
        }
        else if (_player != null)
        {
            target = GetPlayerTarget(settings);
        }
        else
        {
            target = _followPosition;
            hasTarget = false;
        }

        if (hasTarget)
        {
            float moveLerp = settings != null ? Mathf.Clamp01(settings.LerpSpeed * deltaTime) : 1f;
            Vector2 current = _followPosition;
            Vector2 next = Vector2.Lerp(current, target, moveLerp);
            _followPosition = new Vector3(next.x, next.y, _followPosition.z);
        }

        float zoomLerp = settings != null ? Mathf.Clamp01(settings.ZoomLerpSpeed * deltaTime) : 1f;
        _zoom = Mathf.Lerp(_zoom, GetTargetZoom(), zoomLerp);
    }

    private void UpdateShakes(float deltaTime, out Vector2 offset, out float zoomFactor)
    {
        offset = Vector2.zero;
        zoomFactor = 1f;
        float strength = Mathf.Max(0f, CameraShakeStrengthFromOptions);

        for (int i = _shakes.Count - 1; i >= 0; i--)
        {
            ActiveShake shake = _shakes[i];
            shake.Elapsed += deltaTime;
            float t = shake.Elapsed / shake.Duration;
            if (t >= 1f)
            {
                _shakes.RemoveAt(i);
                continue;
            }

            float x = shake.TranslateX != null ? shake.TranslateX.Evaluate(t) : 0f;
            float y = shake.TranslateY != null ? shake.TranslateY.Evaluate(t) : 0f;
            if (shake.FlipX)
            {
                x = -x;
            }
            offset += new Vector2(x, y) * (shake.Multiplier * strength);

            float zoom = shake.Zoom != null ? shake.Zoom.Evaluate(t) : 1f;
            zoomFactor *= 1f + (zoom - 1f) * strength;
        }
    }

    /// <summary>
    /// A zoom factor above 1 zooms in: the orthographic size is divided by it.
    /// </summary>
    private void ApplyToTransformAndCamera(Vector2 shakeOffset, float zoomFactor)
    {
        transform.position = new Vector3(_followPosition.x + shakeOffset.x, _followPosition.y + shakeOffset.y, _followPosition.z);

        if (Camera != null && _zoom > 0f && zoomFactor > 0f)
        {
            Camera.orthographicSize = _zoom / zoomFactor;
        }
    }

    private void Awake()
    {
        RegisterSingleton(this);

        _followPosition = transform.position;
        _defaultZoom = Camera != null ? Camera.orthographicSize : 0f;
        _zoom = _defaultZoom;

        CameraShakeStrengthFromOptions = OptionsController.Instance.Options.CameraShakeStrength;
    }

    private void LateUpdate()
    {
        float deltaTime = Time.deltaTime;

        UpdateFollow(deltaTime);
        UpdateShakes(deltaTime, out Vector2 shakeOffset, out float zoomFactor);
        ApplyToTransformAndCamera(shakeOffset, zoomFactor);
    }

    private void OnDestroy()
    {
        ResetInstance();
    }
}
