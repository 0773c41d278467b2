/*
 * Makes an airborne enemy that can kill itself after a set time. When _autoKillTimer is positive,
 * OnEnable starts a countdown coroutine and registers the unit with UnitsHandler as a summoned
 * unstable boy. Death or disabling stops the countdown and unregisters the unit. Unregistering
 * happens only while the coroutine reference is still set.
 */
using System.Collections;
using UnityEngine;
public class UnitControllerEnemy24_BoyUnstable : UnitControllerAirborne {
    #region Fields

    [Header("Enemies Boys")]
    [SerializeField] private float _autoKillTimer = -1;
    private Coroutine _autoKillTimerCoroutine;

    #region Helpers
    private IEnumerator CAutoKillWithTimer(float duration) {
        yield return new WaitForSeconds(duration);
        // Skips Die if the unit is already dead by the time the wait ends.
        if (!_isDead) {
            HealthEntity.Die();
        }
        _autoKillTimerCoroutine = null;
    }
    #endregion // Helpers
    #endregion // Fields

    #region Unit
    protected override void OnHealthEntityDeath(int deathAnimationIndex) {
        base.OnHealthEntityDeath(deathAnimationIndex);
        // A null reference means no timer was started or it already ran, and then no unregister
        // happens here.
        if (_autoKillTimerCoroutine != null) {
            StopCoroutine(_autoKillTimerCoroutine);
            _autoKillTimerCoroutine = null;
            UnitsHandler.Instance.UnregisterSummonedUnstableBoy(this);
        }
    }
    #endregion // Unit

    #region MonoBehaviour
    protected override void OnEnable() {
        base.OnEnable();
        if (_autoKillTimer > 0.0f) {
            _autoKillTimerCoroutine = StartCoroutine(CAutoKillWithTimer(_autoKillTimer));
            UnitsHandler.Instance.RegisterSummonedUnstableBoy(this);
        }
    }
    protected override void OnDisable() {
        base.OnDisable();
        if (_autoKillTimerCoroutine != null) {
            StopCoroutine(_autoKillTimerCoroutine);
            _autoKillTimerCoroutine = null;
            UnitsHandler.Instance.UnregisterSummonedUnstableBoy(this);
        }
    }
    #endregion // MonoBehaviour
}
