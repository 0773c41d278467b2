/*
 * Heals DamageReceivers whose layer mask overlaps MaskDamageType when they enter this trigger.
 * Each heal can shake the camera, raises OnHealedSomething and plays a sound at the healed unit.
 * The shake can instead happen once on enable. With _oneTimePerActive, each receiver is healed
 * once per enabled period, because the activated list is cleared on disable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Trigger that applies heals to units with a <see cref="DamageReceiver"/> that enter it.
/// </summary>
public class HealingTrigger : MonoBehaviour
{
    public enum EShakeTriggerOptions
    { 
        None,
        OnEnable,
        OnHitOnly
    }

    [SerializeField] private HealingTriggerProperties _properties;
    [SerializeField] private List<UnitModifierBase> _modifiersToApply;

    [EnumFlags]
    public EDamageReceiverLayer MaskDamageType;

    [SerializeField] private string _healSoundID;

    [SerializeField, Header("Camera Shake")] private CameraShakeProperties _cameraShakeProperties;
    [SerializeField] private EShakeTriggerOptions _shakerTriggerType = EShakeTriggerOptions.None;

    [SerializeField] private bool _oneTimePerActive = true;
    protected List<DamageReceiver> _receiversActivated = new List<DamageReceiver>();

    public HealingTriggerProperties Properties => _properties;
    public List<UnitModifierBase> ModifiersToApply => _modifiersToApply;

    /// <summary>
    /// A negative world x scale means the object is mirrored; this flag is passed to every camera
    /// shake.
    /// </summary>
    public bool IsFlippedX => transform.lossyScale.x < 0;

    public event Action<HealingTrigger, DamageReceiver, int> OnHealedSomething;


    /// <summary>
    /// Changes the amount that later heals read from _properties, including the amount reported by
    /// OnHealedSomething.
    /// </summary>
    public void OverrideHeal(int newHeal) => _properties.HealAmount = newHeal;

    protected virtual void SendHeal(DamageReceiver receiver)
    {
        if (receiver == null)
        {
            Debug.LogWarning("HealingTrigger::SendHeal() - receiver is null");
            return;
        }

        if (receiver.IsDead)
            return;

        if (_shakerTriggerType == EShakeTriggerOptions.OnHitOnly)
            _cameraShakeProperties.Apply(IsFlippedX);

        receiver.ApplyHeal(this);
        // Reports the configured HealAmount, not what the receiver actually restored.
        OnHealedSomething?.Invoke(this, receiver, _properties.HealAmount);

        if (!string.IsNullOrEmpty(_healSoundID))
        {
            if(receiver.UnitPawn != null)
                AudioController.Play(_healSoundID, receiver.UnitPawn.BehaviourRaycastTarget.position);
        }
    }

    #region Life-Cycle
    protected virtual void OnEnable()
    {
        if (_shakerTriggerType == EShakeTriggerOptions.OnEnable)
            _cameraShakeProperties.Apply(IsFlippedX);
    }
    protected virtual void OnDisable()
    {
        //Clear list of activated
        _receiversActivated.Clear();
    }

    #endregion

    #region Monobehaviour
    private void OnTriggerEnter2D(Collider2D receiverTrigger)
    {
        if (!receiverTrigger.TryGetComponent(out DamageReceiver receiver))
            return;

        if (receiver.IsDead)
            return;

        // Bitwise overlap test. For example, a trigger mask 0b011 and a receiver mask 0b100 give
        // 0, so the receiver is skipped.
        if ((MaskDamageType & receiver.MaskDamageType) == 0)
            return;

        // The receiver is recorded even when _oneTimePerActive is false. In that case duplicates
        // build up in the list and every entry heals again.
        if (_receiversActivated.Contains(receiver) && _oneTimePerActive)
            return;

        _receiversActivated.Add(receiver);
        SendHeal(receiver);
    }
    #endregion
}
