/*******************************************************************
* DATE:       2022-04-07
* FILENAME:   SavePoint.cs
* PURPOSE:    Responsible for saving world state (game) or entering/exiting pseudo-corrupted mode.
*********************************************************************/

using MoonscarsUI;
using UnityEngine;
using SaveSystem;
using System.Collections;
using Newtonsoft.Json;

/// <summary>
/// Runs one save point, with a PlayerTrigger on the same object supplying enter, exit and hold
/// events. Using an unlocked point restores the player and saves. Using a locked point unlocks it,
/// either through a sacrifice that creates a clone instance or directly. The sprite, spritesheet
/// animation and loop sound follow the unlock state and whether the player is inside.
/// </summary>
public class SavePoint : MonoBehaviour
{
    [SerializeField] private string _savePointName = "Unnamed Save";
    /// <summary>
    /// When true, unlocking takes the sacrifice path in OnPlayerChoseUnlockThis, and the point
    /// shows _spriteCorrupted while it is still locked.
    /// </summary>
    [SerializeField] private bool _startsCorrupted = true;
    [SerializeField] private ShadingSettingsSO.EShadingChoice _shading;
    /// <summary>
    /// Key for the WorldData unlock state and for the reinforcement bonuses. When it is empty,
    /// DoSave keeps the player's previous SavePointGUID.
    /// </summary>
    [SerializeField] private string _savePointGUID;
    [SerializeField] private bool _isHub;
    
    [SerializeField] private bool _playerCantUnlock;
    [SerializeField] private GameObject _lockedText;

    [SerializeField] private SpritesheetController _spritesheetController;
    [SerializeField] private string _loopSoundID;
    [SerializeField] private Transform _forceGraveSpawnPos;

    [Header("Sprites")]
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private Sprite _spriteRegular;
    [SerializeField] private Sprite _spriteCorrupted;

    [Header("Tutorial")]
    [SerializeField] private bool _tutorialSkillTree;
    [SerializeField] private bool _tutorialHub;
    
    private PlayerTrigger _trigger;
    /// <summary>
    /// Started when the player enters an unlocked point or unlocks one. Kept so it can be stopped
    /// on exit or when the save panel opens.
    /// </summary>
    private ClockStone.AudioObject _loopSound;

    public string SaveGUID => _savePointGUID;
    public string SaveName => _savePointName;
    public Transform ForceGraveSpawnPos => _forceGraveSpawnPos;

    /// <summary>
    /// Writes the controlled player's data (position at this point, fully restored, shading, save
    /// point), resets dead units, saves to disk and respawns units. At most one tutorial branch
    /// then runs; each teleport branch overwrites position and save point with a database entry and
    /// saves again before fading. Otherwise the save panel opens. The "game saved" message shows in
    /// every case.
    /// </summary>
    private void DoSave()
    {
        // Update save with player and enemies data
        PlayerInstanceData allowedData = SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData();
        allowedData.Position = transform.position;
        // Zeroing missing health, missing mana and mana debt stores the player as fully restored.
        allowedData.CurrentHealthMissing = allowedData.CurrentManaMissing = allowedData.CurrentManaDebt = 0;
        allowedData.ShadingType = _shading;
        
        if(!string.IsNullOrEmpty(_savePointGUID)) {
            allowedData.SavePointGUID = _savePointGUID;

            PlayerInventory.LoadReinforcementBonuses(_savePointGUID);
        }

        // Dead-unit state is reset before SaveToDisk so the written file reflects the reset; live
        // units and dead spawners are then restored to match.
        SavesHandler.ActiveSave.ResetUnitsDead();
        SavesHandler.ActiveSave.SaveToDisk();

        Singleton<UnitsHandler>.Instance.RespawnAliveUnits();
        Singleton<UnitsHandler>.Instance.ReactivateSpawnersDead();

        /// Tutorial
        if(_tutorialSkillTree && Singleton<TutorialController>.Instance.CurrentStage.CompareTo(WorldData.ETutorialStage.FirstSkillTreeSaveGiven) <= 0) {
            Singleton<TutorialController>.Instance.SavePointSpellLearnUsed();
            Singleton<ScreenUIController>.Instance.ShowCharacterScreenLearnSpells(isTutorial: true);
        } else if(_tutorialHub && Singleton<TutorialController>.Instance.CurrentStage.CompareTo(WorldData.ETutorialStage.FirstHubSaveSpawned) <= 0) {
            Singleton<TutorialController>.Instance.TriggeredSavePointToHub();

            SavePointsDatabaseSO.SavePointInfo spInfo = AssetDatabaseSO.Instance.SavePointsDatabase.HubSavePointInfo;
            allowedData.Position = spInfo.Position;
            allowedData.CurrentHealthMissing = allowedData.CurrentManaMissing = allowedData.CurrentManaDebt = 0;
            allowedData.SavePointGUID = spInfo.GUID;

            PlayerInventory.LoadReinforcementBonuses(spInfo.GUID);

            // Saved a second time so the file holds the hub entry's position rather than the
            // position written above.
            SavesHandler.ActiveSave.SaveToDisk();

            StartCoroutine(CTeleportToSavePointWithFade(spInfo));
        } else if(_isHub && Singleton<TutorialController>.Instance.CurrentStage == WorldData.ETutorialStage.HubCloneCreated)
        {
            Singleton<TutorialController>.Instance.TriggeredSavePointFromHub();

            SavePointsDatabaseSO.SavePointInfo spInfo = AssetDatabaseSO.Instance.SavePointsDatabase.PostHubTutorialInfo;
            allowedData.Position = spInfo.Position;
            allowedData.CurrentHealthMissing = allowedData.CurrentManaMissing = allowedData.CurrentManaDebt = 0;
            allowedData.SavePointGUID = spInfo.GUID;

            PlayerInventory.LoadReinforcementBonuses(spInfo.GUID);

            SavesHandler.ActiveSave.SaveToDisk();

            StartCoroutine(CTeleportToSavePointWithFade(spInfo));
        }
        else {
            if(_loopSound != null) {
                _loopSound.Stop();
                _loopSound = null;
            }
            ScreenUIController.Instance.ShowSavePointPanel(_savePointGUID);
        }
        ScreenUIController.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.GameSaved);
    }

    private void SaveActiveSave()
    {
        SavesHandler.ActiveSave.SaveToDisk();
    }

    /// <summary>
    /// Locks input, fades to black, and waits out the fade so the teleport happens off screen. It
    /// then teleports, starts a fade-out that waits for loading to stop, and releases the input
    /// lock without waiting for that fade.
    /// </summary>
    private IEnumerator CTeleportToSavePointWithFade(SavePointsDatabaseSO.SavePointInfo savePoint)
    {
        Singleton<PlayerInputFacade>.Instance.RetainLockControls();

        float fadeInDuration = 1f;
        BlackScreenController blackSreen = ScreenUIController.Instance.BlackScreenController;
        blackSreen.FadeIn(fadeInDuration, Color.black);

        yield return new WaitForSeconds(fadeInDuration);

        Singleton<SceneController>.Instance.TeleportPlayerToSavePoint(savePoint);
        blackSreen.FadeOutWhenLoadingStops(1f, null, false, 0.25f);

        Singleton<PlayerInputFacade>.Instance.ReleaseLockControls();
    }

    /// <summary>
    /// Returns at once in the HubInside stage. While a clone is active, it shows _lockedText when
    /// the clone is bound to this point or the point is locked. Otherwise an unlocked point
    /// restores the player and saves, and a locked point enters the unlock flow, possibly after a
    /// first-sacrifice popup.
    /// </summary>
    private void OnPlayerUse(PlayerTrigger trigger, PlayerController player)
    {
        if(Singleton<TutorialController>.Instance.CurrentStage == WorldData.ETutorialStage.HubInside) {
            /// Used at very beginning, dummy, SP inactive
            return;
        }

        bool playingAsOriginal = Singleton<SceneController>.Instance.PlayingAsOriginal;
        SaveData save = SavesHandler.ActiveSave;
        bool isUnlocked = save.WorldData.GetIsSavePointUnlocked(_savePointGUID);

        /// Forbid save or unlock savepoint inside hub when clone present in world
        if(save.PlayerData.PlayerCloneDataActive) {
            if(save.PlayerData.PlayerCloneData.SavePointGUID == _savePointGUID
                || !isUnlocked) {
                Debug.Log("SavePoint::OnPlayerUse() - aborting save, savepoint in use by doppelganger");
                _lockedText.SetActive(true);
                return;
            }
        }

        Singleton<PlayStationActivityManager>.Instance.SavePointUsed();

        if(isUnlocked) {
            // Restores the live player to match the zeroed missing health, mana and debt that
            // DoSave writes.
            player.HealthEntity.TakeHeal(1000F);
            PlayerInventory.RefillMana();
            PlayerInventory.RefillSpellsCooldowns();

            // Cancels a teleport coroutine still running from an earlier save on this point before
            // a new save starts.
            StopAllCoroutines();
            DoSave();
        } else {
            if(_playerCantUnlock) {
                _lockedText.SetActive(true);
            }
            else 
            {
                if(Singleton<TutorialController>.Instance.SavePointShouldShowFirstSacrificePopup) {
                    // Passes OnPlayerChoseUnlockThis to the popup as its callback instead of
                    // unlocking right away.
                    Singleton<ScreenUIController>.Instance.TutorialUIController.ShowPopupFirstSacrifice(OnPlayerChoseUnlockThis);
                
                } else {
                    OnPlayerChoseUnlockThis();
                }
            }
        }
    }

    /// <summary>
    /// Unlocks this point. With _startsCorrupted, the current player data is parked, fully
    /// restored, at the hub clone spawn and bound to the hub save point. A new clone instance is
    /// then placed here, and the scene respawns. Without it, the player data moves to the hub clone
    /// spawn with this point's shading and GUID. The animation and loop sound then start, and the
    /// game is saved.
    /// </summary>
    private void OnPlayerChoseUnlockThis()
    {
        if(_startsCorrupted) {
            SavesHandler.ActiveSave.WorldData.UnlockSavePoint(_savePointGUID);
            // Incremented only on the sacrifice path.
            SavesHandler.ActiveSave.WorldData.DoppelgangerCreationCount++;

            PlayerInstanceData hubControlled = SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData();
            hubControlled.Position = Singleton<SceneController>.Instance.HubCloneSpawnPoint.position;
            hubControlled.CurrentHealthMissing 
                = hubControlled.CurrentManaDebt
                = hubControlled.CurrentManaMissing = 0;
            hubControlled.ShadingType = ShadingSettingsSO.EShadingChoice.Regular;
            hubControlled.SavePointGUID = AssetDatabaseSO.Instance.SavePointsDatabase.HubSavePointInfo.GUID;

            PlayerInstanceData corruptedData = SavesHandler.ActiveSave.PlayerData.CreateAndUseNewCloneInstanceData();
            corruptedData.Position = transform.position;
            corruptedData.ShadingType = _shading;

            if(!string.IsNullOrEmpty(_savePointGUID)) {
                corruptedData.SavePointGUID = _savePointGUID;

                PlayerInventory.LoadReinforcementBonuses(_savePointGUID);
            }

            Singleton<SceneController>.Instance.RespawnAfterSacrifice();
        } else {
            PlayerInstanceData corruptedData = SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData();
            corruptedData.Position = Singleton<SceneController>.Instance.HubCloneSpawnPoint.position;
            corruptedData.CurrentHealthMissing
                = corruptedData.CurrentManaDebt
                = corruptedData.CurrentManaMissing = 0;
            corruptedData.ShadingType = _shading;
            corruptedData.SavePointGUID = _savePointGUID;

            if(!string.IsNullOrEmpty(_savePointGUID)) {
                corruptedData.SavePointGUID = _savePointGUID;
                PlayerInventory.LoadReinforcementBonuses(_savePointGUID);
            }

            SavesHandler.ActiveSave.WorldData.UnlockSavePoint(_savePointGUID);

            ScreenUIController.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.DarkMirrorUnlocked);

            _spritesheetController.enabled = true;
            if(_loopSound == null)
                _loopSound = AudioController.Play(_loopSoundID, transform);

            SavesHandler.ActiveSave.SaveToDisk();

            ScreenUIController.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.GameSaved);
        }
    }

    /// <summary>
    /// Registers this point as the one in the player's zone even when it is locked. The animation
    /// and loop sound start only for an unlocked point that an active clone is not bound to.
    /// </summary>
    private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        Singleton<SceneController>.Instance.SavePointInPlayerZone = this;
        SaveData save = SavesHandler.ActiveSave;
        bool isUnlocked = save.WorldData.GetIsSavePointUnlocked(_savePointGUID);
        if(!isUnlocked)
            return;

        /// Forbid save while clone present in world
        if(save.PlayerData.PlayerCloneDataActive) {
            if(save.PlayerData.PlayerCloneData.SavePointGUID == _savePointGUID
                || !isUnlocked) {
                return;
            }
        }

        _spritesheetController.enabled = true;

        if(_loopSound == null)
            _loopSound = AudioController.Play(_loopSoundID, transform);
    }

    private void OnPlayerExit(PlayerTrigger trigger, PlayerController player)
    {
        Singleton<SceneController>.Instance.SavePointInPlayerZone = null;

        _spritesheetController.enabled = false;

        // Sprite update
        bool isUnlocked = SavesHandler.ActiveSave.WorldData.GetIsSavePointUnlocked(_savePointGUID);
        // Shows the corrupted sprite only for a point that starts corrupted and is still locked;
        // an unlocked corrupted point shows _spriteRegular.
        _spriteRenderer.sprite = _startsCorrupted && !isUnlocked ? _spriteCorrupted : _spriteRegular;

        if(_loopSound != null) {
            _loopSound.Stop();
            _loopSound = null;
        }
    }

    /// <summary>
    /// Needs a PlayerTrigger on the same GameObject; without one, GetComponent returns null and the
    /// subscriptions below throw.
    /// </summary>
    private void Awake()
    {
        _trigger = GetComponent<PlayerTrigger>();

        _trigger.OnHoldPerformed    += OnPlayerUse;
        _trigger.OnPlayerEnter      += OnPlayerEnter;
        _trigger.OnPlayerExit       += OnPlayerExit;
    }

    private void OnDestroy()
    {
        _trigger.OnHoldPerformed    -= OnPlayerUse;
        _trigger.OnPlayerEnter      -= OnPlayerEnter;
        _trigger.OnPlayerExit       -= OnPlayerExit;
    }

    /// <summary>
    /// Sets the sprite from the saved unlock state each time the object is enabled; OnPlayerExit is
    /// the only other place that updates it.
    /// </summary>
    private void OnEnable()
    {
        // Sprite update
        bool isUnlocked = SavesHandler.ActiveSave.WorldData.GetIsSavePointUnlocked(_savePointGUID);
        _spriteRenderer.sprite = _startsCorrupted && !isUnlocked ? _spriteCorrupted : _spriteRegular;
    }
}
