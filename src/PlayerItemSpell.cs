/*
 * ScriptableObject spell item that gates casts on a cooldown timer and a mana cost, then on the
 * action charges mana debt, gold and glands, spawns an optional effect prefab and restarts the
 * cooldown. Subclasses override ValidateCanRun and DoAction and call the base versions first, so
 * the cost checks, charges and cooldown stamp still apply. The cooldown timestamp lives on the
 * asset instance and is reset to zero in OnEnable.
 */
using System;
using MoonscarsUI;
using UnityEngine;

[CreateAssetMenu(fileName = "Item_ActiveNew", menuName = "Player Items/Spells/Base Spell")]
public class PlayerItemSpell : PlayerItemBaseSO
{
    #region Fields

    [Header("Item-Spell")]
    [SerializeField] private bool _isBuff;

    [SerializeField] protected int _shopCost = 100;

    [SerializeField] private PlayerItemSpell _spellToReplace;

    [SerializeField] protected int _cooldownPointsTotal = 1000;
    [SerializeField] protected float _cooldownTime = 3f;

    [SerializeField] protected int    _spellAnimID;
    [SerializeField] protected int    _upgradeLevel;
    [SerializeField] protected string _spellAnimSoundID;

    [Header("Spawn prefab")]
    [SerializeField] protected Transform _onActionSpawnPrefab;
    [SerializeField] protected bool      _prefabSpawnLocalToPlayer;
    [SerializeField] protected bool      _spawnFromBehaviourRaycastPosition;
    [SerializeField] protected bool      _prefabSpawnIgnoreFlip;

    [Header("Camera Shake")]
    [SerializeField] protected bool                  _useCameraShake;
    [SerializeField] protected CameraShakeProperties _cameraShake;

    private float _lastTimeUsed;

    #endregion

    #region Properties

    public bool IsBuff => _isBuff;
    public int ShopCost => _shopCost;

    public PlayerItemSpell SpellToReplace => _spellToReplace;

    /// <summary>
    /// The comparison is strict and starts from zero, so with a 3 s cooldown a freshly enabled
    /// spell is ready only once Time.time passes 3.
    /// </summary>
    public bool IsCooldownTimeReady => Time.time > _lastTimeUsed + _cooldownTime;

    /// <summary>
    /// Runs from 0 at the cast to 1 when the cooldown ends, clamped; last use at 10 with a 3 s
    /// cooldown gives 0.5 at time 11.5.
    /// </summary>
    public float CooldownTime01 => Mathf.InverseLerp(_lastTimeUsed, _lastTimeUsed + _cooldownTime, Time.time);

    public int  CooldownPointsTotal  => _cooldownPointsTotal;
    public int  SpellAnimationID     => _spellAnimID;
    public int  UpgradeLevel         => _upgradeLevel;
    public string  SpellAnimationSoundID => _spellAnimSoundID;

    #endregion

    #region Public access methods
    
    public virtual bool ValidateCostAvailable()
    {
        PlayerPawn player = Singleton<SceneController>.Instance.Player.PlayerPawn;
        // The base cost is scaled by the buff or spell cost modifier and rounded, e.g. 1000 points
        // at 0.75 costs 750.
        int totalCost = Mathf.RoundToInt(_cooldownPointsTotal * (_isBuff ? player.PlayerModifierController.BuffCostModifier : player.PlayerModifierController.SpellCostModifier));
        // Affordable when mana minus debt covers the cost, or whenever mana is at its available
        // maximum with no debt, whatever the cost.
        return PlayerInventory.Mana - PlayerInventory.ManaDebt >= totalCost || (PlayerInventory.Mana == PlayerInventory.ManaMaxAvailable && PlayerInventory.ManaDebt == 0);
    }

    public virtual bool ValidateCanRun()
    {
        return IsCooldownTimeReady && ValidateCostAvailable();
    }

    public void StartAnimation(PlayerPawn player)
    {
        player.CastSpellAnimation(this);
    }
    #endregion

    public virtual void AnimationStarted(PlayerPawn player)
    {
        if (_useCameraShake)
        {
            _cameraShake.Apply(player.IsFlipX);
        }
    }
    public virtual void DoAction(PlayerPawn player)
    {
        // Debt is skipped only when the random roll falls below the return chance, so a chance of
        // 0.25 waives the cost in about a quarter of casts.
        if (!(UnityEngine.Random.Range(0f, 1f) < player.PlayerModifierController.SpellIchorDebtReturnChance))
        {
            PlayerInventory.AddManaDebt(
                Mathf.RoundToInt(_cooldownPointsTotal * (_isBuff ? player.PlayerModifierController.BuffCostModifier : player.PlayerModifierController.SpellCostModifier)));
        }

        // Gold and gland charges are clamped to what the player holds, so they never remove more
        // than is there.
        int goldCost = player.PlayerModifierController.SpellCostBP;
        if (goldCost > 0)
        {
            PlayerInventory.RemoveGoldCurrentInstance(Mathf.Min(PlayerInventory.GoldCurrent, goldCost));
        }
        int glandCost = player.PlayerModifierController.SpellCostGlands;
        if (glandCost > 0)
        {
            PlayerInventory.RemoveGland(Mathf.Min(PlayerInventory.GlandsCurrent, glandCost));
        }

        if (_onActionSpawnPrefab != null)
        {
            if (_prefabSpawnLocalToPlayer)
            {
                player.EffectsSpawner.SpawnEffectLocal(_onActionSpawnPrefab, _spawnFromBehaviourRaycastPosition, float.MaxValue);
            }
            else
            {
                player.EffectsSpawner.SpawnEffect(
                    _onActionSpawnPrefab,
                    _spawnFromBehaviourRaycastPosition,
                    _prefabSpawnIgnoreFlip,
                    float.MaxValue);
            }
        }

        // The cooldown restarts only after all charges and spawns.
        _lastTimeUsed = Time.time;
    }
    /// <summary>
    /// Used for units other than the player: only the prefab spawn runs, with no costs and no
    /// cooldown stamp.
    /// </summary>
    public virtual void DoActionGenericUnit(UnitPawn unit)
    {
        if (_onActionSpawnPrefab != null)
        {
            if (_prefabSpawnLocalToPlayer)
            {
                unit.EffectsSpawner.SpawnEffectLocal(_onActionSpawnPrefab, _spawnFromBehaviourRaycastPosition, float.MaxValue);
            }
            else
            {
                unit.EffectsSpawner.SpawnEffect(_onActionSpawnPrefab, _spawnFromBehaviourRaycastPosition, _prefabSpawnIgnoreFlip, float.MaxValue);
            }
        }
    }

    protected virtual void OnCooldownRefilled()
    {
        // Trigger once time is refilled after expending it. 
    }

    protected virtual void OnCooldownEmptied()
    {
    }

    private void OnEnable()
    {
        // Resets the cooldown whenever the asset is enabled, so a value from an earlier session
        // does not carry over.
        _lastTimeUsed = 0f;
    }
}
