/*
 * Player health entity whose maximum is rebuilt from the base value captured in Awake, flat
 * bonuses, max-HP collectibles in the active save, and a multiplier. Start recomputes the maximum,
 * restores missing HP from the save, then subscribes to collectible and modifier changes;
 * OnDestroy unsubscribes. Each recompute keeps the HP ratio and raises OnNewPlayerHealthSetup with
 * the scaled and unscaled maxima.
 */
using System;
using UnityEngine;

public class HealthEntityPlayer : HealthEntity
{
    [Header("Player")]
    [SerializeField] private PlayerModifierController _playerModifierController;

    private int _maxHealthVisible;
    private int _originalMaxHealth;

    private int _maxHealthAdd = 0;
    private float _scMaxHealthMultiplier = 1;

    public event Action<int, int, float> OnNewPlayerHealthSetup; //All HP max available, max going to show, current HP value

    public int MaxHealthVisible => _maxHealthVisible;

    public void SetupPlayerHealth(int maxAvailable, int maxVisible)
    {
        _maxHealthVisible = maxVisible;
        // SetMaxHP keeps the HP ratio, so raising the maximum also raises current HP.
        SetMaxHP(maxAvailable, true);

        OnNewPlayerHealthSetup?.Invoke(maxAvailable, maxVisible, _currentHP);
    }

    public void ApplyScMaxHealthMultiplier(float multiplier)
    {
        // Only updates the factor; the new maximum takes effect at the next recompute, for example
        // on a modifier event.
        _scMaxHealthMultiplier *= multiplier;
    }

    public void RemoveScMaxHealthMultiplier(float multiplier)
    {
        // Dividing by the same factor undoes a matching apply, e.g. ×1.5 then ÷1.5 returns to 1.
        // The bonus methods below also wait for a recompute.
        _scMaxHealthMultiplier /= multiplier;
    }

    public void ApplyMaxHealthBonus(int amount)
    {
        _maxHealthAdd += amount;
    }

    public void RemoveMaxHealthBonus(int amount)
    {
        _maxHealthAdd -= amount;
    }

    private void CalculatePlayerMaxHealth()
    {
        int max = _originalMaxHealth
            + _maxHealthAdd
            + AssetDatabaseSO.Instance.CloningSystemSettings.CollectibleBonusMaxHP * SaveSystem.SavesHandler.ActiveSave.PlayerData.CollectiblesFoundCountMaxHP;

        // Example: base 5 plus bonus 1 plus two collectibles worth 1 each gives 8; a multiplier of
        // 1.5 makes 12 available while 8 stays visible.
        int availableMax = Mathf.RoundToInt(max * _scMaxHealthMultiplier);

        SetupPlayerHealth(availableMax, max);
    }

    private void OnCollectiblesHealthBonusAmountChanged(int count)
    {
        CalculatePlayerMaxHealth();
    }

    private void OnUnitModifierApplied(UnitModifierBase modifier)
    {
        if (modifier is UnitModifierSCMaxHealth ||
            modifier is UnitModifierPlayerMaxHealth)
        {
            CalculatePlayerMaxHealth();
        }
    }

    private void OnUnitModifierRemoved(UnitModifierBase modifier)
    {
        if (modifier is UnitModifierSCMaxHealth ||
            modifier is UnitModifierPlayerMaxHealth)
        {
            CalculatePlayerMaxHealth();
        }
    }

    #region Monobehaviour

    protected override void Awake()
    {
        base.Awake();

        // Captured after base.Awake so later SetMaxHP calls do not feed back into the base value.
        _originalMaxHealth = _maxHP;
    }

    private void Start()
    {
        CalculatePlayerMaxHealth();

        SaveSystem.PlayerInstanceData playerInstance = SaveSystem.SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData();
        // Runs after the recompute, so missing HP is measured from the new maximum. For example, a
        // maximum of 12 with 3 missing sets 9.
        SetHP(MaxHP - playerInstance.CurrentHealthMissing);

        SaveSystem.SavesHandler.ActiveSave.PlayerData.OnCollectibleHealthBonusCountChanged += OnCollectiblesHealthBonusAmountChanged;
        _playerModifierController.OnModifierSelfAppliedEvent += OnUnitModifierApplied;
        _playerModifierController.OnModifierSelfRemovedEvent += OnUnitModifierRemoved;
    }

    private void OnDestroy()
    {
        SaveSystem.SavesHandler.ActiveSave.PlayerData.OnCollectibleHealthBonusCountChanged -= OnCollectiblesHealthBonusAmountChanged;
        _playerModifierController.OnModifierSelfAppliedEvent -= OnUnitModifierApplied;
        _playerModifierController.OnModifierSelfRemovedEvent -= OnUnitModifierRemoved;
    }
    #endregion
}
