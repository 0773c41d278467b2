using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trigger that deals a hit to units with a <see cref="DamageReceiver"/> that enter it. The
/// receiver works out the final damage; the result comes back through OnDamageApplied and
/// OnHitSomething.
/// </summary>
public class DamagingTrigger : MonoBehaviour
{
    [SerializeField] protected DamageTriggerProperties _properties;
    [SerializeField] private List<UnitModifierBase> _modifiersToApply = new List<UnitModifierBase>();
    [SerializeField] protected DamagingTriggerGroup _damagingGroup;

    [EnumFlags]
    public EDamageReceiverLayer MaskDamageType;

    public DamageReceiver.EBloodFXType BloodFXType;

    [SerializeField] private bool _oneTimePerActive = true;
    protected List<DamageReceiver> _receiversActivated = new List<DamageReceiver>();

    public DamageTriggerProperties Properties => _properties;
    public DamagingTriggerGroup DamagingTriggerGroup => _damagingGroup;

    public bool IsFlippedX => transform.lossyScale.x < 0;

    /// <summary>
    /// The group's animated damage multiplier; 1 when there is no group or the attack animation
    /// has not set one yet.
    /// </summary>
    public float AnimationDamageModifier
    {
        get
        {
            if (_damagingGroup != null && _damagingGroup.AnimationDamageMultiplier > 0f)
            {
                return _damagingGroup.AnimationDamageMultiplier;
            }

            return 1f;
        }
    }

    /// <summary>
    /// Raised for every hit that a receiver took, with the final damage and whether it killed.
    /// </summary>
    public event Action<DamagingTrigger, DamageReceiver, int, bool> OnHitSomething;


    public void OverrideDamage(int damage) => _properties.Damage = damage;

    public void OverridePushForce(Vector2 force) => _properties.PushForce = force;

    public void EnableDamageLayer(EDamageReceiverLayer layer) => MaskDamageType |= layer;

    public void DisableDamageLayer(EDamageReceiverLayer layer) => MaskDamageType &= ~layer;

    /// <summary>
    /// Editor action of the group's "Assign to children"; the trigger registers with its group
    /// when it wakes.
    /// </summary>
    public void AssignDamageGroup(DamagingTriggerGroup group)
    {
        _damagingGroup = group;
    }

    /// <summary>
    /// This trigger's own modifiers followed by the on-hit modifiers of its group's unit.
    /// </summary>
    public List<UnitModifierBase> GetModifiersToApply()
    {
        List<UnitModifierBase> modifiers = new List<UnitModifierBase>();

        if (_modifiersToApply != null)
        {
            modifiers.AddRange(_modifiersToApply);
        }

        if (_damagingGroup != null)
        {
            List<UnitModifierBase> onHitModifiers = _damagingGroup.GetModifiersApplyOnHit();
            if (onHitModifiers != null)
            {
                modifiers.AddRange(onHitModifiers);
            }
        }

        return modifiers;
    }

    protected virtual void SendDamage(DamageReceiver receiver)
    {
        if (receiver == null)
        {
            Debug.LogWarning("DamagingTrigger::SendDamage() - receiver is null");
            return;
        }

        if (receiver.IsDead)
            return;

        receiver.ApplyDamage(this, OnDamageResults);
    }

    /// <summary>
    /// Lets the group heal its owner by the damage dealt. A subclass that does not call the base
    /// skips that.
    /// </summary>
    protected virtual void OnDamageApplied(DamageReceiver receiver, int finalDamage, bool wasKillingBlow)
    {
        if (_damagingGroup != null)
        {
            _damagingGroup.OnDamageDone(this, finalDamage, wasKillingBlow);
        }
    }

    /// <summary>
    /// Called by the receiver only when the hit landed; a parried or ignored hit reports nothing.
    /// </summary>
    private void OnDamageResults(DamageReceiver receiver, int finalDamage, bool wasKillingBlow)
    {
        OnDamageApplied(receiver, finalDamage, wasKillingBlow);
        OnHitSomething?.Invoke(this, receiver, finalDamage, wasKillingBlow);
    }

    #region Life-Cycle
    protected virtual void Awake()
    {
        if (_damagingGroup != null)
        {
            _damagingGroup.RegisterDamagingTrigger(this);
        }
    }

    protected virtual void OnDisable()
    {
        //Clear list of activated
        _receiversActivated.Clear();
    }

    protected virtual void OnDestroy()
    {
        if (_damagingGroup != null)
        {
            _damagingGroup.UnregisterDamagingTrigger(this);
        }
    }
    #endregion

    #region Monobehaviour
    private void OnTriggerEnter2D(Collider2D receiverTrigger)
    {
        if (!receiverTrigger.TryGetComponent(out DamageReceiver receiver))
            return;

        if (receiver.IsDead)
            return;

        // Layers are flags: any shared bit lets the hit through.
        if ((MaskDamageType & receiver.MaskDamageType) == 0)
            return;

        // One hit per receiver while the trigger stays active, unless _oneTimePerActive is off.
        if (_receiversActivated.Contains(receiver) && _oneTimePerActive)
            return;

        _receiversActivated.Add(receiver);
        SendDamage(receiver);
    }
    #endregion
}
