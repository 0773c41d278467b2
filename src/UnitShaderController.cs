/*
 * UnitShaderSettings holds exposure, saturation and brightness values with a blend and a
 * near-equality test. UnitShaderController writes these values into a unit's sprite material and
 * runs at most one fade coroutine at a time. Persistent targets are kept apart from temporary
 * changes, so flashes and temporary looks can fade back to the target. Awake must run before any
 * fade, because CFade blends from the settings that Awake first applies. Invulnerability flashing
 * toggles the material's invert flag from Update.
 */
using UnityEngine;

[System.Serializable]
public class UnitShaderSettings
{
    [Range(0f, 5f)]
    public float Exposure = 1f;
    [Range(0f, 1f)]
    public float Saturation = 1f;
    [Range(-1f, 1f)]
    public float Brightness = 0f;

    /// <summary>
    /// Lerp does not carry this value and IsSimilar ignores it, so blended settings leave it at its
    /// default.
    /// </summary>
    public ShadingSettingsSO.EShadingChoice LinkedChoice;

    /// <summary>
    /// Mathf.Lerp clamps t to 0..1. For example, Exposure 1 to 3 at t 0.25 gives 1.5.
    /// </summary>
    public static UnitShaderSettings Lerp(UnitShaderSettings a, UnitShaderSettings b, float t)
    {
        return new UnitShaderSettings
        {
            Exposure = Mathf.Lerp(a.Exposure, b.Exposure, t),
            Saturation = Mathf.Lerp(a.Saturation, b.Saturation, t),
            Brightness = Mathf.Lerp(a.Brightness, b.Brightness, t)
        };
    }

    /// <summary>
    /// Mathf.Approximately makes tiny float drift count as equal.
    /// </summary>
    public static bool IsSimilar(UnitShaderSettings a, UnitShaderSettings b)
    {
        if (!Mathf.Approximately(a.Exposure, b.Exposure))
        {
            return false;
        }

        if (!Mathf.Approximately(a.Saturation, b.Saturation))
        {
            return false;
        }

        if (!Mathf.Approximately(a.Brightness, b.Brightness))
        {
            return false;
        }

        return true;
    }
}

public class UnitShaderController : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _renderer;
    [SerializeField]
    private UnitShaderSettings _defaultSettings;

    private Coroutine _activeChange;
    private UnitShaderSettings _currentSettings;
    private UnitShaderSettings _targetSettings;

    public UnitShaderSettings TargetSettings => _targetSettings;

    public void SetRedness(bool value)
    {
        _renderer.material.SetFloat("_Redness", value ? 1f : 0f);
    }

    /// <summary>
    /// A running fade is stopped first. With setAsTarget false, _targetSettings stays as the
    /// resting state to return to.
    /// </summary>
    public void FadeTo(UnitShaderSettings target, float duration, bool setAsTarget = true)
    {
        if (_activeChange is not null)
        {
            StopCoroutine(_activeChange);
        }
        if (setAsTarget)
        {
            _targetSettings = target;
        }
        _activeChange = StartCoroutine(CFade(target, duration));
    }

    /// <summary>
    /// Temporary settings leave _targetSettings unchanged, so UnsetTemporary can fade back to the
    /// last persistent target.
    /// </summary>
    public void SetTemporary(UnitShaderSettings settings, float duration)
    {
        FadeTo(settings, duration, false);
    }

    public void UnsetTemporary(float duration)
    {
        FadeTo(_targetSettings, duration, false);
    }

    private float _invulFlashSpeed = 45f;

    /// <summary>
    /// This only records the flag, and Update does the flashing. Turning it off clears the invert
    /// so the sprite is not left inverted.
    /// </summary>
    public void SetFlashingInvulnerable(bool newStatus)
    {
        _invulActive = newStatus;
        if (!newStatus)
        {
            SetInvert(false);
        }
    }

    private bool _invulActive = false;
    private bool _prevInvert;

    [ContextMenu("Flash")]
    public void FlashHurt()
    {
        StartCoroutine(CHitFlash());
    }

    private System.Collections.IEnumerator CFade(UnitShaderSettings target, float duration)
    {
        // The fade starts from the last applied values, not the old target, so an interrupted fade
        // carries on from what is on screen.
        UnitShaderSettings startSet = _currentSettings;

        float startTime = Time.time;
        float endTime = startTime + duration;
        while (Time.time < endTime)
        {
            // For a 0.5 s fade started at 10.0, t is 0.5 at time 10.25. A zero or negative
            // duration skips the loop entirely.
            float t = Mathf.InverseLerp(startTime, endTime, Time.time);
            Apply(UnitShaderSettings.Lerp(startSet, target, t));
            yield return null;
        }
        // The last loop frame usually ends before t reaches 1, so this makes the end state exact.
        Apply(target);
    }

    private System.Collections.IEnumerator CHitFlash()
    {
        // The running fade is stopped so it cannot overwrite the flash values on the next frame.
        if (_activeChange is not null)
        {
            StopCoroutine(_activeChange);
            _activeChange = null;
        }

        Apply(AssetDatabaseSO.Instance.SceneShadingSettings.HitFlashUnitShading);
        // Holds the flash for one frame.
        yield return null;
        // Fades back to the persistent target, so any temporary setting active at the hit is
        // dropped.
        FadeTo(_targetSettings, .1f, false);
    }

    private void Apply(UnitShaderSettings settings)
    {
        // _currentSettings is the starting point for the next CFade.
        _currentSettings = settings;
        _renderer.material.SetFloat("_Exposure", settings.Exposure);
        _renderer.material.SetFloat("_Saturation", settings.Saturation);
        _renderer.material.SetFloat("_Brightness", settings.Brightness);
    }

    private void SetInvert(bool invert)
    {
        _renderer.material.SetFloat("_Invert", invert ? 1f : 0f);
    }

    void Awake()
    {
        _targetSettings = _defaultSettings;
        Apply(_defaultSettings);
    }

    void Update()
    {
        if (_invulActive)
        {
            // sin(time*45) changes sign every π/45 ≈ 0.07 s, about 14 toggles or 7 on/off cycles
            // per second. The material is written only when the sign flips.
            bool toggleSign = Mathf.Sign(Mathf.Sin(Time.time * _invulFlashSpeed)) > 0f;
            if (toggleSign != _prevInvert)
            {
                _prevInvert = toggleSign;
                SetInvert(toggleSign);
            }
        }
    }
}
