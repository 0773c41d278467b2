/*
 * Turns incoming damaging and healing triggers into effects on one unit. ApplyDamage first asks
 * the overridable GetModifiedProperties to scale the trigger's properties by receiver, player and
 * group multipliers. It then applies the gilded reduction, mirrors push for flipped attackers,
 * spawns hit and blood effects, plays sounds, raises push, hurt, ministun and damage events, and
 * passes the final damage to the main and additional health entities. The damage-input multipliers
 * are shared state kept in step with modifiers applied and removed through the modifier
 * controller, which is subscribed in Awake and unsubscribed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DamageReceiver : MonoBehaviour
{
    public enum EBloodFXType { None, Omni, Directional }

    /// <summary>
    /// ApplyDamage raises push only for non-zero force, at most one of the two hurt events,
    /// ministun only for positive stacks, and the damage event after every health entity has been
    /// hit.
    /// </summary>
    public event Action<Vector2, float, bool> OnPushForceReceived;
    public event Action OnTriggerHurtAnimation;
    public event Action OnTriggerHurtSimpleAnimation;
    public event Action<int> OnReceivedMinistunStacks;
    public event Action<int, DamagingTrigger> OnDamageReceived;
    public event Action<bool> OnGildedStatusChanged;

    /// <summary>
    /// Reports false, not dead, when no health entity is assigned.
    /// </summary>
    public bool IsDead => _healthEntity != null && _healthEntity.IsDead;
    public UnitPawn UnitPawn => _unitPawn;
    /// <summary>
    /// Each of these flags is on when its serialized bool is set or at least one Retain call is
    /// still outstanding.
    /// </summary>
    public bool AlwaysTriggerHurt => _alwaysHurt || _alwaysHurtSubscribersCount > 0;
    public bool NeverTriggerHurt => _neverHurt || _neverHurtSubscribersCount > 0;
    public bool IgnorePushbacks => _ignorePushbacksSubscribersCount > 0;
    public bool DoNotRewardMana => _doNotRewardMana;
    public float ManaRewardMultiplier => _manaRewardMultiplier;
    public bool ShouldAbortSuperDashOnContact => _shouldAbortSuperDashOnContact;
    public bool ShouldShakeManabarOnBeingHit => _shouldShakeManabarOnBeingHit;
    public bool IsGildedActive => _isGildedActive;
    public bool ShouldIgnoreGauntletCustomPush => _shouldIgnoreGauntletCustomPush;

    [EnumFlags]
    public EDamageReceiverLayer MaskDamageType;
    
    [SerializeField] protected bool _alwaysHurt;
    [SerializeField] protected bool _neverHurt;
    [SerializeField] protected bool _dieBySpikes;
    [SerializeField] protected HealthEntity _healthEntity;
    [SerializeField] protected UnitModifierController _modifierController;
    [SerializeField] protected UnitPawn _unitPawn;
    [SerializeField] protected UnitBloodSpawner _bloodSpawner;
    [SerializeField] protected bool _doNotRewardMana;
    [SerializeField] protected bool _shouldIgnoreGauntletCustomPush;
    [SerializeField] protected bool _shouldAbortSuperDashOnContact;
    [SerializeField] protected Transform[] _onHitEffects;
    [SerializeField] protected string _soundID;
    [SerializeField] protected Vector2 _offsetDamageText;
    [SerializeField] protected bool _shouldShakeManabarOnBeingHit;

    [Header("Blood FX")]
    [SerializeField] private Transform[] _bloodPrefabOmni;
    [SerializeField] private Transform[] _bloodPrefabDirectional;

    [SerializeField] protected float _ministunStacksApplyMultiplier = 1f;
    [SerializeField] protected float _damageSpellsMultiplier = 1f;
    [SerializeField] protected float _manaRewardMultiplier = 1f;
    [SerializeField] protected bool _showDamageText = true;

    [Header("Gilded")]
    [SerializeField] private bool _startGilded;
    /// <summary>
    /// While gilded, non-spell damage is multiplied by this and rounded: at the default, 50 *
    /// 0.0001 = 0.005 rounds to 0.
    /// </summary>
    [SerializeField] private float _gildedPhysDamageMultiplier = 0.0001f;
    [SerializeField] private SoundHelper _soundHelper;
    [SerializeField] private GameObject _goldFxLeft;
    [SerializeField] private GameObject _goldFxRight;
    [SerializeField] private GameObject _goldExplodeFx;

    /// <summary>
    /// Reference counts behind the Retain/Release pairs below. They are not clamped, so every
    /// Release must match an earlier Retain one for one.
    /// </summary>
    private int _alwaysHurtSubscribersCount;
    private int _neverHurtSubscribersCount;
    private int _ignorePushbacksSubscribersCount;
    
    /// <summary>
    /// Extra entities receive the same heal and damage amounts as the main health entity.
    /// </summary>
    protected List<HealthEntity> _healthEntitiesAdditional = new List<HealthEntity>();
    /// <summary>
    /// Multiplicative factors starting at 1. Modifiers multiply them in on apply and divide them
    /// out on removal, so 0.5 applied twice gives 0.25 and removing one returns 0.5.
    /// </summary>
    protected float _damageModifierNonSpell = 1;
    protected float _damageModifierSpell = 1;
    protected float _damageModifierProjectiles = 1;
    protected float _damageModifierSpikes = 1;
    protected bool _isGildedActive = false;

    public void AddHealthEntity(HealthEntity healthEntity)
    {
        _healthEntitiesAdditional.Add(healthEntity);
    }

    public void ResetAdditionalHealthEntities()
    {
        _healthEntitiesAdditional.Clear();
    }

    public void SetHealthEntity(HealthEntity healthEntity)
    {
        _healthEntity = healthEntity;
    }
    
    public void RetainAlwaysTriggerHurt() => _alwaysHurtSubscribersCount++;
    public void ReleaseAlwaysTriggerHurt() => _alwaysHurtSubscribersCount--;
    public void RetainNeverTriggerHurt() => _neverHurtSubscribersCount++;
    public void ReleaseNeverTriggerHurt() => _neverHurtSubscribersCount--;
    public void RetainIgnorePushbacks() => _ignorePushbacksSubscribersCount++;
    public void ReleaseIgnorePushbacks() => _ignorePushbacksSubscribersCount--;

    /// <summary>
    /// Deltas compound by multiplication; passing 1 / delta cancels an earlier delta.
    /// </summary>
    public void ApplyDamageInputSpellDelta(float delta)
    {
        _damageModifierSpell *= delta;
    }

    public void ApplyDamageInputNonSpellDelta(float delta)
    {
        _damageModifierNonSpell *= delta;
    }

    /// <summary>
    /// With no main health entity this returns before healing the additional entities or
    /// registering the trigger's modifiers.
    /// </summary>
    public void ApplyHeal(HealingTrigger sender)
    {
        if (_healthEntity == null)
        {
            return;
        }

        HealingTriggerProperties modifiedProperties = GetModifiedProperties(sender);

        int healAmount = modifiedProperties.HealAmount;
        _healthEntity.TakeHeal(healAmount);
        for (int i = 0; i < _healthEntitiesAdditional.Count; ++i)
        {
            _healthEntitiesAdditional[i].TakeHeal(healAmount);
        }

        if (_modifierController != null)
        {
            List<UnitModifierBase> modifiersToApply = sender.ModifiersToApply;
            for (int j = 0; j < modifiersToApply.Count; ++j)
            {
                _modifierController.RegisterModifierSelf(modifiersToApply[j]);
            }
        }
    }
    
    /// <summary>
    /// Overridable entry point for a hit. The optional callback receives this receiver, the final
    /// damage after any crit, and the killing result.
    /// </summary>
    public virtual void ApplyDamage(DamagingTrigger sender, Action<DamageReceiver, int, bool> callbackResults = null)
    {
        DamageTriggerProperties modifiedProperties = GetModifiedProperties(sender);

        // A non-spell hit on a gilded unit is cut by the gilded multiplier and shows the gold
        // effect. A spell hit breaks the gilding and keeps its full damage for this hit.
        if(_isGildedActive)
        {
            if(!modifiedProperties.IsSpellDamageType)
            {
                modifiedProperties.Damage = Mathf.RoundToInt(modifiedProperties.Damage * _gildedPhysDamageMultiplier);

                if(_soundHelper != null)
                    _soundHelper.PlaySoundLayerThisPosition(SoundHelper.ESoundType.Hurt);

                // A flipped attacker lights the right-side effect, an unflipped one the left.
                var goldFx = sender.IsFlippedX ? _goldFxRight : _goldFxLeft;
                if(goldFx)
                {
                    goldFx.SetActive(true);
                }
            }
            else
            {
                SetGilded(false);
            }
        }

        bool isFlippedX = sender.IsFlippedX;
        
        // The push is mirrored for a flipped attacker, so (5, 2) becomes (-5, 2); a push already
        // zeroed by IgnorePushbacks stays zero.
        if (isFlippedX)
        {
            modifiedProperties.PushForce.x *= -1;
        }

        if (_onHitEffects.Length != 0)
        {
            // The integer Random.Range excludes its maximum, so any index into the array can be
            // picked. The x scale mirrors the effect with the attacker.
            Transform hitEffect = UnityEngine.Object.Instantiate(_onHitEffects[UnityEngine.Random.Range(0, _onHitEffects.Length)], base.transform.position, Quaternion.identity);
            hitEffect.localScale = new Vector3(isFlippedX ? (-1f) : 1f, 1f, 1f);
        }

        // Only Omni and Directional spawn a prefab here; None spawns nothing. A flipped attacker
        // turns the effect 180 degrees around y.
        if (modifiedProperties.SpawnBlood)
        {
            switch (sender.BloodFXType)
            {
                case EBloodFXType.Omni:
                    if (_bloodPrefabOmni.Length != 0)
                    {
                        UnitPawn.EffectsSpawner.SpawnEffect(
                            _bloodPrefabOmni[UnityEngine.Random.Range(0, _bloodPrefabOmni.Length)],
                            transform,
                            Quaternion.Euler(0f, isFlippedX ? 180f : 0f, 0f),
                            true,
                            0.1f);
                    }

                    break;
                case EBloodFXType.Directional:
                    if (_bloodPrefabDirectional.Length != 0)
                    {
                        UnitPawn.EffectsSpawner.SpawnEffect(
                            _bloodPrefabDirectional[UnityEngine.Random.Range(0, _bloodPrefabDirectional.Length)],
                            transform,
                            Quaternion.Euler(0f, isFlippedX ? 180f : 0f, 0f),
                            true,
                            0.1f);
                    }

                    break;
            }
        }

        if (!modifiedProperties.DontTriggerHurtSound)
        {
            // The trigger's override sound wins over the receiver's own sound; if both are empty,
            // nothing plays.
            if (!string.IsNullOrEmpty(modifiedProperties.HurtSoundOverride))
            {
                AudioController.Play(modifiedProperties.HurtSoundOverride, this.transform.position, null);
            }
            else if (!string.IsNullOrEmpty(_soundID))
            {
                AudioController.Play(_soundID, this.transform.position, null);
            }
        }

        if (modifiedProperties.PushForce != Vector2.zero)
        {
            OnPushForceReceived?.Invoke(
                modifiedProperties.PushForce,
                modifiedProperties.PushPhysicsDuration,
                modifiedProperties.PushForceOverrideVelocity);
        }

        int modifiedDamage = modifiedProperties.Damage;
        // The roll is compared against the chance adjusted in GetModifiedProperties. A chance of 0
        // or less never crits. Crit damage is taken from the already gilded-reduced value, so 20
        // with multiplier 1.5 gives 30.
        bool isCrit = UnityEngine.Random.Range(0.0f, 1f) < modifiedProperties.CritChance;
        if(isCrit)
        {
            modifiedDamage = Mathf.RoundToInt(modifiedProperties.Damage * modifiedProperties.CritMultiplier);
            Singleton<SlowMoController>.Instance.ApplyCritSlowmo();
            AudioController.Play("Crit", this.transform.position, null);
            UnityEngine.Object.Instantiate(AssetDatabaseSO.Instance.SparksPrefab, this.transform.position, Quaternion.identity);
        }

        if(this._unitPawn is PlayerPawn)
        {
            // For the player, mana debt and mana both drop by the same amount, capped at the
            // current debt: an apply count of 3 with a debt of 2 removes 2 from each.
            int ichorDebtToApply = Mathf.Min(modifiedProperties.IchorDebtApplyCount, PlayerInventory.ManaDebt);
            PlayerInventory.AddManaDebt(-ichorDebtToApply);
            PlayerInventory.ModifyMana(-ichorDebtToApply, true);
        }

        // The full hurt animation takes precedence; the simple one fires only when the full one is
        // off.
        if (modifiedProperties.TriggerHurtAnimation)
        {
            OnTriggerHurtAnimation?.Invoke();
        }
        else if (modifiedProperties.TriggerHurtSimpleAnimation)
        {
            OnTriggerHurtSimpleAnimation?.Invoke();
        }

        if (modifiedProperties.MiniStunStacks > 0)
        {
            OnReceivedMinistunStacks?.Invoke(modifiedProperties.MiniStunStacks);
        }

        // Each additional entity overwrites this, so the callback reports the last entity's
        // killing result.
        bool isKillingResult = false;

        if (_healthEntity != null)
        {
            _healthEntity.TakeDamage(
                modifiedDamage,
                sender,
                out isKillingResult,
                modifiedProperties.DeathAnimationIndex,
                isCrit: isCrit);
        }

        for (int i = 0; i < _healthEntitiesAdditional.Count; ++i)
        {
            _healthEntitiesAdditional[i].TakeDamage(
                modifiedDamage,
                sender,
                out isKillingResult,
                modifiedProperties.DeathAnimationIndex,
                isCrit: isCrit);
        }

        OnDamageReceived?.Invoke(modifiedDamage, sender);

        if (_bloodSpawner != null && modifiedProperties.SpawnBlood)
        {
            // The second argument is true only for the Exterior, Depths and DepthsLight shading
            // choices.
            _bloodSpawner.SpawnBlood(sender.IsFlippedX,
                _unitPawn.SpawnerInjectedShading == ShadingSettingsSO.EShadingChoice.Exterior || 
                _unitPawn.SpawnerInjectedShading == ShadingSettingsSO.EShadingChoice.Depths || 
                _unitPawn.SpawnerInjectedShading == ShadingSettingsSO.EShadingChoice.DepthsLight
                );
        }

        if (_showDamageText)
        {
            // Crits show yellow text with 14 passed as the last argument; normal hits show red
            // text with -1.
            UnityEngine.Object.Instantiate(AssetDatabaseSO.Instance.DamageTextPrefab).Init(modifiedDamage, _offsetDamageText, isCrit ? Color.yellow : Color.red, base.transform, isCrit ? 14 : -1);
        }
        
        if (_modifierController != null)
        {
            List<UnitModifierBase> modifiersToApply = sender.GetModifiersToApply();
            for (int i = 0; i < modifiersToApply.Count; ++i)
            {
                _modifierController.RegisterModifierSelf(modifiersToApply[i]);
            }
        }

        if (callbackResults != null)
        {
            callbackResults(this, modifiedDamage, isKillingResult);
        }
    }

    /// <summary>
    /// Each call with false plays the explode effect, the sound and the slow motion, even if the
    /// unit was not gilded. Listeners are notified on both true and false.
    /// </summary>
    public void SetGilded(bool value) 
    {
        _isGildedActive = value;

        if(value == false)
        {
            _goldExplodeFx.SetActive(true);

            if(_soundHelper != null)
                _soundHelper.PlaySoundLayerThisPosition(SoundHelper.ESoundType.GildedArmorExplode);

            Singleton<SlowMoController>.Instance.ApplyGildedArmorBreakSlowmo();
        }

        OnGildedStatusChanged?.Invoke(value);
    }

    /// <summary>
    /// Builds the damage for one hit by multiplying receiver, player and group factors into the
    /// trigger's base damage. It then adds the group's raw bonus, clamps at zero, rounds, and
    /// finally adjusts crit, ministun, hurt and push fields.
    /// </summary>
    protected virtual DamageTriggerProperties GetModifiedProperties(DamagingTrigger sender)
    {
        DamageTriggerProperties properties = sender.Properties;
        DamagingTriggerGroup damagingTriggerGroup = sender.DamagingTriggerGroup;
        float damage = properties.Damage;

        bool isSpikeDamaging = (sender.MaskDamageType & EDamageReceiverLayer.Spike) != 0;
        // A spike hit on a spike-killed receiver becomes 999 and skips every multiplier and the
        // raw add; the crit, ministun, hurt and push steps below still run.
        if (isSpikeDamaging && _dieBySpikes)
        {
            damage = 999f;
        }
        else
        {
            // Spell example: base 10, player spell modifier 1.5 and receiver spell multiplier 2
            // give 30 before the shared factors below.
            if (properties.IsSpellDamageType)
            {
                // Player modifiers
                if (properties.ShouldApplyPlayerSpellDamageModifier)
                {
                    DamagingTriggerGroup playerTriggerGroup = Singleton<SceneController>.Instance.Player.PlayerPawn.DamagingTriggerGroup;
                    damage *= playerTriggerGroup.OutputDamageSpellModifier;
                }

                // Receiver modifier
                damage *= _damageSpellsMultiplier;
            }

            damage *= properties.IsSpellDamageType ? _damageModifierSpell : _damageModifierNonSpell;
            damage *= properties.IsProjectile ? _damageModifierProjectiles : 1f;
            damage *= sender.AnimationDamageModifier;
            damage *= isSpikeDamaging ? _damageModifierSpikes : 1f;

            // output modifiers
            DamagingTriggerPlayer damagingTriggerPlayer = sender as DamagingTriggerPlayer;

            // Non-player triggers use their own group's output modifier when they have a group.
            // Player triggers use the player's group instead: special attacks take the modifier
            // without collectible bonuses times the special modifier, and parry attacks are also
            // multiplied by the parry modifier.
            if (damagingTriggerPlayer == null)
            {
                if (damagingTriggerGroup != null)
                {
                    damage *= damagingTriggerGroup.OutputDamageModifier;
                }
            }
            else
            {
                DamagingTriggerGroupPlayer damagingTriggerGroupPlayer = Singleton<SceneController>.Instance.Player.PlayerPawn.DamagingTriggerGroupdPlayer;

                if (damagingTriggerPlayer.IsSpecialAttack)
                {
                    damage *= damagingTriggerGroupPlayer.OutputDamageModifierWithoutCollectibleBonuses;
                    damage *= damagingTriggerGroupPlayer.OutputDamageSpecialModifier;
                }
                else
                {
                    damage *= damagingTriggerGroupPlayer.OutputDamageModifier;
                }

                if(damagingTriggerPlayer.IsParryAttack)
                {
                    damagingTriggerGroupPlayer = Singleton<SceneController>.Instance.Player.PlayerPawn.DamagingTriggerGroupdPlayer;
                    damage *= damagingTriggerGroupPlayer.OutputDamageParryModifier;
                }
            }

            if (damagingTriggerGroup != null)
            {
                // The raw add comes after all multiplication, and the clamp stops a negative add
                // from going below 0: 4 + (-6) gives 0.
                damage += damagingTriggerGroup.RawDamageAdd;
            }

            damage = Mathf.Max(damage, 0);
        }

        // Mathf.RoundToInt rounds halves to the even integer, so 2.5 becomes 2.
        properties.Damage = Mathf.RoundToInt(damage);
        
        if (damagingTriggerGroup != null)
        {
            // The chance is multiplied before the flat add: 0.1 * 2 + 0.05 gives 0.25.
            properties.CritChance *= damagingTriggerGroup.CritChanceMultiplier;
            properties.CritChance += damagingTriggerGroup.CritChanceAdd;
            properties.CritMultiplier *= damagingTriggerGroup.CritDamageMultiplier;
        }
        // The int cast truncates: 3 stacks * 0.5 gives 1.
        properties.MiniStunStacks = (int)(properties.MiniStunStacks * _ministunStacksApplyMultiplier);

        if (AlwaysTriggerHurt)
        {
            properties.TriggerHurtAnimation = true;
        }

        // Checked after AlwaysTriggerHurt, so Never wins when both are on; the simple hurt flag is
        // left as the trigger set it.
        if (NeverTriggerHurt)
        {
            properties.TriggerHurtAnimation = false;
        }

        // Zeroing the force also suppresses the push event in ApplyDamage.
        if (IgnorePushbacks)
        {
            properties.PushForce = Vector2.zero;
            properties.PushForceOverrideVelocity = false;
            properties.PushPhysicsDuration = 0f;
        }

        return properties;
    }

    /// <summary>
    /// Healing passes through unchanged unless a subclass overrides this.
    /// </summary>
    protected virtual HealingTriggerProperties GetModifiedProperties(HealingTrigger sender)
    {
        return sender.Properties;
    }

    protected virtual void DeliveredKillingBlow()
    {
    }

    /// <summary>
    /// Only damage-input modifiers matter. Removal divides by the same four values, so applying and
    /// then removing a 0.5 modifier takes 1 to 0.5 and back to 1.
    /// </summary>
    private void OnModifierApplied(UnitModifierBase modifier)
    {
        if (modifier is UnitModifierDamageInput)
        {
            UnitModifierDamageInput unitModifierDamageInput = modifier as UnitModifierDamageInput;
            _damageModifierSpell *= unitModifierDamageInput.InputDamageModifierSpell;
            _damageModifierNonSpell *= unitModifierDamageInput.InputDamageModifierNonSpell;
            _damageModifierProjectiles *= unitModifierDamageInput.InputDamageModifierProjectiles;
            _damageModifierSpikes *= unitModifierDamageInput.InputDamageModifierSpikes;
        }
    }

    private void OnModifierRemoved(UnitModifierBase modifier)
    {
        if (modifier is UnitModifierDamageInput)
        {
            UnitModifierDamageInput unitModifierDamageInput = modifier as UnitModifierDamageInput;
            _damageModifierSpell /= unitModifierDamageInput.InputDamageModifierSpell;
            _damageModifierNonSpell /= unitModifierDamageInput.InputDamageModifierNonSpell;
            _damageModifierProjectiles /= unitModifierDamageInput.InputDamageModifierProjectiles;
            _damageModifierSpikes /= unitModifierDamageInput.InputDamageModifierSpikes;
        }
    }

    /// <summary>
    /// Subscribes to modifier events before any hit arrives. A gilded start goes through
    /// SetGilded(true), which plays no break effects.
    /// </summary>
    protected virtual void Awake()
    {
        if (_modifierController != null)
        {
            _modifierController.OnModifierSelfAppliedEvent += OnModifierApplied;
            _modifierController.OnModifierSelfRemovedEvent += OnModifierRemoved;
        }

        if(_startGilded)
            SetGilded(true);
    }

    /// <summary>
    /// Unsubscribes so the controller no longer calls into a destroyed receiver.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (_modifierController != null)
        {
            _modifierController.OnModifierSelfAppliedEvent -= OnModifierApplied;
            _modifierController.OnModifierSelfRemovedEvent -= OnModifierRemoved;
        }
    }
}
