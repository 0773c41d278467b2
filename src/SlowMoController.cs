using UnityEngine;

/// <summary>
/// Owns Time.timeScale. A slow motion follows its curve over its normalised time (0 to 1 across
/// the duration, in real time) and gives 1 back when it ends; a newer slow motion replaces the
/// running one. While paused the scale is 0 and the running slow motion waits.
/// </summary>
public class SlowMoController : Singleton<SlowMoController>
{
    private AnimationCurve _curve;
    private float _duration;
    private float _elapsed;
    private bool _paused;

    private GenericSettingsSO Settings
    {
        get
        {
            AssetDatabaseSO database = AssetDatabaseSO.Instance;
            return database != null ? database.GenericSettings : null;
        }
    }

    public void ApplyCritSlowmo()
    {
        GenericSettingsSO settings = Settings;
        if (settings != null)
        {
            ApplySlowmo(settings.CritSlowmotionCurve, settings.CritSlowmotionDuration);
        }
    }

    public void ApplyGildedArmorBreakSlowmo()
    {
        GenericSettingsSO settings = Settings;
        if (settings != null)
        {
            ApplySlowmo(settings.GildedArmorBreakSlowmoCurve, settings.GildedArmorBreakSlowmoDuration);
        }
    }

    public void ApplyGibsSlowmo()
    {
        GenericSettingsSO settings = Settings;
        if (settings != null)
        {
            ApplySlowmo(settings.GibsSlowmotionCurve, settings.GibsSlowmotionDuration);
        }
    }

    /// <summary>
    /// A missing curve or a duration of zero or less does nothing.
    /// </summary>
    public void ApplySlowmo(AnimationCurve curve, float duration)
    {
        if (curve == null || duration <= 0f)
        {
            return;
        }

        _curve = curve;
        _duration = duration;
        _elapsed = 0f;
        ApplyTimeScale();
    }

    public void SetPause(bool value)
    {
        _paused = value;
        ApplyTimeScale();
    }

    private void ApplyTimeScale()
    {
        if (_paused)
        {
            Time.timeScale = 0f;
        }
        else if (_curve != null)
        {
            Time.timeScale = Mathf.Max(0f, _curve.Evaluate(_elapsed / _duration));
        }
        else
        {
            Time.timeScale = 1f;
        }
    }

    private void Awake()
    {
        RegisterSingleton(this);
    }

    private void Update()
    {
        if (_curve == null || _paused)
        {
            return;
        }

        _elapsed += Time.unscaledDeltaTime;
        if (_elapsed >= _duration)
        {
            _curve = null;
        }
        ApplyTimeScale();
    }

    private void OnDestroy()
    {
        // A pause or slow motion must not outlive the scene that owns it.
        if (_paused || _curve != null)
        {
            Time.timeScale = 1f;
        }
    }
}
