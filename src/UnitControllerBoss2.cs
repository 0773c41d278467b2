/*
 * Runs a three-stage boss fight by telling a behaviour state machine which actions it may pick
 * next. Update periodically aims the behaviour at the nearest other active unit and adds each
 * enabled, off-cooldown action to _actionsAvailable. A change to an action's timestamp flag
 * removes that action again. When the behaviour sends "updateActions", the controller publishes
 * how many actions are available and a random one to choose. Falling health ratios move the fight
 * from stage 0 to 1 to 2, which swaps attacks, starts repeating spawn waves and steps the music.
 * Counted attacks unlock shadow and jump, and death grants items and writes save flags.
 */
using System.Collections.Generic;
using MoonscarsUI;
using ScriptedEvents;
using UnityEngine;
using Random = UnityEngine.Random;

public class UnitControllerBoss2 : UnitController {
    [Header("Old Castle Boss")]
    [SerializeField] [Range(0f, 1f)] private float _healthStage1;
    [SerializeField] [Range(0f, 1f)] private float _healthStage2;
    
    /// <summary>
    /// Run at stage 1 and restarted each time it completes, so waves keep coming until the boss
    /// dies.
    /// </summary>
    [SerializeField] private EventTreeSO _stage3SpawnBoth;
    [SerializeField] private EventTreeSO _deathEvent;
    [SerializeField] private PlayerItemBaseSO[] _giveItemsOnDeath;

    [Header("Actions")] 
    [SerializeField] private ActionSettings[] _actionSettings;
    /// <summary>
    /// Passed to the int overload of Random.Range, so y is exclusive. For example, (2, 4) yields a
    /// target of 2 or 3 attacks.
    /// </summary>
    [SerializeField] private Vector2Int _attackCountForShadow;
    [SerializeField] private Vector2Int _attackCountForJumpStage2;
    [SerializeField] private Vector2Int _attackCountForJumpStage3;
    
    [SerializeField] private float _enemyUnitSearchInterval = 0.5f;
    [SerializeField] private float _maxUnitSearchDistance = 5f;

    /// <summary>
    /// 0, 1 or 2. It only rises, and is mirrored into the behaviour's stage flag.
    /// </summary>
    private int _stageCurrent;
    /// <summary>
    /// Counts "incrementAttackCount" messages since the last shadow or jump use, compared against
    /// _attackCountTarget.
    /// </summary>
    private int _attackCount;
    private int _attackCountTarget;
    private EventTreeSO _runningWaveEvent;
    private float _lastCheckTimestamp;

    private MusicPlayHorizontal _musicController;

    /// <summary>
    /// Actions currently open for selection. Update adds an action only if it is not already
    /// present, so the list holds no duplicates.
    /// </summary>
    private List<EAction> _actionsAvailable = new List<EAction>();
    private HealthEntityBossChokran _healthEntityChokran;
    private PlayerController _player;

    #region Behaviour

    private void UpdateActionsAvailability() {
        int count = _actionsAvailable.Count;
        
        // The count doubles as a truthy flag: 0 tells the behaviour that nothing can be chosen.
        _behaviourInstance.SetFlag(k_anyActionAvailable, count);

        if (count > 0) {
            int indexRandom = Random.Range(0, count);
            // The enum value is written, not the list index. If the list is [Dash, Jump] and index
            // 1 is drawn, the flag gets 5.
            _behaviourInstance.SetFlag(k_actionIndexToChose, (int)_actionsAvailable[indexRandom]);
        }
    }

    private void OnDamageReceivedEnough() {
        if (_stageCurrent > 0) {
            // The damage limit only unlocks air spikes after stage 0. Before that, reaching the
            // limit does nothing.
            _airSpikesSettings.AvaialableToUse = true;
        }
    }

    protected override void OnHealthChanged(float newHealth, int maxHealth, float delta, HealthEntity.EHealthChangeType changeType, bool isCrit) {
        base.OnHealthChanged(newHealth, maxHealth, delta, changeType, isCrit);

        switch (_stageCurrent) {
            case 0: {
                // newHealth is a float, so this is real division, not an integer one. A hit that
                // crosses both thresholds only reaches stage 1 now. Stage 2 follows on the next
                // health change.
                if (newHealth / maxHealth < _healthStage1) {
                    _stageCurrent = 1;
                    _behaviourInstance.SetFlag(k_stageKey, _stageCurrent);
                    _behaviourInstance.SetFlag(k_dashRandomKey, 0f);
                    _runningWaveEvent = EventTreeFacade.Instance.RunEventTree(_stage3SpawnBoth);
                    // The completion handler restarts the same wave, which gives a repeating wave
                    // loop.
                    _runningWaveEvent.OnEventTreeCompleted += OnSpawnedWaveDefeated;
                    
                    _attackSingleSettings.AvaialableToUse = false;
                    _attackChainSettings.AvaialableToUse = true;
                    // Clearing removes stale entries such as AttackSingle. Update refills the list
                    // next frame from the new availability.
                    _actionsAvailable.Clear();
                    _attackCount = 0;
                    _attackCountTarget = Random.Range(_attackCountForJumpStage2.x, _attackCountForJumpStage2.y);

                    // Awake set this to true, so damage retaining ignored during stage 0 is
                    // honoured from stage 1 onward.
                    _healthEntityChokran.ShouldIgnoreDamageRetaining = false;
                    _musicController.TransitionToNext();
                }
                break;
            }

            case 1: {
                if (newHealth / maxHealth < _healthStage2) {
                    _stageCurrent = 2;
                    
                    _attackCount = 0;
                    _attackCountTarget = Random.Range(_attackCountForJumpStage3.x, _attackCountForJumpStage3.y);
                    _behaviourInstance.SetFlag(k_stageKey, _stageCurrent);
                    _behaviourInstance.SetFlag(k_dashRandomKey, 0f);
                    _musicController.TransitionToNext();
                }
                break;
            }
        }
    }

    private void OnBehaviourFlagChanged(BehaviourStateMachine.BehaviourFlag flag) {
        // Flags are compared by reference. An action's timestamp changes when it is used, which
        // drops it until Update sees its cooldown expire and adds it back.
        if (flag == _attackSingleTimestamp && _actionsAvailable.Contains(EAction.AttackSingle)) {
            _actionsAvailable.Remove(EAction.AttackSingle);
            Debug.Log($"<color=red>{EAction.AttackSingle} -</color>");
        }
        else if (flag == _attackChainTimestamp && _actionsAvailable.Contains(EAction.AttackChain)) {
            _actionsAvailable.Remove(EAction.AttackChain);
            Debug.Log($"<color=red>{EAction.AttackChain} -</color>");
        }
        else if (flag == _dashTimestamp && _actionsAvailable.Contains(EAction.Dash)) {
            _actionsAvailable.Remove(EAction.Dash);
            Debug.Log($"<color=red>{EAction.Dash} -</color>");
        }
        else if (flag == _shadowTimestamp && _actionsAvailable.Contains(EAction.Shadow)) {
            _actionsAvailable.Remove(EAction.Shadow);
            Debug.Log($"<color=red>{EAction.Shadow} -</color>");
        }
        else if (flag == _airSpikesTimestamp && _actionsAvailable.Contains(EAction.AirSpikes)) {
            _actionsAvailable.Remove(EAction.AirSpikes);
            Debug.Log($"<color=red>{EAction.AirSpikes} -</color>");
        }
        else if (flag == _jumpTimestamp && _actionsAvailable.Contains(EAction.Jump)) {
            _actionsAvailable.Remove(EAction.Jump);
            Debug.Log($"<color=red>{EAction.Jump} -</color>");
        }
    }

    protected override void OnBehaviourMessage(string message) {
        base.OnBehaviourMessage(message);

        if (message == k_updateMessage) {
            UpdateActionsAvailability();
        }
        else if (message == k_incrementAttackCountMessage) {
            // Counts toward _attackCountTarget. Reaching it unlocks shadow, and from stage 1 also
            // jump, for the behaviour to use.
            _attackCount++;
            Debug.Log($"count: {_attackCount} : {_attackCountTarget}");
            
            if (_attackCount >= _attackCountTarget) {
                if (_stageCurrent == 0) {
                    _attackCountTarget = Random.Range(_attackCountForShadow.x, _attackCountForShadow.y);
                    _shadowSettings.AvaialableToUse = true;
                }
                else if (_stageCurrent == 1) {
                    // The jump range is drawn first, but the shadow draw below replaces it, so the
                    // next threshold comes from _attackCountForShadow.
                    _attackCountTarget = Random.Range(_attackCountForJumpStage2.x, _attackCountForJumpStage2.y);
                    _jumpSettings.AvaialableToUse = true;

                    _attackCountTarget = Random.Range(_attackCountForShadow.x, _attackCountForShadow.y);
                    _shadowSettings.AvaialableToUse = true;
                }
                else {
                    _attackCountTarget = Random.Range(_attackCountForJumpStage3.x, _attackCountForJumpStage3.y);
                    _jumpSettings.AvaialableToUse = true;

                    _attackCountTarget = Random.Range(_attackCountForShadow.x, _attackCountForShadow.y);
                    _shadowSettings.AvaialableToUse = true;
                }
            }
        }
        else if (message == k_shadowUsedMessage) {
            _shadowSettings.AvaialableToUse = false;
            // Using shadow or jump restarts the count, while the unlocked flags stay set until the
            // matching "used" message arrives.
            _attackCount = 0;
        }
        else if (message == k_jumpUsedMessage) {
            _jumpSettings.AvaialableToUse = false;
            _attackCount = 0;
        }
        else if (message == k_airSpikesUsedMessage) {
            _airSpikesSettings.AvaialableToUse = false;
        }
    }

    private void OnSpawnedWaveDefeated(EventTreeSO eventInstance, bool completed) {
        // Unsubscribes before deciding, so a wave that ends without completing stops the loop and
        // leaves no dangling handler.
        _runningWaveEvent.OnEventTreeCompleted -= OnSpawnedWaveDefeated;

        if (completed) {
            _runningWaveEvent = EventTreeFacade.Instance.RunEventTree(_stage3SpawnBoth);
            _runningWaveEvent.OnEventTreeCompleted += OnSpawnedWaveDefeated;
        }
    }

    protected override void OnHealthEntityDeath(int deathAnimationIndex) {
        if (_behaviourInstance != null) {
            // Unsubscribes first so the flag and wave handlers cannot fire during or after the
            // base death handling.
            _behaviourInstance.OnFlagChanged -= OnBehaviourFlagChanged;
        }

        if (_runningWaveEvent != null) {
            _runningWaveEvent.OnEventTreeCompleted -= OnSpawnedWaveDefeated;
        }

        base.OnHealthEntityDeath(deathAnimationIndex);

        SceneController.Instance.DoTemporaryPlayerInvulAfterBossKilled();

        // Each configured item is added once, one unit apiece.
        for (int i = 0; i < _giveItemsOnDeath.Length; i++) {
            PlayerInventory.AddItemToInventory(_giveItemsOnDeath[i], false, 1);
        }

        // Global save flags and the world's moonhunger state record the defeat.
        SaveSystem.SavesHandler.ActiveSave.GlobalFlags.SetFlag("EXT/BossChokranIsDefeated", true);

        SaveSystem.SavesHandler.ActiveSave.GlobalFlags.SetFlag("VladislavaAboutChokransDeath", 1f);
        SaveSystem.SavesHandler.ActiveSave.GlobalFlags.SetFlag("TheFirstAboutChokransDeath", 1f);

        SaveSystem.SavesHandler.ActiveSave.WorldData.SetMoonhungerActive(false);

        ScreenUIController.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.MoonhungerOff);
        _musicController.EndMusic();

        if (_deathEvent != null) {
            EventTreeFacade.Instance.RunEventTree(_deathEvent);
        }
    }

    private void OnPlayerDeath(UnitController player) {
        // Once the player dies, the health entity's retained damage is dropped via
        // IgnoreDamageRetain. The handler then detaches, so it runs at most once.
        HealthEntity healthEntity = HealthEntity;

        if (healthEntity != null) {
            healthEntity.IgnoreDamageRetain();
        }
        
        _player.OnDeathCallback -= OnPlayerDeath;
        _player = null;
    }

    protected override void Awake() {
        base.Awake();
        _healthEntityChokran = _healthEntity as HealthEntityBossChokran;
        // Requires the health entity to be a HealthEntityBossChokran, or this line throws. Damage
        // retaining is ignored until stage 1 turns it back on.
        _healthEntityChokran.ShouldIgnoreDamageRetaining = true;
        _healthEntityChokran.OnDamageLimitAchieved += OnDamageReceivedEnough;

        // The player must already exist in SceneController when Awake runs.
        _player = SceneController.Instance.Player;
        _player.OnDeathCallback += OnPlayerDeath;
    }

    protected override void Start() {
        base.Start();

        // Stage 0 starts counting toward a shadow unlock.
        _attackCountTarget = Random.Range(_attackCountForShadow.x, _attackCountForShadow.y);

        ScreenUIController.Instance.ShowUnitHealthbar(this, Constants.Localization.BossNamesTerms[Constants.EBossNames.Chokran].ToLocalized());

        // Finds the music player anywhere under this object's parent, so the boss needs a parent
        // that holds one.
        _musicController = transform.parent.GetComponentInChildren<MusicPlayHorizontal>();
        _musicController.StartMusic();
        _behaviourInstance.OnFlagChanged += OnBehaviourFlagChanged;

        // Resolves each configured action's cooldown and timestamp flags. Update reads them
        // through these cached fields.
        for (int i = 0; i < _actionSettings.Length; i++) {
            if (_actionSettings[i].ActionType == EAction.AttackSingle) {
                _attackSingleSettings = _actionSettings[i];
                _attackSingleCooldown = _behaviourInstance.GetFlag(_attackSingleSettings.KeyCooldown);
                _attackSingleTimestamp = _behaviourInstance.GetFlag(_attackSingleSettings.KeyTimestamp);
                continue;
            }
            if (_actionSettings[i].ActionType == EAction.AttackChain) {
                _attackChainSettings = _actionSettings[i];
                _attackChainCooldown = _behaviourInstance.GetFlag(_attackChainSettings.KeyCooldown);
                _attackChainTimestamp = _behaviourInstance.GetFlag(_attackChainSettings.KeyTimestamp);
                continue;
            }
            if (_actionSettings[i].ActionType == EAction.Dash) {
                _dashSettings = _actionSettings[i];
                _dashCooldown = _behaviourInstance.GetFlag(_dashSettings.KeyCooldown);
                _dashTimestamp = _behaviourInstance.GetFlag(_dashSettings.KeyTimestamp);
                continue;
            }
            if (_actionSettings[i].ActionType == EAction.Shadow) {
                _shadowSettings = _actionSettings[i];
                _shadowCooldown = _behaviourInstance.GetFlag(_shadowSettings.KeyCooldown);
                _shadowTimestamp = _behaviourInstance.GetFlag(_shadowSettings.KeyTimestamp);
                continue;
            }
            if (_actionSettings[i].ActionType == EAction.AirSpikes) {
                _airSpikesSettings = _actionSettings[i];
                _airSpikesCooldown = _behaviourInstance.GetFlag(_airSpikesSettings.KeyCooldown);
                _airSpikesTimestamp = _behaviourInstance.GetFlag(_airSpikesSettings.KeyTimestamp);
                continue;
            }
            if (_actionSettings[i].ActionType == EAction.Jump) {
                _jumpSettings = _actionSettings[i];
                _jumpCooldown = _behaviourInstance.GetFlag(_jumpSettings.KeyCooldown);
                _jumpTimestamp = _behaviourInstance.GetFlag(_jumpSettings.KeyTimestamp);
                continue;
            }
        }
    }

    protected override void Update() {
        base.Update();

        if (_behaviourInstance == null) {
            return;
        }

        // Only units strictly closer than _maxUnitSearchDistance qualify. If none do, the override
        // is set to null.
        if (Time.time > _lastCheckTimestamp + _enemyUnitSearchInterval) {
            _lastCheckTimestamp = Time.time;

            UnitController[] candidates = UnitsHandler.Instance.ActiveUnits;
            float distanceMin = _maxUnitSearchDistance;
            UnitController unitTarget = null;

            for (int i = 0; i < candidates.Length; i++) {
                UnitController unitCurrent = candidates[i];

                if (unitCurrent != this) {
                    float distance = Vector2.Distance(transform.position, unitCurrent.transform.position);

                    if (distance < distanceMin) {
                        distanceMin = distance;
                        unitTarget = unitCurrent;
                    }
                }
            }

            _behaviourInstance.PlayerTargetOverride = unitTarget;
        }

        // An action re-enters the list when it is enabled, not already listed, and its timestamp
        // plus cooldown has passed. For example, timestamp 10 with cooldown 3 allows it once
        // Time.time exceeds 13.
        if (_attackSingleSettings.AvaialableToUse && !_actionsAvailable.Contains(EAction.AttackSingle) && Time.time > _attackSingleTimestamp.Value + _attackSingleCooldown.Value) {
            _actionsAvailable.Add(EAction.AttackSingle);
            Debug.Log($"<color=green>{EAction.AttackSingle} +</color>");
        }
        if (_attackChainSettings.AvaialableToUse && !_actionsAvailable.Contains(EAction.AttackChain) && Time.time > _attackChainTimestamp.Value + _attackChainCooldown.Value) {
            _actionsAvailable.Add(EAction.AttackChain);
            Debug.Log($"<color=green>{EAction.AttackChain} +</color>");
        }
        if (_dashSettings.AvaialableToUse && !_actionsAvailable.Contains(EAction.Dash) && Time.time > _dashTimestamp.Value + _dashCooldown.Value) {
            _actionsAvailable.Add(EAction.Dash);
            Debug.Log($"<color=green>{EAction.Dash} +</color>");
        }
        if (_shadowSettings.AvaialableToUse && !_actionsAvailable.Contains(EAction.Shadow) && Time.time > _shadowTimestamp.Value + _shadowCooldown.Value) {
            _actionsAvailable.Add(EAction.Shadow);
            Debug.Log($"<color=green>{EAction.Shadow} +</color>");
        }
        if (_airSpikesSettings.AvaialableToUse && !_actionsAvailable.Contains(EAction.AirSpikes) && Time.time > _airSpikesTimestamp.Value + _airSpikesCooldown.Value) {
            _actionsAvailable.Add(EAction.AirSpikes);
            Debug.Log($"<color=green>{EAction.AirSpikes} +</color>");
        }
        if (_jumpSettings.AvaialableToUse && !_actionsAvailable.Contains(EAction.Jump) && Time.time > _jumpTimestamp.Value + _jumpCooldown.Value) {
            _actionsAvailable.Add(EAction.Jump);
            Debug.Log($"<color=green>{EAction.Jump} +</color>");
        }
    }

    protected override void OnDestroy() {
        // The same handlers detach here as at death, for a boss destroyed without dying. The null
        // checks cover paths where death already cleared them.
        if (_runningWaveEvent != null) {
            _runningWaveEvent.OnEventTreeCompleted -= OnSpawnedWaveDefeated;
        }
        
        base.OnDestroy();
        
        if (_behaviourInstance != null) {
            _behaviourInstance.OnFlagChanged -= OnBehaviourFlagChanged;
        }

        _healthEntityChokran.OnDamageLimitAchieved -= OnDamageReceivedEnough;

        if (_player != null) {
            _player.OnDeathCallback -= OnPlayerDeath;
            _player = null;
        }
    }

    #endregion

    #region Structures

    /// <summary>
    /// AvaialableToUse is read from the inspector for the initial state, then toggled at runtime on
    /// the cached copies.
    /// </summary>
    [System.Serializable]
    public struct ActionSettings {
        public EAction ActionType;
        public string KeyCooldown;
        public string KeyTimestamp;
        public bool AvaialableToUse;
    }

    /// <summary>
    /// Values run from AttackSingle = 0 to Jump = 5. These are the numbers written to the
    /// action-choice flag.
    /// </summary>
    [System.Serializable]
    public enum EAction {
        AttackSingle,
        AttackChain,
        Dash,
        Shadow,
        AirSpikes,
        Jump
    }

    #endregion
    
    #region BehaviourKeysAndFlags

    private const string k_stageKey = "_stage";
    
    private const string k_updateMessage = "updateActions";
    private const string k_incrementAttackCountMessage = "incrementAttackCount";
    private const string k_shadowUsedMessage = "shadowUsed";
    private const string k_jumpUsedMessage = "jumpUsed";
    private const string k_airSpikesUsedMessage = "airSpikesUsed";
    
    /// <summary>
    /// Reset to 0 on each stage change.
    /// </summary>
    private const string k_dashRandomKey = "_dashRandom";
    
    private const string k_anyActionAvailable = "_anyActionAvailable";
    /// <summary>
    /// Holds the enum value of the action picked for the behaviour to run.
    /// </summary>
    private const string k_actionIndexToChose = "_actionIndexToChose";

    /// <summary>
    /// Copies of the matching ActionSettings entries plus their resolved flags, filled in Start.
    /// </summary>
    private ActionSettings _attackSingleSettings;
    private BehaviourStateMachine.BehaviourFlag _attackSingleCooldown;
    private BehaviourStateMachine.BehaviourFlag _attackSingleTimestamp;

    private ActionSettings _attackChainSettings;
    private BehaviourStateMachine.BehaviourFlag _attackChainCooldown;
    private BehaviourStateMachine.BehaviourFlag _attackChainTimestamp;

    private ActionSettings _dashSettings;
    private BehaviourStateMachine.BehaviourFlag _dashCooldown;
    private BehaviourStateMachine.BehaviourFlag _dashTimestamp;
    
    private ActionSettings _shadowSettings;
    private BehaviourStateMachine.BehaviourFlag _shadowCooldown;
    private BehaviourStateMachine.BehaviourFlag _shadowTimestamp;

    private ActionSettings _airSpikesSettings;
    private BehaviourStateMachine.BehaviourFlag _airSpikesCooldown;
    private BehaviourStateMachine.BehaviourFlag _airSpikesTimestamp;
    
    private ActionSettings _jumpSettings;
    private BehaviourStateMachine.BehaviourFlag _jumpCooldown;
    private BehaviourStateMachine.BehaviourFlag _jumpTimestamp;


    #endregion
}
