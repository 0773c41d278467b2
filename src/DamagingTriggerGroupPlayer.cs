/*
 * Extends the damage group for the player: it adds a collectible-based damage bonus on top of the
 * modifier multiplier, turns hits reported by each registered DamagingTriggerPlayer into mana
 * through PlayerInventory, and raises events for killing blows and special-attack hits. Extra
 * modifier types scale on-hit mana, swap the light charged attack's push force, or let chosen
 * attacks hit projectiles. Awake records the light charged trigger's default push so an override
 * can be undone, and Start seeds the collectible bonus from the active save and follows its
 * changes until OnDestroy.
 */
using System;
using UnityEngine;

public class DamagingTriggerGroupPlayer : DamagingTriggerGroup {
    [SerializeField]
    private UnitModifierBase _parryStunModifier;

    [Header("Amulets")]
    [SerializeField]
    private DamagingTriggerPlayer _lightChargedDamagingTrigger;

    [SerializeField]
    private DamagingTriggerPlayer[] _attacksToDamageProjectiles;

    /// <summary>
    /// Derived from the collectible count, not from modifiers; see
    /// OnCollectiblesDamageBonusAmountChanged.
    /// </summary>
    private float _collectibleDamageBonus = 1f;

    private float _onHitManaMultiplier = 1f;

    private Vector2 _lightChargedDefaultPushForce;

    public event Action OnSpecialAttackHit;

    public event Action OnDealtKillingBlow;

    public event Action OnParryHitWindow;

    /// <summary>
    /// Example: collectible bonus 1.2 and modifier multiplier 1.5 give 1.8.
    /// </summary>
    public override float OutputDamageModifier => _collectibleDamageBonus * base.OutputDamageModifier;

    /// <summary>
    /// Modifier-only value, leaving the collectible bonus out.
    /// </summary>
    public float OutputDamageModifierWithoutCollectibleBonuses => base.OutputDamageModifier;

    /// <summary>
    /// Casts to DamagingTriggerPlayer so each hit the trigger lands reaches OnPlayerHitEnemy.
    /// </summary>
    public override void RegisterDamagingTrigger(DamagingTrigger damagingTrigger) {
        base.RegisterDamagingTrigger(damagingTrigger);
        (damagingTrigger as DamagingTriggerPlayer).OnHitSomething += OnPlayerHitEnemy;
    }

    public override void UnregisterDamagingTrigger(DamagingTrigger damagingTrigger) {
        base.UnregisterDamagingTrigger(damagingTrigger);
        (damagingTrigger as DamagingTriggerPlayer).OnHitSomething -= OnPlayerHitEnemy;
    }

    /// <summary>
    /// Multiplies into the same value mana modifiers scale, so it persists when they are removed.
    /// </summary>
    public void ApplyOnHitManaBonus(float bonus) {
        _onHitManaMultiplier *= bonus;
    }

    private void OnPlayerHitEnemy(DamagingTrigger source, DamageReceiver receiver, int finalDamage, bool wasKillingBlow) {
        DamagingTriggerPlayer damagingTriggerPlayer = source as DamagingTriggerPlayer;
        if (!receiver.DoNotRewardMana) {
            // Mana is the trigger's reward times the pawn's on-hit multiplier (1 with no pawn),
            // the group multiplier, the reinforcement bonus, (1 + upgrades times the per-upgrade
            // bonus) and the receiver's multiplier, rounded. Example: 50 × 1 × 1 × 1 × (1 + 2×0.1)
            // × 1 = 60.
            PlayerInventory.ModifyMana(Mathf.RoundToInt((float)damagingTriggerPlayer.ManaPointsReward * ((receiver.UnitPawn != null) ? receiver.UnitPawn.ModifierController.OnHitManaMultiplier : 1f) * _onHitManaMultiplier * PlayerInventory.ReinforcementBonusIchor * (1f + (float)PlayerInventory.ManaUpgradesApplied * AssetDatabaseSO.Instance.CloningSystemSettings.CollectibleBonusIchor) * receiver.ManaRewardMultiplier), true);
            if (receiver.ShouldShakeManabarOnBeingHit) {
                Singleton<MoonscarsUI.ScreenUIController>.Instance.ShakeManaBar(true);
            }
        }

        if (wasKillingBlow) {
            UnitPawn unitPawn = receiver.UnitPawn;
            if (unitPawn != null) {
                // Adds the victim's death reward, scaled like on-hit mana but by its on-death
                // multiplier and without ManaRewardMultiplier; pawn-less receivers give no death
                // mana, yet the event still fires.
                PlayerInventory.ModifyMana(Mathf.RoundToInt((float)unitPawn.ManaRewardOnDeath * unitPawn.ModifierController.OnDeathManaMultiplier * PlayerInventory.ReinforcementBonusIchor * (1f + (float)PlayerInventory.ManaUpgradesApplied * AssetDatabaseSO.Instance.CloningSystemSettings.CollectibleBonusIchor)), true);
            }

            this.OnDealtKillingBlow?.Invoke();
        }

        if (damagingTriggerPlayer.IsSpecialAttack) {
            this.OnSpecialAttackHit?.Invoke();
        }
    }

    private void OnPlayerHitParryWindow(DamageReceiver sender) {
        sender.UnitPawn.ModifierController.RegisterModifierSelf(_parryStunModifier);
        this.OnParryHitWindow?.Invoke();
    }

    /// <summary>
    /// Base branches run first; the player-specific types below each return after handling.
    /// </summary>
    protected override void OnModifierApplied(UnitModifierBase modifier) {
        base.OnModifierApplied(modifier);
        if (modifier is UnitModifierManaHitMultiplier) {
            UnitModifierManaHitMultiplier unitModifierManaHitMultiplier = modifier as UnitModifierManaHitMultiplier;
            _onHitManaMultiplier *= unitModifierManaHitMultiplier.ManaHitMultiplier;
            return;
        }

        if (modifier is UnitModifierPlayerAttackPushForceOverride) {
            UnitModifierPlayerAttackPushForceOverride unitModifierPlayerAttackPushForceOverride = modifier as UnitModifierPlayerAttackPushForceOverride;
            // Removal restores the push saved in Awake rather than reversing this call.
            _lightChargedDamagingTrigger.OverridePushForce(unitModifierPlayerAttackPushForceOverride.PushForce);
            return;
        }

        if (!(modifier is UnitModifierPlayerDamageProjectiles)) {
            return;
        }

        for (int i = 0; i < _attacksToDamageProjectiles.Length; i++) {
            // Each listed attack gains the projectile layer; removal takes it away again.
            _attacksToDamageProjectiles[i].EnableDamageLayer(EDamageReceiverLayer.Projectiles);
        }
    }

    protected override void OnModifierRemoved(UnitModifierBase modifier) {
        base.OnModifierRemoved(modifier);
        if (modifier is UnitModifierManaHitMultiplier) {
            UnitModifierManaHitMultiplier unitModifierManaHitMultiplier = modifier as UnitModifierManaHitMultiplier;
            _onHitManaMultiplier /= unitModifierManaHitMultiplier.ManaHitMultiplier;
            return;
        }

        if (modifier is UnitModifierPlayerAttackPushForceOverride) {
            _lightChargedDamagingTrigger.OverridePushForce(_lightChargedDefaultPushForce);
            return;
        }

        if (!(modifier is UnitModifierPlayerDamageProjectiles)) {
            return;
        }

        for (int i = 0; i < _attacksToDamageProjectiles.Length; i++) {
            _attacksToDamageProjectiles[i].DisableDamageLayer(EDamageReceiverLayer.Projectiles);
        }
    }

    private void OnCollectiblesDamageBonusAmountChanged(int count) {
        // Linear in the count, for example a per-collectible bonus of 0.05 and 4 collectibles give
        // 1.2.
        _collectibleDamageBonus = 1f + AssetDatabaseSO.Instance.CloningSystemSettings.CollectibleBonusDamage * (float)count;
    }

    protected override void Awake() {
        base.Awake();
        // Saved so removing a push-force override can restore the original value.
        _lightChargedDefaultPushForce = _lightChargedDamagingTrigger.Properties.PushForce;
    }

    private void Start() {
        // Seeds the bonus from the saved count before subscribing, so it is correct even if no
        // change event ever fires.
        _collectibleDamageBonus = 1f + AssetDatabaseSO.Instance.CloningSystemSettings.CollectibleBonusDamage * (float)SaveSystem.SavesHandler.ActiveSave.PlayerData.CollectiblesFoundCountDamage;
        SaveSystem.SavesHandler.ActiveSave.PlayerData.OnCollectibleDamageBonusCountChanged += OnCollectiblesDamageBonusAmountChanged;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        SaveSystem.SavesHandler.ActiveSave.PlayerData.OnCollectibleDamageBonusCountChanged -= OnCollectiblesDamageBonusAmountChanged;
    }
}
