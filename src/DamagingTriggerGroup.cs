/*
 * Holds the damage stats shared by every DamagingTrigger under one unit: output multipliers, flat
 * bonus damage, crit values, vampirism and an animation damage multiplier. Awake subscribes to the
 * unit's modifier controller, and each self-applied modifier is folded into the running values by
 * its concrete type, then undone on removal by dividing or subtracting the same amount, so apply
 * and remove calls have to come in pairs. Triggers register with the group and report landed hits
 * through OnDamageDone, which heals the owner by vampirism and raises OnMadeKillingBlow. Disabling
 * the group deactivates its active triggers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DamagingTriggerGroup : MonoBehaviour {
    [SerializeField]
    private UnitModifierController _modifierController;

    [SerializeField]
    private HealthEntity _healthEntity;

    [SerializeField]
    private UnitController _unitController;

    /// <summary>
    /// Serialized but hidden from the inspector, so it is set from outside this script; Update only
    /// copies it while it is positive.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected float _animDamageMultiplier;

    /// <summary>
    /// Multipliers start at 1 and additive values at 0, so a unit with no modifiers deals unchanged
    /// damage.
    /// </summary>
    private float _damageModifier = 1f;

    private float _damageSpellModifier = 1f;

    private float _damageSpecialModifier = 1f;

    private float _damageParryModifier = 1f;

    private int _addDamage;

    /// <summary>
    /// Sum of all active vampirism modifiers; 0 means hits heal nothing.
    /// </summary>
    private float _vampirismMultiplier;

    private float _critChanceMultiplier = 1f;

    /// <summary>
    /// Last positive value seen in _animDamageMultiplier; stays 0 until one appears and keeps its
    /// value when the source drops back to 0.
    /// </summary>
    private float _animDamageMultiplierCached;

    private float _critChanceAdd;

    private float _critDamageMultiplier = 1f;

    protected List<DamagingTrigger> _registeredDamagingTriggers = new List<DamagingTrigger>();

    public event Action OnMadeKillingBlow;

    public int RawDamageAdd => _addDamage;

    public virtual float OutputDamageModifier => _damageModifier;

    public virtual float OutputDamageSpellModifier => _damageSpellModifier;

    public virtual float OutputDamageSpecialModifier => _damageSpecialModifier;

    public virtual float OutputDamageParryModifier => _damageParryModifier;

    public float VampirismMultiplier => _vampirismMultiplier;

    public float AnimationDamageMultiplier => _animDamageMultiplierCached;

    public float CritChanceMultiplier => _critChanceMultiplier;

    public float CritChanceAdd => _critChanceAdd;

    public float CritDamageMultiplier => _critDamageMultiplier;

    public UnitController ParentUnit => _unitController;

    /// <summary>
    /// Registration only records the trigger; subclasses hook its events on top.
    /// </summary>
    public virtual void RegisterDamagingTrigger(DamagingTrigger damagingTrigger) {
        _registeredDamagingTriggers.Add(damagingTrigger);
    }

    public virtual void UnregisterDamagingTrigger(DamagingTrigger damagingTrigger) {
        _registeredDamagingTriggers.Remove(damagingTrigger);
    }

    public List<UnitModifierBase> GetModifiersApplyOnHit() {
        return _modifierController.OnHitModifiers;
    }

    /// <summary>
    /// Healing is proportional to damage dealt, for example 40 damage with vampirism 0.25 heals 10.
    /// </summary>
    public void OnDamageDone(DamagingTrigger sender, int damage, bool wasKillingBlow) {
        if (_vampirismMultiplier > 0f) {
            _healthEntity.TakeHeal(damage * _vampirismMultiplier);
        }
        if (wasKillingBlow) {
            OnMadeKillingBlow?.Invoke();
        }
    }

    /// <summary>
    /// Multiplies into the same value modifiers change, so it stays in effect when modifiers are
    /// later removed.
    /// </summary>
    public void ApplyDamageMultiplier(float multiplier) {
        _damageModifier *= multiplier;
    }

    /// <summary>
    /// Editor context-menu action; unlike OnDisable it also reaches inactive children.
    /// </summary>
    [ContextMenu("Assign to children")]
    private void AssignToChildren() {
        DamagingTrigger[] componentsInChildren = GetComponentsInChildren<DamagingTrigger>(includeInactive: true);
        foreach (DamagingTrigger damagingTrigger in componentsInChildren) {
            damagingTrigger.AssignDamageGroup(this);
        }
    }

    /// <summary>
    /// Only the first matching type branch runs and unknown modifier types are ignored. Example:
    /// damage modifiers of 1.5 and 2 make _damageModifier 3, and a crit chance modifier adds its
    /// ChanceAdd while multiplying its ChanceMultiplier.
    /// </summary>
    protected virtual void OnModifierApplied(UnitModifierBase modifier) {
        if (modifier is UnitModifierDamageOutput) {
            UnitModifierDamageOutput unitModifierDamageOutput = modifier as UnitModifierDamageOutput;
            _addDamage += unitModifierDamageOutput.RawDamageAdd;
            _damageModifier *= unitModifierDamageOutput.OutputDamageModifier;
        } else if (modifier is UnitModifierSpellDamageOutput) {
            UnitModifierSpellDamageOutput unitModifierSpellDamageOutput = modifier as UnitModifierSpellDamageOutput;
            _damageSpellModifier *= unitModifierSpellDamageOutput.SpellOutputDamageModifier;
        } else if (modifier is UnitModifierSpecialDamageOutput) {
            UnitModifierSpecialDamageOutput unitModifierSpecialDamageOutput = modifier as UnitModifierSpecialDamageOutput;
            _damageSpecialModifier *= unitModifierSpecialDamageOutput.SpecialOutputDamageModifier;
        } else if (modifier is UnitModifierParryDamageOutput) {
            UnitModifierParryDamageOutput unitModifierParryDamageOutput = modifier as UnitModifierParryDamageOutput;
            _damageParryModifier *= unitModifierParryDamageOutput.ParryOutputDamageModifier;
        } else if (modifier is UnitModifierCritChance) {
            UnitModifierCritChance unitModifierCritChance = modifier as UnitModifierCritChance;
            _critChanceMultiplier *= unitModifierCritChance.ChanceMultiplier;
            _critChanceAdd += unitModifierCritChance.ChanceAdd;
        } else if (modifier is UnitModifierVampirism) {
            UnitModifierVampirism unitModifierVampirism = modifier as UnitModifierVampirism;
            _vampirismMultiplier += unitModifierVampirism.VampirismMultiplier;
        } else if (modifier is UnitModifierCritDamage) {
            UnitModifierCritDamage unitModifierCritDamage = modifier as UnitModifierCritDamage;
            _critDamageMultiplier *= unitModifierCritDamage.CritDamageMultiplier;
        }
    }

    /// <summary>
    /// Each branch inverts its counterpart in OnModifierApplied, so totals return to their start
    /// only if every removed modifier was applied earlier with the same numbers; removing the 1.5
    /// modifier above divides 3 back to 2.
    /// </summary>
    protected virtual void OnModifierRemoved(UnitModifierBase modifier) {
        if (modifier is UnitModifierDamageOutput) {
            UnitModifierDamageOutput unitModifierDamageOutput = modifier as UnitModifierDamageOutput;
            _addDamage -= unitModifierDamageOutput.RawDamageAdd;
            _damageModifier /= unitModifierDamageOutput.OutputDamageModifier;
        } else if (modifier is UnitModifierSpellDamageOutput) {
            UnitModifierSpellDamageOutput unitModifierSpellDamageOutput = modifier as UnitModifierSpellDamageOutput;
            _damageSpellModifier /= unitModifierSpellDamageOutput.SpellOutputDamageModifier;
        } else if (modifier is UnitModifierSpecialDamageOutput) {
            UnitModifierSpecialDamageOutput unitModifierSpecialDamageOutput = modifier as UnitModifierSpecialDamageOutput;
            _damageSpecialModifier /= unitModifierSpecialDamageOutput.SpecialOutputDamageModifier;
        } else if (modifier is UnitModifierParryDamageOutput) {
            UnitModifierParryDamageOutput unitModifierParryDamageOutput = modifier as UnitModifierParryDamageOutput;
            _damageParryModifier /= unitModifierParryDamageOutput.ParryOutputDamageModifier;
        } else if (modifier is UnitModifierCritChance) {
            UnitModifierCritChance unitModifierCritChance = modifier as UnitModifierCritChance;
            _critChanceMultiplier /= unitModifierCritChance.ChanceMultiplier;
            _critChanceAdd -= unitModifierCritChance.ChanceAdd;
        } else if (modifier is UnitModifierVampirism) {
            UnitModifierVampirism unitModifierVampirism = modifier as UnitModifierVampirism;
            _vampirismMultiplier -= unitModifierVampirism.VampirismMultiplier;
        } else if (modifier is UnitModifierCritDamage) {
            UnitModifierCritDamage unitModifierCritDamage = modifier as UnitModifierCritDamage;
            _critDamageMultiplier /= unitModifierCritDamage.CritDamageMultiplier;
        }
    }

    /// <summary>
    /// Subscribing here means modifiers applied before Awake are not counted.
    /// </summary>
    protected virtual void Awake() {
        _modifierController.OnModifierSelfAppliedEvent += OnModifierApplied;
        _modifierController.OnModifierSelfRemovedEvent += OnModifierRemoved;
    }

    /// <summary>
    /// Unsubscribes to match Awake so the controller does not call into a destroyed group.
    /// </summary>
    protected virtual void OnDestroy() {
        _modifierController.OnModifierSelfAppliedEvent -= OnModifierApplied;
        _modifierController.OnModifierSelfRemovedEvent -= OnModifierRemoved;
    }

    protected virtual void Update() {
        if (_animDamageMultiplier > 0f) {
            _animDamageMultiplierCached = _animDamageMultiplier;
        }
    }

    /// <summary>
    /// Without includeInactive only active triggers are found, including any on this object itself.
    /// </summary>
    protected virtual void OnDisable() {
        DamagingTrigger[] componentsInChildren = GetComponentsInChildren<DamagingTrigger>();
        foreach (DamagingTrigger damagingTrigger in componentsInChildren) {
            damagingTrigger.gameObject.SetActive(value: false);
        }
    }
}
