/*
 * Shared state and flow for achievement assets: a current value counted toward a maximum and a
 * completed flag, kept in step with the platform controller singleton. RefreshData reads both from
 * the controller. IncrementProgress adds to the value, pushes it as a stat and completes when
 * Validate passes. CompleteAchievement sets the flag, reports to the controller and raises
 * OnAchievementCompleted. All three return without change when the controller instance is null.
 */
using UnityEngine;

public abstract class AchievementBase : ScriptableObject
{
    [SerializeField]
    protected string _idSteam = default;

    [SerializeField]
    protected int _minValue = default;

    [SerializeField]
    protected int _maxValue = 1;

    [SerializeField]
    protected string _statIdSteam = default;

    [SerializeField]
    protected string _idXbox = default;

    [SerializeField]
    protected string _idGog = default;

    [SerializeField]
    protected string _statIdGog = default;

    /// <summary>
    /// Not serialized, so at runtime it holds only what RefreshData or IncrementProgress put there.
    /// </summary>
    protected int _currentValue = 0;
    protected bool _completed = false;

    public event System.Action<AchievementBase> OnAchievementCompleted;

    public string ID_Steam => _idSteam;
    public string ID_Xbox => _idXbox;
    public string StatID_Steam => _statIdSteam;
    public string ID_GOG => _idGog;
    public string StatID_GOG => _statIdGog;

    public int MinValue => _minValue;
    public int MaxValue => _maxValue;
    public int CurrentValue => _currentValue;
    /// <summary>
    /// Example: min 0, max 10, current 4 gives 0.4; InverseLerp clamps, so a value above max reads
    /// 1.
    /// </summary>
    public float Progress01 => Mathf.InverseLerp(_minValue, _maxValue, _currentValue);
    public bool Completed => _completed;

    public virtual void RefreshData()
    {
        var controller = AchievementsControllerBase.Instance;
        if (controller == null)
        {
            return;
        }

        _completed = controller.GetIsAchievementCompleted(this);
        if (!_completed)
        {
            // The check uses the Steam stat id for every controller, so without it progress
            // restarts at 0 and no stat is read.
            if (string.IsNullOrEmpty(_statIdSteam))
            {
                _currentValue = 0;
                return;
            }

            _currentValue = controller.GetAchievementStat(this);
        }
        else
        {
            // A completed achievement reports full progress whatever stat may be stored.
            _currentValue = _maxValue;
        }
    }

    public virtual void IncrementProgress(int amount = 1)
    {
        if (_completed)
        {
            return;
        }

        var controller = AchievementsControllerBase.Instance;
        if (controller == null)
        {
            return;
        }

        // The value is pushed to the controller before validation, so the stat is stored even on
        // the step that completes the achievement.
        _currentValue += amount;

        controller.UpdateAchievementStat(this);

        if (Validate())
        {
            CompleteAchievement();
        }
    }

    protected virtual bool Validate()
    {
        // Default rule: complete once the value reaches or passes the maximum; with max 1, one
        // increment is enough.
        return _currentValue >= _maxValue;
    }

    public virtual void CompleteAchievement()
    {
        if (_completed)
        {
            return;
        }

        var controller = AchievementsControllerBase.Instance;
        if (controller == null)
        {
            return;
        }

        // The flag is set before the controller call, so a repeat call returns early even if the
        // platform unlock fails.
        _completed = true;

        controller.CompleteAchievement(this);

        OnAchievementCompleted?.Invoke(this);
    }
}
