/*
 * Routes gameplay events to the achievement assets that track them. Awake takes the type-grouped
 * dictionary from the settings asset. Start waits until the achievements controller reports its
 * data ready, then refreshes each achievement, listens for their completion, and subscribes to
 * save-data, inventory and scene events. Each handler looks up achievements by exact type and
 * forwards the event, casting to that type. OnDisable removes the subscriptions and resets the
 * controller instance.
 */
using static Constants.Progression;
using SaveSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsManager : Singleton<AchievementsManager>
{
    private AchievementSettingsSO _achievementSettingsSO;
    /// <summary>
    /// Stays null until Start has finished waiting for controller data; OnDisable checks for that.
    /// </summary>
    private AchievementBase[] _allAchievements;
    private Dictionary<Type, List<AchievementBase>> _achievementsDictionary;

    /// <summary>
    /// Can be null; UploadStats and ResetAchievements then do nothing, and Start exits without
    /// subscribing to anything.
    /// </summary>
    private AchievementsControllerBase _achievementsController;

    /// <summary>
    /// Kept so that OnDisable unsubscribes from the same save Start subscribed to, even if the
    /// active save has changed since.
    /// </summary>
    SaveData _activeSave;

    [ContextMenu("Upload Stats")]
    public void UploadStats()
    {
        if (_achievementsController == null)
        {
            return;
        }
        _achievementsController.UploadStats();
    }

    [ContextMenu("Reset Achievements")]
    public void ResetAchievements()
    {
        if (_achievementsController == null)
        {
            return;
        }
        _achievementsController.ResetAchievements();
        // Pushes the reset state out through the controller right away.
        UploadStats();
    }

    #region Achievement Methods
    
    /// <summary>
    /// Deaths that happen while game input is disabled are not counted. Each death feeds both the
    /// damage-source achievements and the kills-in-time achievements.
    /// </summary>
    public void EnemyDied(AchievementEnemyDeathBySource.EDamageType damageType)
    {
        if (!PlayerInputFacade.Instance.GameInputEnabled)
        {
            return;
        }

        List<AchievementBase> list = GetAchievementsOfType<AchievementEnemyDeathBySource>();
        for (int i = 0; i < list.Count; i++)
        {
            ((AchievementEnemyDeathBySource)list[i]).EnemyDied(damageType);
        }

        list = GetAchievementsOfType<AchievementKillsInTime>();
        for (int i = 0; i < list.Count; i++)
        {
            ((AchievementKillsInTime)list[i]).EnemyDied();
        }
    }

    public void PlayerParried()
    {
        var achievements = GetAchievementsOfType<AchievementParry>();
        for (int i = 0; i < achievements.Count; i++)
        {
            ((AchievementParry)achievements[i]).IncrementProgress(1);
        }
    }

    /// <summary>
    /// The unit argument is unused; every stun counts as one step.
    /// </summary>
    public void UnitStunned(UnitPawn unit)
    {
        var achievements = GetAchievementsOfType<AchievementEnemiesStunned>();
        for (int i = 0; i < achievements.Count; i++)
        {
            ((AchievementEnemiesStunned)achievements[i]).IncrementProgress(1);
        }
    }

    #endregion //Achievement Methods


    #region Private methods
    /// <summary>
    /// Looks up by exact typeof(T), so achievements of subclasses of T are not returned. When none
    /// are configured it returns a new empty list, so callers can loop without a null check. Relies
    /// on _achievementsDictionary having been set in Awake.
    /// </summary>
    private List<AchievementBase> GetAchievementsOfType<T>() where T : AchievementBase
    {
        if (!_achievementsDictionary.TryGetValue(typeof(T), out List<AchievementBase> list)) { return new List<AchievementBase>(); }
        return list;
    }

    /// <summary>
    /// Adds one progress step to achievements that need no data from the event.
    /// </summary>
    private void IncrementProgressForAchievements<T>()  where T : AchievementBase
    {
        var achievements = GetAchievementsOfType<T>();
        for (int i = 0; i < achievements.Count; i++)
        {
            achievements[i].IncrementProgress(1);
        }
    }

    /// <summary>
    /// prevState is ignored; each change adds one step to either the enabled or the disabled
    /// achievement type.
    /// </summary>
    void OnMoonhungerStateChanged(bool prevState, bool newState)
    {
        if (newState)
        {
            IncrementProgressForAchievements<AchievementMoonhungerEnabled>();
        }
        else
        {
            IncrementProgressForAchievements<AchievementMoonhungerDisabled>();
        }
    }

    void OnNewWeaponDiscovered(Constants.PlayerRelated.EPlayerWeaponType weaponType)
    {
        var achievements = GetAchievementsOfType<AchievementWeaponDiscovered>();
        for (int i = 0; i < achievements.Count; i++)
        {
            ((AchievementWeaponDiscovered)achievements[i]).WeaponDiscovered(weaponType);
        }
    }

    void OnInventoryItemPicked(PlayerItemBaseSO item)
    {
        var achievements = GetAchievementsOfType<AchievementItemAcquired>();
        for (int i = 0; i < achievements.Count; i++)
        {
            ((AchievementItemAcquired)achievements[i]).ItemAcquired(item);
        }
    }

    /// <summary>
    /// The three upgrade handlers differ only in the upgrade type they pass. Each
    /// AchievementUpgrade ignores types other than its own target.
    /// </summary>
    void OnUpgradeDamage(int newLevel)
    {
        var achievements = GetAchievementsOfType<AchievementUpgrade>();
        for (int i = 0; i < achievements.Count; i++)
        {
            ((AchievementUpgrade)achievements[i]).UpgradePicked(EPlayerUpgradeTypes.Damage, newLevel);
        }
    }

    void OnUpgradeHealth(int newLevel)
    {
        var achievements = GetAchievementsOfType<AchievementUpgrade>();
        for (int i = 0; i < achievements.Count; i++)
        {
            ((AchievementUpgrade)achievements[i]).UpgradePicked(EPlayerUpgradeTypes.Health, newLevel);
        }
    }

    void OnUpgradeMana(int newLevel)
    {
        var achievements = GetAchievementsOfType<AchievementUpgrade>();
        for (int i = 0; i < achievements.Count; i++)
        {
            ((AchievementUpgrade)achievements[i]).UpgradePicked(EPlayerUpgradeTypes.Mana, newLevel);
        }
    }

    /// <summary>
    /// Neither the amulet nor the slot is passed on; AchievementAmuletSlotsFull does its own check.
    /// </summary>
    void OnAmuletEquipped(PlayerItemAmulet amulet, int slot)
    {
        var achievements = GetAchievementsOfType<AchievementAmuletSlotsFull>();
        for (int i = 0; i < achievements.Count; i++)
        {
            ((AchievementAmuletSlotsFull)achievements[i]).AmuletEquipped();
        }
    }

    /// <summary>
    /// Recounts every achievement each time one completes.
    /// </summary>
    void OnAchievementCompleted(AchievementBase achievement)
    {
        int total = _allAchievements.Length;

        int completed = 0;
        for (int i = 0; i < _allAchievements.Length; i++)
        {
            if (_allAchievements[i].Completed)
            {
                completed++;
            }
        }

        // With 10 achievements configured, reaching 9 completed triggers completion of the
        // AchievementAllAchievements assets.
        if (completed >= total - 1)
        {
            //Only the AchievementAllAchievements remains
            Debug.Log("Completing last achievement");
            var achievements = GetAchievementsOfType<AchievementAllAchievements>();
            for (int i = 0; i < achievements.Count; i++)
            {
                achievements[i].CompleteAchievement();
            }
        }
    }

    /// <summary>
    /// The player argument is unused; each death adds one step.
    /// </summary>
    void OnPlayerDeath(PlayerController player)
    {
        var achievements = GetAchievementsOfType<AchievementPlayerDeaths>();
        for (int i = 0; i < achievements.Count; i++)
        {
            achievements[i].IncrementProgress(1);
        }
    }

    /// <summary>
    /// Passes both the old and the new gland count so AchievementCurrencySpent can judge from the
    /// pair whether currency was spent.
    /// </summary>
    void OnGlandsChanged(int previous, int current)
    {
        var achievements = GetAchievementsOfType<AchievementCurrencySpent>();
        for (int i = 0; i < achievements.Count; i++)
        {
            ((AchievementCurrencySpent)achievements[i]).CurrencyChanged(ECurrencyType.Gland, previous, current);
        }
    }
    #endregion //Private methods


    /// <summary>
    /// From here on the type dictionary is usable, but _allAchievements is only filled once Start
    /// has finished waiting.
    /// </summary>
    void Awake()
    {
        RegisterSingleton(this);

        _achievementSettingsSO = AssetDatabaseSO.Instance.AchievementSettings;
        _achievementsDictionary = _achievementSettingsSO.AchievementsDict;

        _achievementsController = AchievementsControllerBase.Instance;
    }

    /// <summary>
    /// Polls every frame until the controller's data is initialized, so RefreshData runs only after
    /// that point. Events on the subscribed sources that fire before then reach no handler here.
    /// </summary>
    IEnumerator Start()
    {
        if (_achievementsController == null)
        {
            yield break;
        }

        while (!_achievementsController.AchievementDataInitialized) { yield return null; }
        Debug.Log("Achievements data initalized. Updating local data");

        // AchievementsArray returns a copy, so the array belongs to this manager while its
        // elements are still the shared asset instances.
        _allAchievements = _achievementSettingsSO.AchievementsArray;
        for (int i = 0; i < _allAchievements.Length; i++)
        {
            _allAchievements[i].RefreshData();
            _allAchievements[i].OnAchievementCompleted += OnAchievementCompleted;
        }

        _activeSave = SavesHandler.ActiveSave;
        _activeSave.WorldData.OnMoonhungerStateChanged += OnMoonhungerStateChanged;
        _activeSave.PlayerData.OnNewWeaponDiscovered += OnNewWeaponDiscovered;
        PlayerInventory.OnItemPicked += OnInventoryItemPicked;
        _activeSave.PlayerData.OnCollectibleDamageBonusCountChanged += OnUpgradeDamage;
        _activeSave.PlayerData.OnCollectibleHealthBonusCountChanged += OnUpgradeHealth;
        PlayerInventory.OnManaUpgradePicked += OnUpgradeMana;
        PlayerInventory.OnAmuletEquipped += OnAmuletEquipped;
        SceneController.Instance.OnPlayerDeathCallback += OnPlayerDeath;
        PlayerInventory.OnGlandsCurrentChanged += OnGlandsChanged;

    }

    void OnDisable()
    {
        // Both guards are needed because Start may have returned early or still be waiting, which
        // leaves these fields null.
        if (_allAchievements != null)
        {

            for (int i = 0; i < _allAchievements.Length; i++)
            {
                _allAchievements[i].OnAchievementCompleted -= OnAchievementCompleted;
            }
        }

        if(_activeSave != null)
        {
            _activeSave.WorldData.OnMoonhungerStateChanged -= OnMoonhungerStateChanged;
            _activeSave.PlayerData.OnNewWeaponDiscovered -= OnNewWeaponDiscovered;
            _activeSave.PlayerData.OnCollectibleDamageBonusCountChanged -= OnUpgradeDamage;
            _activeSave.PlayerData.OnCollectibleHealthBonusCountChanged -= OnUpgradeHealth;
        }
        // The static events are unsubscribed unconditionally; in C#, removing a handler that was
        // never added has no effect.
        PlayerInventory.OnItemPicked -= OnInventoryItemPicked;
        PlayerInventory.OnManaUpgradePicked -= OnUpgradeMana;
        PlayerInventory.OnAmuletEquipped -= OnAmuletEquipped;

        SceneController.Instance.OnPlayerDeathCallback -= OnPlayerDeath;
        PlayerInventory.OnGlandsCurrentChanged -= OnGlandsChanged;

        // Clears the controller's singleton instance as well.
        AchievementsControllerBase.ResetInstance();
    }

    void OnDestroy()
    {
        // Removes this manager's own singleton registration.
        ResetInstance();
    }

}
