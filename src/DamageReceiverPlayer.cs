/*
 * Extends damage handling for the player with parry, invulnerability frames and hurt feedback.
 * ApplyDamage first checks for a parry, then drops hits while the health entity ignores damage;
 * otherwise it runs the base damage path and adds vibration, camera shake, slow motion, sounds and
 * a health bar shake. Each processed hit can start a coroutine that holds an ignore-damage retain
 * for the iframe duration. Disabling the component ends the coroutine early and gives the retain
 * back.
 */
using System;
using System.Collections;
using UnityEngine;

public class DamageReceiverPlayer : DamageReceiver
{
    public event Action<bool> OnHitIframesChanged;
    public event Action OnParryListenerTriggered;

    [Header("Player")]
    [SerializeField] private bool _runVibrationOnDamage;
    [SerializeField] private float _iframesDuration = 0.5f;
    [SerializeField] private CameraShakeProperties _shakeOnHurt;
    [SerializeField] private UnitAnimatorController.SlowMoProperties _slowmoOnHurt;
    [SerializeField] private string[] _soundIdsOnHurt;

    [Header("Parry")]
    [HideInInspector]
    [SerializeField] private bool _parryListeningModeEnabled;
    [SerializeField] private DamagingTrigger _parryStaggerDamager;
    [SerializeField] private UnitModifierBase _parryStunModifier;

    private GamepadVibrationSO.VibrationCurve _hurtVibration;
    private Coroutine _iFramesCoroutine;

    public override void ApplyDamage(DamagingTrigger sender, Action<DamageReceiver, int, bool> callbackResults = null)
    {
        // A hit is parried only when listening mode is on, the trigger is parriable, it belongs to
        // a unit, and the attacker's flip differs from the player's. The player then takes no
        // damage: the stagger damager activates, the parry event fires and the attacker receives
        // the stun modifier.
        if(_parryListeningModeEnabled && !sender.Properties.Unparriable && sender.DamagingTriggerGroup != null 
            && sender.DamagingTriggerGroup.ParentUnit != null && sender.IsFlippedX != UnitPawn.IsFlipX)
        {
            _parryStaggerDamager.gameObject.SetActive(true);
            OnParryListenerTriggered?.Invoke();
            sender.DamagingTriggerGroup.ParentUnit.UnitPawn.ModifierController.RegisterModifierSelf(_parryStunModifier);
            return;
        }

        // Ignored hits return before any effect or callback runs.
        if (_healthEntity.IsIgnoringDamage)
        {
            return;
        }

        base.ApplyDamage(sender, callbackResults);

        if (_runVibrationOnDamage)
        {
            Singleton<GamepadVibrationController>.Instance.RunVibration(_hurtVibration, false);
        }

        // The integer Random.Range(0, 2) returns 0 or 1, so the flag passed to Apply is a coin
        // toss.
        _shakeOnHurt.Apply(UnityEngine.Random.Range(0, 2) == 0);
        Singleton<SlowMoController>.Instance.ApplySlowmo(_slowmoOnHurt.Curve, _slowmoOnHurt.Duration);

        for (int i = 0; i < _soundIdsOnHurt.Length; i++)
        {
            AudioController.Play(_soundIdsOnHurt[i], this.transform.position, null);
        }

        // A duration of 0 or less skips iframes entirely.
        if (_iframesDuration > 0)
        {
            _iFramesCoroutine = StartCoroutine(CIframes());
        }

        Singleton<MoonscarsUI.ScreenUIController>.Instance.ShakeHealthBar();
    }

    /// <summary>
    /// The retain is given back once, either after the wait or in OnDisable when the coroutine is
    /// stopped early.
    /// </summary>
    private IEnumerator CIframes()
    {
        _healthEntity.IgnoreDamageRetain();
        OnHitIframesChanged?.Invoke(true);

        yield return new WaitForSeconds(_iframesDuration);

        OnHitIframesChanged?.Invoke(false);
        _healthEntity.IgnoreDamageRelease();
        _iFramesCoroutine = null;
    }

    protected override void Awake()
    {
        base.Awake();
        _hurtVibration = AssetDatabaseSO.Instance.GamepadVibrations.PlayerHurt;
    }

    /// <summary>
    /// Stopping the coroutine skips its tail, so this repeats those end steps: it signals iframes
    /// off and releases the retain.
    /// </summary>
    private void OnDisable()
    {
        if (_iFramesCoroutine != null)
        {
            StopCoroutine(_iFramesCoroutine);
            _iFramesCoroutine = null;
            OnHitIframesChanged?.Invoke(false);
            _healthEntity.IgnoreDamageRelease();
        }
    }
}
