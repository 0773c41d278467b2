/*
 * Shortens the dash cooldown once the unit becomes enraged. On a health change after the base
 * handler sets _isEnraged, it writes _dashCooldownEnraged into the behaviour's "dashCooldown" flag
 * a single time.
 */
using UnityEngine;
public class UnitControllerEnemy18_Warlord : UnitController {
    #region Fields

    [Header("Warlord")]
    [SerializeField] private float _dashCooldownEnraged = 4.0f;

    private const string k_cooldownKey = "dashCooldown";
    private bool _wasEnraged;
    #endregion // Fields

    #region Unit
    protected override void OnHealthChanged(
        float current, int total, float delta,
        HealthEntity.EHealthChangeType changeType, bool wasCrit)
    {
        base.OnHealthChanged(current, total, delta, changeType, wasCrit);

        if (_isEnraged && !_wasEnraged &&
            _behaviourInstance != null)
        {
            // Nothing resets _wasEnraged, so the flag is written at most once per instance.
            _wasEnraged = true;
            _behaviourInstance.SetFlag(k_cooldownKey, _dashCooldownEnraged);
        }
    }
    #endregion // Unit
}
