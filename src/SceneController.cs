/*
 * Keeps the player alive in the gameplay scene: it spawns the player from save data, and handles
 * death, cloning, the sacrifice respawn, teleports to save points and leaving to the main menu.
 * Awake subscribes to the death and jump-down messages and to the clone-weapon event, and Start
 * reads the active save and does the first RespawnPlayer. A death message starts
 * CPlayerDeathRoutine, which fades to black, unloads functional scenes, may leave a grave, resets
 * bravery and respawns. State is shared through the single _playerController, which the spawn
 * methods replace and the coroutines read again after their waits. Three retain counters let
 * several callers stack pause, save and interaction restrictions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ScriptedEvents;
using UnityEngine;
using UnityEngine.SceneManagement;
using MoonscarsUI;



public class SceneController : Singleton<SceneController>
{
    [SerializeField] private Transform _playerDefaultSpawnPos;
    [SerializeField] private ShadingSettingsSO.EShadingChoice _spawnShading;
    /// <summary>
    /// An empty array passes GetFlagsForFirstMoonhungerValidated. Otherwise one flag that reads
    /// true is enough.
    /// </summary>
    [SerializeField, Tooltip("OR relationship between them"), GlobalFlag] string[] _flagsRequiredForMoonhunger;
    
    [Header("Cloning")]
    [SerializeField] private Transform _hubOriginalCloningPoint;
    /// <summary>
    /// SpawnNewClone uses this point plus the save point teleport offset. CCloneOriginal also
    /// writes it into the original's saved position.
    /// </summary>
    [SerializeField] private Transform _hubCloneSpawnPoint;
    /// <summary>
    /// Run by AbsorbClone only when DoppelgangerCreationCount is exactly 1.
    /// </summary>
    [SerializeField, Header("Miscellaneous")] private EventTreeSO _eventOnFirstDoppelgangerDeath;

    [Header("DEBUG")]
    [SerializeField] private bool _debugDoNotSaveOnQuit;

    /// <summary>
    /// Seconds between breaking amulets on death and the start of the fade to black.
    /// </summary>
    [SerializeField, Range(0, 2)] private float _playerDeathRespawnDelay = 1f;
    /// <summary>
    /// Seconds between destroying the original and spawning the new clone in CCloneOriginal.
    /// </summary>
    [SerializeField] private float _cloneSpawnInterval = 2f;

    [SerializeField] private string[] _hubCloningRoomDoorsID;

    /// <summary>
    /// The current player instance. RespawnPlayer and SpawnNewClone replace it, so a coroutine that
    /// reads it after a wait may get a newer instance than the one it started with.
    /// </summary>
    private PlayerController _playerController;

    
    /// <summary>
    /// Set from the save in Start, and copied into IsOriginal on every RespawnPlayer.
    /// </summary>
    private bool _playingAsOriginal = true;
    private bool _cloneDeadReturningControl;

    /// <summary>
    /// Counts outstanding RetainPause calls. Only the first retain pauses, and only the release
    /// that brings the count to zero unpauses.
    /// </summary>
    private int _pauseRetainCount = 0;
    /// <summary>
    /// While this is above zero, SaveOnQuit writes nothing.
    /// </summary>
    private int _saveRestrictionRetainCount;
    private int _playerInteractRestrictionRetainCount;

    /// <summary>
    /// Raised at the end of both spawn methods, after the player UI scene has been reloaded.
    /// </summary>
    public event Action<PlayerController> OnPlayerSpawned;
    /// <summary>
    /// Raised with the dying controller right after the death coroutine starts. By then the
    /// coroutine has already run up to its first wait, so amulets are already broken.
    /// </summary>
    public event Action<PlayerController> OnPlayerDeathCallback;
    /// <summary>
    /// Raised only by the sacrifice respawn, after controls are unlocked and the save is written.
    /// </summary>
    public event Action OnPlayerReturnedControl;

    public PlayerController Player => _playerController;
    public bool PlayingAsOriginal => _playingAsOriginal;
    public Transform HubCloneSpawnPoint => _hubCloneSpawnPoint;

    /// <summary>
    /// A count of zero or below reads as unrestricted.
    /// </summary>
    public bool SaveRestricted => _saveRestrictionRetainCount > 0;
    public bool PlayerInteractRestricted => _playerInteractRestrictionRetainCount > 0;

    // Saves
    public SavePoint SavePointInPlayerZone { get; set; }

    public bool DEBUG_IsSaveOnQuitDisabled => _debugDoNotSaveOnQuit;

    /// <summary>
    /// Flips the debug flag that SaveOnQuit checks and returns the new value.
    /// </summary>
    public bool DEBUG_ToggleSaveOnQuitDisable()
    {
        _debugDoNotSaveOnQuit = !_debugDoNotSaveOnQuit;
        return _debugDoNotSaveOnQuit;
    }

    /// <summary>
    /// Saves while the player object still exists. The single-mode LoadScene then replaces the
    /// loaded scenes, which runs OnDestroy here.
    /// </summary>
    public void GoToMainMenu()
    {
        PlayerGravesController.Instance.DisableGraveSounds();
        SaveOnQuit();
        SceneManager.LoadScene("MainMenu");
    }

    public void GoToMainMenuCredits()
    {
        // Sets the menu's show-credits flag first, so it is in place when the menu scene loads.
        MoonscarsUI.MainMenu.MainMenuController.SetShowCreditsOnAwake();
        GoToMainMenu();
    }

    /// <summary>
    /// Unloads the ScreenUI scene if it is loaded and loads a new copy additively. Both spawn
    /// methods call this after creating the player.
    /// </summary>
    public void RestartPlayerUI()
    {
        Scene sceneUI = SceneManager.GetSceneByName("ScreenUI");
        if(sceneUI.IsValid()) SceneManager.UnloadSceneAsync(sceneUI);
        SceneManager.LoadScene("ScreenUI", LoadSceneMode.Additive);
    }

    public void DoTemporaryPlayerInvulAfterBossKilled()
    {
        // With no player there is nothing to protect, so no coroutine starts.
        if(_playerController == null) return;
        StartCoroutine(CDoTemporaryPlayerInvulAfterBossKilled());
    }

    private IEnumerator CDoTemporaryPlayerInvulAfterBossKilled()
    {
        // Keeps a local reference so the release goes to the same instance that was retained, even
        // if _playerController is replaced within the 5 seconds. The null check skips an instance
        // that has been destroyed.
        var player = _playerController;
        player.HealthEntity.IgnoreDamageRetain();
        yield return new WaitForSeconds(5f);
        if(player != null) player.HealthEntity.IgnoreDamageRelease();
    }

    /// <summary>
    /// Builds the player from the controlled instance's save data. A saved position of exactly zero
    /// means no saved position, so the player uses the default spawn point and the inspector
    /// shading. Otherwise a death spawn uses the teleport position of the saved save point, or the
    /// saved position if the database doesn't know that GUID. Any other spawn uses the saved
    /// position.
    /// </summary>
    public void RespawnPlayer(bool firstSpawn, bool isDeath)
    {
        PlayerInventory.RefillMana();
        PlayerInventory.RefillSpellsCooldowns();

        // The old instance is destroyed at the end of the frame, but the new one is created and
        // assigned at once.
        if(_playerController != null) Destroy(_playerController.gameObject);

        var saveData = SaveSystem.SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData();
        Vector3 playerPos;
        ShadingSettingsSO.EShadingChoice shading;
        if(saveData.Position == Vector2.zero)
        {
            playerPos = _playerDefaultSpawnPos.position;
            shading = _spawnShading;
        }
        else
        {
            if(isDeath)
            {
                var info = AssetDatabaseSO.Instance.SavePointsDatabase.GetSavePointInfo(saveData.SavePointGUID);
                playerPos = info != null ? (Vector3) info.Value.PositionTeleport : (Vector3) saveData.Position;
            }
            else playerPos = (Vector3) saveData.Position;

            shading = saveData.ShadingType;
        }
        
        // The depth is forced to -1 on every path, whatever the source position was.
        playerPos.z = -1f;
        
        var playerPrefab = AssetDatabaseSO.Instance.PlayerPrefab;
        _playerController = Instantiate(playerPrefab, playerPos, Quaternion.identity);
        _playerController.IsOriginal = _playingAsOriginal;
        //NOTE: enable it for hi-fi player setup
        _playerController.gameObject.SetActive(true);

        // Applied after the refill at the top. SaveOnQuit stores Mana minus ManaMaxAvailable, so a
        // save made at 7 of 10 mana passes -3 here.
        PlayerInventory.ModifyMana(saveData.CurrentManaMissing);
        PlayerInventory.AddManaDebt(saveData.CurrentManaDebt);

        // The camera background and the pawn's shading both follow the shading chosen above.
        var camColor = AssetDatabaseSO.Instance.SceneShadingSettings.GetCameraBackgroundColor(shading);
        CameraController.Instance.SetBackgroundColor(camColor);
        CameraController.Instance.RecenterOnPlayer(_playerController);
        _playerController.UnitPawn.ApplyShading(shading, 0.1f);

        // Bonuses are keyed by the saved save point GUID.
        PlayerInventory.LoadReinforcementBonuses(saveData.SavePointGUID);
        
        RestartPlayerUI();

        OnPlayerSpawned?.Invoke(_playerController);
    }

    /// <summary>
    /// Unlike RespawnPlayer, this destroys no earlier instance and applies no saved mana. It always
    /// spawns at the hub clone point with Regular shading and IsOriginal set to true.
    /// CCloneOriginal destroys the original before calling it.
    /// </summary>
    public void SpawnNewClone()
    {
        PlayerInventory.RefillMana();
        PlayerInventory.RefillSpellsCooldowns();

        var spawnPos = _hubCloneSpawnPoint.position + Constants.PlayerRelated.SavePointTeleportOffsetV3;
        
        var playerPrefab = AssetDatabaseSO.Instance.PlayerPrefab;
        _playerController = Instantiate(playerPrefab, spawnPos, Quaternion.identity);
        _playerController.IsOriginal = true;
        //NOTE: enable it for hi-fi player setup
        _playerController.gameObject.SetActive(true);

        var camColor = AssetDatabaseSO.Instance.SceneShadingSettings.GetCameraBackgroundColor(ShadingSettingsSO.EShadingChoice.Regular);
        CameraController.Instance.SetBackgroundColor(camColor);
        _playerController.UnitPawn.ApplyShading(ShadingSettingsSO.EShadingChoice.Regular, 0.1f);
        _playerController.PlayerPawn.DoSavePointExitAnimation();

        RestartPlayerUI();

        OnPlayerSpawned?.Invoke(_playerController);
    }

    public void KillPlayer()
    {
        _playerController.HealthEntity.Die(0);
    }

    public void CloneOriginal(PlayerController playerOriginal)
    {
        StartCoroutine(CCloneOriginal(playerOriginal));
    }

    public void RespawnAfterSacrifice()
    {
        // A sacrifice while the player is dead is ignored, so it cannot run alongside the death
        // routine.
        if(!_playerController.IsDead)
        {
            StartCoroutine(CRespawnAfterSacrifice());
        }
    }

    /// <summary>
    /// Moves gold over, deletes the clone's save instance and announces the kill. When this is the
    /// first doppelganger, special generation waits until the event tree completes and then runs
    /// with no delay. Otherwise it runs after 3 seconds.
    /// </summary>
    public void AbsorbClone()
    {
        PlayerInventory.TransferGold();
        SaveSystem.SavesHandler.ActiveSave.PlayerData.DeleteCloneInstance();
        ScreenUIController.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.DoppelgangerKilled);

        if(SaveSystem.SavesHandler.ActiveSave.WorldData.DoppelgangerCreationCount == 1)
        {
            // The completion handler is attached to the tree that RunEventTree has just started.
            ScriptedEvents.EventTreeFacade.Instance.RunEventTree(_eventOnFirstDoppelgangerDeath).OnEventTreeCompleted += (x, y) =>
            {
                StartCoroutine(CDelayedSpecialGeneration(0f));
                return;
            };
            return;
        }

        StartCoroutine(CDelayedSpecialGeneration(3f));
    }

    /// <summary>
    /// Only deletes the clone's save data: no gold transfer, announcement or special generation.
    /// </summary>
    public void DestroyClone()
    {
        SaveSystem.SavesHandler.ActiveSave.PlayerData.DeleteCloneInstance();
    }

    public void TeleportPlayerToLastSavePoint()
    {
        StartCoroutine(CTeleportToLastSavePointWithScenesReload());
    }

    /// <summary>
    /// Moves the pawn, faces it right and plays the exit animation. Shading and camera colour are
    /// applied later, after the next physics step.
    /// </summary>
    public void TeleportPlayerToSavePoint(SavePointsDatabaseSO.SavePointInfo savePointInfo)
    {
        _playerController.PlayerPawn.Teleport(savePointInfo.PositionTeleport);
        _playerController.PlayerPawn.SetFlipLeft(false, true);
        _playerController.PlayerPawn.DoSavePointExitAnimation();

        CameraController.Instance.RecenterOnPlayer();
        StartCoroutine(CLatePlayerShadeApply(savePointInfo.Shading));
    }

    private IEnumerator CLatePlayerShadeApply(ShadingSettingsSO.EShadingChoice shading)
    {
        yield return new WaitForFixedUpdate();
        _playerController.PlayerPawn.ApplyShading(shading, 0.1f);
        var camColor = AssetDatabaseSO.Instance.SceneShadingSettings.GetCameraBackgroundColor(shading);
        CameraController.Instance.SetBackgroundColor(camColor);
    }

    public void TeleportPlayerToSavePoint(string savePointGUID)
    {
        var spInfo = AssetDatabaseSO.Instance.SavePointsDatabase.GetSavePointInfo(savePointGUID);
        // An unknown GUID logs a warning and leaves the player where it is.
        if(spInfo == null)
        {
            Debug.LogWarning("SceneController::TeleportPlayerToSavePoint() - can't find SavePointInfo");
            return;
        }

        TeleportPlayerToSavePoint((SavePointsDatabaseSO.SavePointInfo)spInfo);
    }

    public void RetainPause()
    {
        // The test uses the value before the increment. For example, retain, retain, release
        // leaves the count at 1 and the game still paused; the second release brings it to 0 and
        // unpauses.
        if(_pauseRetainCount++ == 0)
        {
            SlowMoController.Instance.SetPause(true);
        }
    }

    public void ReleasePause()
    {
        // The count is decremented first, and any result of zero or below unpauses.
        if(--_pauseRetainCount <= 0)
        {
            SlowMoController.Instance.SetPause(false);
        }
    }

    public void SaveRestrictionRetain()
    {
        _saveRestrictionRetainCount++;
        Debug.Log("SceneController::SaveRestriction<color=red>Retain</color>(): " + _saveRestrictionRetainCount);
    }

    public void SaveRestrictionRelease()
    {
        _saveRestrictionRetainCount--;
        Debug.Log("SceneController::SaveRestriction<color=green>Release</color>(): " + _saveRestrictionRetainCount);
        // A negative count is logged as an error but is left as it is, so later retains start from
        // below zero.
        if(_saveRestrictionRetainCount < 0)
        {
            Debug.LogError("SceneController::SaveRestrictionRelease() - restriction count is negative: " + _saveRestrictionRetainCount);
        }
    }

    public void PlayerInteractRestrictionRetain()
    {
        _playerInteractRestrictionRetainCount++;
        Debug.Log("SceneController::PlayerInteractRestriction<color=red>Retain</color>(): " + _playerInteractRestrictionRetainCount);
    }

    public void PlayerInteractRestrictionRelease()
    {
        _playerInteractRestrictionRetainCount--;
        Debug.Log("SceneController::PlayerInteractRestriction<color=green>Release</color>(): " + _playerInteractRestrictionRetainCount);
        // Same as the save counter: a negative value is logged and kept.
        if(_playerInteractRestrictionRetainCount < 0)
        {
            Debug.LogError("SceneController::PlayerInteractRestrictionRelease() - restriction count is negative: " + _playerInteractRestrictionRetainCount);
        }
    }

    /// <summary>
    /// The flags are combined with OR. A flag with no value, or with false, doesn't count.
    /// </summary>
    public bool GetFlagsForFirstMoonhungerValidated()
    {
        if(_flagsRequiredForMoonhunger.Length == 0) return true;

        var flagsContainer = SaveSystem.SavesHandler.ActiveSave.GlobalFlags;
        for(int i = 0; i < _flagsRequiredForMoonhunger.Length; i++)
        {
            var resultNullable = flagsContainer.GetFlagValue<bool>(_flagsRequiredForMoonhunger[i]);
            if(resultNullable != null && (bool) resultNullable) return true;
        }

        return false;
    }

    /// <summary>
    /// Skipped when the debug flag is on or any save restriction is held. Missing health is
    /// rounded; for example MaxHP 100 and CurrentHP 72.6 give 27.4, stored as 27.
    /// </summary>
    private void SaveOnQuit()
    {
        if(!_debugDoNotSaveOnQuit && _saveRestrictionRetainCount <= 0)
        {
            var pData = SaveSystem.SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData();
            pData.Position = _playerController.SaveGravePosition;
            pData.CurrentHealthMissing = Mathf.RoundToInt(_playerController.HealthEntity.MaxHP - _playerController.HealthEntity.CurrentHP);
            // This is zero or negative while mana is at or below the maximum. RespawnPlayer passes
            // it back to ModifyMana.
            pData.CurrentManaMissing = PlayerInventory.Mana - PlayerInventory.ManaMaxAvailable;
            pData.CurrentManaDebt = PlayerInventory.ManaDebt;

            // RespawnPlayer reads the saved shading choice back for the camera colour and the
            // pawn.
            var shaderSettings = _playerController.PlayerPawn.ShaderController.TargetSettings;
            pData.ShadingType = shaderSettings.LinkedChoice;

            SaveSystem.SavesHandler.ActiveSave.SaveToDisk();
        }
    }

    /// <summary>
    /// Controls stay locked for the whole sequence. The original's save data is moved to the hub
    /// clone point and its missing health, mana and debt are cleared before its object is
    /// destroyed. After the interval, bravery and dead units are reset, the machine-use count rises
    /// and the clone spawns with bonuses under a fixed key.
    /// </summary>
    private IEnumerator CCloneOriginal(PlayerController playerOriginal)
    {
        PlayerInputFacade.Instance.RetainLockControls();
        
        {
            var playerOriginalSaveData = SaveSystem.SavesHandler.ActiveSave.PlayerData.PlayerOriginalData;
            playerOriginalSaveData.Position = _hubCloneSpawnPoint.position;
            playerOriginalSaveData.CurrentHealthMissing = playerOriginalSaveData.CurrentManaMissing = playerOriginalSaveData.CurrentManaDebt = 0;
        }
        
        Destroy(playerOriginal.gameObject);
        yield return new WaitForSeconds(_cloneSpawnInterval);
        
        SaveSystem.SavesHandler.ActiveSave.BraveryData.ResetBravery(false);
        SaveSystem.SavesHandler.ActiveSave.WorldData.CloneMachineUsedCount++;

        PlayerInventory.LoadReinforcementBonuses("evilCloneSpawn_Hub");
        
        SaveSystem.SavesHandler.ActiveSave.ResetUnitsDead();

        SpawnNewClone();
        // Controls are released one frame after the clone appears.
        yield return null;

        PlayerInputFacade.Instance.ReleaseLockControls();
        ScreenUIController.Instance.ShowSpecialGeneration();
    }

    /// <summary>
    /// The kneel fade and the wait share the same 3 seconds. The respawn passes isDeath false, so
    /// it uses the saved position and not the save point's teleport position. Mana penalty and
    /// clone weapon are reset only after control returns, then the save is written.
    /// </summary>
    private IEnumerator CRespawnAfterSacrifice()
    {
        PlayerInputFacade.Instance.RetainLockControls();
        if(_playerController != null) _playerController.PlayerPawn.DoKneelAnimation();

        float kneelDuration = 3f;

        ScreenUIController.Instance.BlackScreenController.FadeIn(kneelDuration);
        yield return new WaitForSeconds(kneelDuration);

        Destroy(_playerController.gameObject);
        RespawnPlayer(false, false);
        _playerController.PlayerPawn.DoSavePointExitAnimation();

        yield return new WaitForSeconds(1f);
        ScreenUIController.Instance.BlackScreenController.FadeOutWhenLoadingStops(1f);
        PlayerInputFacade.Instance.ReleaseLockControls();
        
        PlayerInventory.ResetManaPenaltyCount();
        PlayerInventory.AssignNullCloneWeapon();
        SaveSystem.SavesHandler.ActiveSave.SaveToDisk();

        OnPlayerReturnedControl?.Invoke();

        yield return new WaitForSeconds(1f);
        ScreenUIController.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.DoppelgangerCreated);
    }

    /// <summary>
    /// For half a second the player layer ignores both jumpable ground layers and the ledge
    /// triggers. Each jump-down starts its own copy, and every copy turns collisions back on when
    /// it ends. OnDestroy turns back on only the GroundJumpable–Player pair, looked up by layer
    /// name.
    /// </summary>
    private IEnumerator CDisableGroundJumpdown()
    {
        var layerGroundJumpable = Constants.Physics.GroundJumpableLayer;
        var layerGroundMovableJumpable = Constants.Physics.GroundMovableJumpableLayer;
        var layerPlayer = Constants.Physics.PlayerLayer;
        var layerLedgeTriggers = Constants.Physics.PlayerTriggerLedgesLayer;

        Physics2D.IgnoreLayerCollision(layerPlayer, layerGroundJumpable, true);
        Physics2D.IgnoreLayerCollision(layerPlayer, layerGroundMovableJumpable, true);
        Physics2D.IgnoreLayerCollision(layerPlayer, layerLedgeTriggers, true);

        yield return new WaitForSeconds(0.5f);

        Physics2D.IgnoreLayerCollision(layerPlayer, layerGroundJumpable, false);
        Physics2D.IgnoreLayerCollision(layerPlayer, layerGroundMovableJumpable, false);
        Physics2D.IgnoreLayerCollision(layerPlayer, layerLedgeTriggers, false);
    }

    /// <summary>
    /// The player is invulnerable and locked until the end. The functional scenes active after the
    /// reload unload are recorded and unloaded. If the saved save point GUID is empty, no teleport
    /// happens, but the fade and scene reload still run.
    /// </summary>
    private IEnumerator CTeleportToLastSavePointWithScenesReload()
    {
        _playerController.HealthEntity.IgnoreDamageRetain();
        PlayerInputFacade.Instance.RetainLockControls();

        float teleportFadeDuration = 1f;
        ScreenUIController.Instance.BlackScreenController.FadeIn(teleportFadeDuration);
        yield return new WaitForSeconds(teleportFadeDuration);

        _playerController.PlayerPawn.DetachFromActiveLadder_Urgent();

        SceneStreamerController.Instance.UnloadScenesForReload();
        List<AdditiveSceneController> scenesAtDeath = SceneStreamerController.Instance.GetActiveSceneControllers();
        for(int i = 0; i < scenesAtDeath.Count; i++) scenesAtDeath[i].UnloadFunctionalScene();

        SaveSystem.SavesHandler.ActiveSave.ResetUnitsDead();

        var saveData = SaveSystem.SavesHandler.ActiveSave.PlayerData.GetControlledPlayerInstanceData();
        var spGUID = saveData.SavePointGUID;
        if(!string.IsNullOrEmpty(spGUID))
        {
            TeleportPlayerToSavePoint(spGUID);
        }

        yield return new WaitForSeconds(1f);
        ScreenUIController.Instance.BlackScreenController.FadeOutWhenLoadingStops(1f);

        List<AdditiveSceneController> nowActiveScenes = SceneStreamerController.Instance.GetActiveSceneControllers();
        for(int i = 0; i < nowActiveScenes.Count; i++)
        {
            // Compares controller references. Only scenes that were active before and are still
            // active get their functional scene loaded again, and newly active ones are skipped.
            if(scenesAtDeath.Contains(nowActiveScenes[i])) nowActiveScenes[i].LoadFunctionalScene();
        }

        PlayerInputFacade.Instance.ReleaseLockControls();
        _playerController.HealthEntity.IgnoreDamageRelease();
    }

    private IEnumerator CPlayerDeathRoutine()
    {
        // Read before the amulets are broken, so the choice below follows the modifier state at
        // the moment of death.
        var noPenaltiesAmuletActive = _playerController.PlayerPawn.PlayerModifierController.DeathNoPenalties;

        PlayerInventory.BreakAmuletsOnDeath();
        yield return new WaitForSeconds(_playerDeathRespawnDelay);

        SaveSystem.SaveData activeSave = SaveSystem.SavesHandler.ActiveSave;

        float teleportFadeDuration = 1f;
        ScreenUIController.Instance.BlackScreenController.FadeIn(teleportFadeDuration);
        yield return new WaitForSeconds(teleportFadeDuration);

        SceneStreamerController.Instance.UnloadScenesForReload();
        List<AdditiveSceneController> scenesAtDeath = SceneStreamerController.Instance.GetActiveSceneControllers();
        for(int i = 0; i < scenesAtDeath.Count; i++) scenesAtDeath[i].UnloadFunctionalScene();
        
        activeSave.ResetUnitsDead();

        bool oldMoonhungerStatus = activeSave.WorldData.MoonhungerActive;
        // Without the no-penalty modifier, a grave holding all current gold is added and that gold
        // is removed; Moonhunger then needs the flags and enough bravery. With the modifier, no
        // grave is left and gold is kept, and Moonhunger also needs MoonhungerForced.
        if(!noPenaltiesAmuletActive)
        {
            Vector2 gravePos = SavePointInPlayerZone == null ? _playerController.SaveGravePosition : (Vector2) SavePointInPlayerZone.ForceGraveSpawnPos.position;
            activeSave.WorldData.AddGrave(out var replacedOldGrave, gravePos, PlayerInventory.GoldCurrent);
            PlayerInventory.RemoveGoldCurrentInstance(PlayerInventory.GoldCurrent);

            if(GetFlagsForFirstMoonhungerValidated() && activeSave.BraveryData.BraveryLevel >= AssetDatabaseSO.Instance.CloningSystemSettings.MoonhungerBraveryLevelRequired)
            {
                activeSave.WorldData.SetMoonhungerActive(true);
                Singleton<MoonscarsUI.ScreenUIController>.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.MoonhungerOn);
            }
        }
        else if(_playerController.PlayerPawn.PlayerModifierController.MoonhungerForced
            && GetFlagsForFirstMoonhungerValidated()
            && activeSave.BraveryData.BraveryLevel >= AssetDatabaseSO.Instance.CloningSystemSettings.MoonhungerBraveryLevelRequired)
        {
            activeSave.WorldData.SetMoonhungerActive(true);
            Singleton<MoonscarsUI.ScreenUIController>.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.MoonhungerOn);
        }

        // Both branches reset bravery and count the death. Clearing the instance's missing health,
        // mana and debt means RespawnPlayer applies none of them.
        activeSave.BraveryData.ResetBravery();
        activeSave.WorldData.DeathCountOriginal++;
        
        {
            var pData = activeSave.PlayerData.GetControlledPlayerInstanceData();
            pData.CurrentHealthMissing = pData.CurrentManaDebt = pData.CurrentManaMissing = 0;
        }
        
        // isDeath true makes the respawn use the save point's teleport position when the GUID is
        // known.
        RespawnPlayer(false, true);
        _playerController.PlayerPawn.DoSavePointExitAnimation();

        yield return new WaitForSeconds(1f);
        ScreenUIController.Instance.BlackScreenController.FadeOutWhenLoadingStops(1f);

        List<AdditiveSceneController> nowActiveScenes = SceneStreamerController.Instance.GetActiveSceneControllers();
        for(int i = 0; i < nowActiveScenes.Count; i++)
        {
            if(scenesAtDeath.Contains(nowActiveScenes[i])) nowActiveScenes[i].LoadFunctionalScene();
        }

        // Written after the functional scenes are asked to load again.
        activeSave.SaveToDisk();

        var newMoonhungerStatus = activeSave.WorldData.MoonhungerActive;
        // The announcement shows only on an off-to-on change. If Moonhunger was already active
        // before the death, the system message above may still show, but this announcement
        // doesn't.
        if(oldMoonhungerStatus != newMoonhungerStatus && newMoonhungerStatus == true)
        {
            yield return new WaitForSeconds(1f);
            ScreenUIController.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.MoonhungerOn);
        }
    }

    /// <summary>
    /// Damage is ignored during the delay, which is 0 or 3 seconds from AbsorbClone.
    /// </summary>
    private IEnumerator CDelayedSpecialGeneration(float delay)
    {
        _playerController.PlayerPawn.HealthEntityPlayer.IgnoreDamageRetain();
        yield return new WaitForSeconds(delay);
        _playerController.PlayerPawn.HealthEntityPlayer.IgnoreDamageRelease();
        ScreenUIController.Instance.ShowSpecialGeneration();
    }

    private void OnPlayerDeath(EventMessage eventMessage)
    {
        StartCoroutine(CPlayerDeathRoutine());
        OnPlayerDeathCallback?.Invoke(_playerController);
    }

    private void OnPlayerJumpdown(EventMessage eventMessage)
    {
        StartCoroutine(CDisableGroundJumpdown());
    }

    /// <summary>
    /// A null weapon skips the announcement, but the save is still written.
    /// </summary>
    private void OnSpecialGenerated(PlayerItemWeapon weapon)
    {
        if(weapon != null)
            ScreenUIController.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.SpecialAcquired, weapon.NameLocalized);
        SaveSystem.SavesHandler.ActiveSave.SaveToDisk();
    }

    private void Awake()
    {
        // OnDestroy removes the same three subscriptions made here.
        RegisterSingleton(this);

        EventMessenger.Subscribe<EventPlayerDeath>(OnPlayerDeath);
        EventMessenger.Subscribe<EventPlayerJumpDown>(OnPlayerJumpdown);

        PlayerInventory.OnWeaponCloneAssigned += OnSpecialGenerated;
    }

    private void Start()
    {
        // Read before the inventory load and the first spawn, because RespawnPlayer copies it into
        // IsOriginal.
        _playingAsOriginal = SaveSystem.SavesHandler.ActiveSave.PlayerData.IsControllingOriginal;
        
        PlayerInventory.ClearItems();
        PlayerInventory.LoadFromSave();

        RespawnPlayer(true, false);
    }

    private void OnDestroy()
    {
        // Resets the static fade alpha kept by BlackScreenController.
        BlackScreenController.ResetPastAlpha();
        EventMessenger.Unsubscribe<EventPlayerDeath>(OnPlayerDeath);
        EventMessenger.Unsubscribe<EventPlayerJumpDown>(OnPlayerJumpdown);

        PlayerInventory.OnWeaponCloneAssigned -= OnSpecialGenerated;

        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("GroundJumpable"), LayerMask.NameToLayer("Player"), false);
    }

    private void OnApplicationQuit()
    {
        // Quitting while dead skips the quit save. GoToMainMenu saves without this check.
        if(_playerController.IsDead) return;
        SaveOnQuit();
    }
}
