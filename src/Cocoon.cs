/*
 * Spawns one unit from a world object. It spawns an ally when the player holds the use action and
 * can take on the cost as mana debt. It spawns an enemy when a countdown started by a second
 * player trigger runs out, or when a simple trigger arrives from its TriggerReceiver. Awake rolls
 * one random value that makes the cocoon locked, a reward cache that drops currency orbs instead
 * of a unit, or normal. OnEnable may deactivate the object based on moonhunger state, a global
 * bool flag or saved unit data. Update polls at a randomized interval to run the timed spawn and
 * the distance despawn. When the unit dies, the cocoon reports to UnitsHandler and disables or
 * destroys itself ten seconds later.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Unit spawner controlled by the player via a trigger… Or not! It could also spawn units via timer!
/// </summary>
public class Cocoon : MonoBehaviour
{
    /// <summary>
    /// Read in OnEnable against _flagBoolCheck. SpawnIfFalse keeps the cocoon when the flag is
    /// missing or false. SpawnIfTrue keeps it only when the flag exists and is true.
    /// </summary>
    [Serializable]
    public enum EFlagcheckType
    {
        SpawnIfFalse,
        SpawnIfTrue,
    }
    
    /// <summary>
    /// When the spawned unit dies.
    /// </summary>
    public event Action<Cocoon, UnitController> OnUnitDeath;
    /// <summary>
    /// When unit hatches.
    /// </summary>
    public event Action<Cocoon, UnitController> OnUnitSpawned;

    /// <summary>
    /// Raised from the reward branch of SpawnEnemy and from Explode. In both cases no unit is
    /// created.
    /// </summary>
    public event Action<Cocoon> OnRewardDropped;
    
    #region Serialized Fields

    /// <summary>
    /// Shows the cost or locked hint and receives the hold action for a friendly spawn. SpawnEnemy
    /// deactivates it once the cocoon hatches.
    /// </summary>
    [SerializeField] private PlayerTrigger _playerTriggerUse;
    /// <summary>
    /// Entering this trigger starts the enemy countdown. Both triggers share the same handlers,
    /// which tell them apart by comparing against _playerTriggerUse.
    /// </summary>
    [SerializeField] private PlayerTrigger _playerTriggerTimer;
    [SerializeField] private TriggerReceiver _triggerReceiver;
    [SerializeField] SpriteRenderer _spriteRenderer;
    [SerializeField] private Sprite[] _spritesRandom;

    [SerializeField] private ParticleSystem _loopParticles;
    [SerializeField] private ParticleSystem _spawnParticles;
    [SerializeField] TextMeshPro _hintTextConsume;
    [SerializeField] GameObject _hintTextLocked;
    /// <summary>
    /// Seconds from entering the timer trigger until an enemy may spawn. Update only checks at its
    /// polling interval, so the real delay can exceed this by up to _checkInterval.
    /// </summary>
    [SerializeField] private float _enemySpawnTimer = 3;
    /// <summary>
    /// Mana debt added on a friendly spawn. The player's available debt must be at least this
    /// value.
    /// </summary>
    [SerializeField] private int _friendlySpawnCost = 2;
    [SerializeField] [GlobalFlag] protected string _flagBoolCheck;
    [SerializeField] protected EFlagcheckType _flagCheckType;

    [SerializeField] GameObject _hintInteract; // it's weird hints can't just be decided by simple bool switching, but there's difference between prefab and instantiated version
    [SerializeField] private string _hatchSoundId;

    /// <summary>
    /// The int overload of Random.Range excludes the maximum. For example, (3, 6) drops 3, 4 or 5
    /// orbs, and equal values always drop x.
    /// </summary>
    [SerializeField] Vector2Int _rewardBonePowderRange;

    [SerializeField] UnitController[] _enemyPrefabs;
    [SerializeField] UnitController[] _friendlyPrefabs;
    [SerializeField] UnitPawnSpawnerSettings _customSettings;
    [SerializeField] string _setUnitID;
    /// <summary>
    /// Copied onto the spawned unit. When true, the cocoon is destroyed rather than deactivated
    /// after the death, and it is not registered with UnitsHandler.
    /// </summary>
    [SerializeField] bool _permanentlyDead;
    /// <summary>
    /// Enemies carry this trigger name and fire it on their own death. Friendly spawns, reward
    /// drops and Explode fire it at once.
    /// </summary>
    [SerializeField] string _onDeathTrigger;
    
    /// <summary>
    /// Any value of zero or less falls back to a despawn distance of 10 units in Update.
    /// </summary>
    [SerializeField] float _customDespawnRange = -1f;

    /// <summary>
    /// In-air cocoons hide their sprite in Awake and instantiate _spawnFX when they hatch.
    /// </summary>
    [SerializeField] [Space] bool _isInAir;
    [SerializeField] GameObject _spawnFX;

    [Header("Amulets")] 
    [SerializeField] GameObject _explosionPrefab;

    [Header("Moonhunger")] 
    [SerializeField] protected bool _customMoonhungerState;
    [SerializeField] protected bool _requiredMoonhungerState;
    [SerializeField] protected bool _forcedRavenousState;
    [SerializeField] protected bool _customRavenousState;

    /// <summary>
    /// Both chances are compared to the same roll in Awake. With 0.1 and 0.1, a roll below 0.1
    /// locks the cocoon, a roll in [0.1, 0.2) makes it a reward, and anything else is normal. This
    /// keeps locked and reward exclusive.
    /// </summary>
    [SerializeField] [Space] [Range(0, 1)] private float _chanceLocked = 0.1f;
    [SerializeField] [Range(0, 1)] private float _chanceReward = 0.1f;

    #endregion

    /// <summary>
    /// Set only when a unit hatches. Update destroys a friendly cocoon once its unit has been
    /// despawned.
    /// </summary>
    public bool IsFriendly => _spawnedFriendly;
    public bool WillDropReward => _reward;
    public string GUID => _setUnitID;


    /// <summary>
    /// Clears the spawn state and cancels a pending ILateDisable, so a cocoon whose unit died can
    /// spawn again. It does not reroll the locked or reward state, and it does not reset
    /// _timerTriggered.
    /// </summary>
    public void Reactivate()
    {
        _spawnedUnit = null;
        _spawnedUnitDead = false;
        if (_lateDisableCoroutine != null)
        {
            StopCoroutine(_lateDisableCoroutine);
            _lateDisableCoroutine = null;
        }
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Chosen over spawning when the player's modifier asks for it. The receiver is unsubscribed
    /// and the field nulled before destruction, so OnDisable skips it when the object goes away.
    /// </summary>
    private void Explode()
    {
        Instantiate(_explosionPrefab, transform.position, Quaternion.identity);
        
        OnRewardDropped?.Invoke(this);

        if (!string.IsNullOrEmpty(_onDeathTrigger))
        {
            var trigger = TriggerReceiver.GetTrigger(_onDeathTrigger);
            if (trigger != null)
            {
                trigger.TriggerSimple();
            }
        }
        if (_triggerReceiver != null)
        {
            _triggerReceiver.OnReceivedTriggerSimple -= OnSimpleTriggerReceived;
            Destroy(_triggerReceiver);
            _triggerReceiver = null;
        }
        Destroy(gameObject);
    }
    
    /// <param name="friendly">Spawn the unit on our side if true</param>
    private void SpawnEnemy(bool friendly, bool forceRavenous = false)
    {
        // DeSpawn later re-shows only the sprite. The use trigger and hints stay hidden after a
        // hatch.
        _playerTriggerUse.gameObject.SetActive(false);
        _spriteRenderer.gameObject.SetActive(false);
        _hintTextConsume.gameObject.SetActive(false);
        _hintTextLocked.SetActive(false);
        
        ParticleSystem.EmissionModule emissionModule;
        emissionModule = _loopParticles.emission;
        emissionModule.enabled = false;
        _spawnParticles.gameObject.SetActive(true);
        // Places the unit at z -1, whatever depth the cocoon has.
        var orbPosition = transform.position;
        orbPosition.z = -1f;
        
        
        // Timer and external-trigger spawns clear _reward first. Only a player use on a reward
        // cocoon reaches the orb branch.
        if (!_reward)
        {
            _spawnedFriendly = friendly;
            var prefabSet = friendly ? _friendlyPrefabs : _enemyPrefabs;
            // The int Random.Range excludes the maximum, so any index of the chosen prefab array
            // can be picked.
            var unit = prefabSet[UnityEngine.Random.Range(0, prefabSet.Length)];
            
            // The unit is parented to the cocoon, so deactivating the cocoon also deactivates the
            // unit.
            _spawnedUnit = Instantiate(unit, orbPosition, Quaternion.identity, transform);
            _spawnedUnit.ParentCocoon = this;
            _spawnedUnit.UnitID = _setUnitID;
            _spawnedUnit.PermanentlyDead = _permanentlyDead;
            // Only enemies receive the trigger name. Friendly spawns fire it immediately below
            // instead.
            if (!string.IsNullOrEmpty(_onDeathTrigger) && !friendly)
            {
                _spawnedUnit.OnDeathTrigger = _onDeathTrigger;
            }

            _spawnedUnit.SetSpawnerSettings(_customSettings);

            // Removed again in DeSpawn, so a unit removed that way is not reported as a death.
            _spawnedUnit.OnDeathCallback += OnSpawnedUnitDeath;

            // Priority runs in this order: the player's modifier forces ravenous, then the
            // designer's fixed state, then a random chance. For example, a bravery chance of 0.25
            // makes a roll of 0.1 ravenous.
            if (forceRavenous)
            {
                _spawnedUnit.SetRavenous();
            }
            else if(_forcedRavenousState)
            {
                if (_customRavenousState)
                {
                    _spawnedUnit.SetRavenous();
                }
            }
            else
            {
                // The bravery level indexes the per-level ravenous chance array.
                var bravery = SaveSystem.SavesHandler.ActiveSave.BraveryData.BraveryLevel;
                var chanceRavenous = AssetDatabaseSO.Instance.CloningSystemSettings.RavenousSpawnChancePerBravery[bravery];
                
                if(UnityEngine.Random.Range(0f, 1f) < chanceRavenous)
                {
                    _spawnedUnit.SetRavenous();
                }
            }

            if (!string.IsNullOrEmpty(_hatchSoundId))
            {
                AudioController.Play(_hatchSoundId, transform.position);    
            }
            
            if (_isInAir && _spawnFX != null)
            {
                Instantiate(_spawnFX, transform.position, Quaternion.identity);
            }
                
            // Listeners receive the unit after its ID, settings, death hook and ravenous state are
            // applied.
            OnUnitSpawned?.Invoke(this, _spawnedUnit);
            
            if (!string.IsNullOrEmpty(_onDeathTrigger) & friendly)
            {
                var trigger = TriggerReceiver.GetTrigger(_onDeathTrigger);
                if (trigger != null)
                {
                    trigger.TriggerSimple();
                }
            }
        }
        else
        {
            // Marks the cocoon as spent, which blocks every later spawn path. No unit exists here,
            // so OnSpawnedUnitDeath and its late disable never run.
            _spawnedUnitDead = true;
            StartCoroutine(IDropReward(UnityEngine.Random.Range(_rewardBonePowderRange.x, _rewardBonePowderRange.y)));

            OnRewardDropped?.Invoke(this);

            if (!string.IsNullOrEmpty(_onDeathTrigger))
            {
                var trigger = TriggerReceiver.GetTrigger(_onDeathTrigger);
                if (trigger != null)
                {
                    trigger.TriggerSimple();
                }
            }
        }
    }

    /// <summary>
    /// Removes a live unit without treating it as a death. It resets _timerTriggered so the next
    /// entry restarts the countdown, and it shows the sprite again. The else branch only logs.
    /// </summary>
    public virtual void DeSpawn()
    {
        if (_spawnedUnit != null)
        {
            _spawnedUnit.OnDeathCallback -= OnSpawnedUnitDeath;
            Destroy(_spawnedUnit.gameObject);
            _spawnedUnit = null;
            _timerTriggered = false;
            _spriteRenderer.gameObject.SetActive(true);
            
            // Update advances _checkNextTime by fixed steps. Anchoring it to the current time
            // stops a stale schedule from firing checks on several frames in a row.
            _checkNextTime = Time.time;
        }
        else
        {
            Debug.LogWarning("Cocoon::DeSpawn() - trying to despawn when there's no unit!");
        }
    }

    /// <summary>
    /// Runs ten seconds after a death. A permanently dead cocoon is destroyed; otherwise it is only
    /// deactivated, so Reactivate can bring it back.
    /// </summary>
    private IEnumerator ILateDisable()
    {
        yield return new WaitForSeconds(10f);
        
        if (_permanentlyDead)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
        _lateDisableCoroutine = null;
    }

    /// <summary>
    /// Releases two orbs per physics step until the amount is reached. For example, an amount of 5
    /// gives 2, 2 and 1 over three fixed updates. The inner check on i keeps odd amounts from
    /// overshooting, and an amount of 0 spawns nothing.
    /// </summary>
    private IEnumerator IDropReward(int amount)
    {
        var orbPrefab = AssetDatabaseSO.Instance.CurrencyOrb;
        var pos = transform.position;
        pos.y += 0.2f;

        int amountPerTick = 2;
        for (int i = 0; i < amount;)
        {
            for (int j = 0; j < amountPerTick && i < amount; j++, i++)
            {
                // A small random offset and an upward velocity with sideways spread scatter the
                // orbs.
                var orb = Instantiate(orbPrefab, pos + UnityEngine.Random.insideUnitSphere * 0.1f, Quaternion.identity);
                orb.SetVelocity(Vector2.up * 2f + UnityEngine.Random.insideUnitCircle * 1.5f);
            }
            yield return new WaitForFixedUpdate();
        }
    }
    
    /// <summary>
    /// Every spawn path requires both a null unit and false here. After a death or a reward drop,
    /// only Reactivate clears the dead flag.
    /// </summary>
    protected UnitController _spawnedUnit;
    protected bool _spawnedUnitDead;
    
    /// <summary>
    /// Schedules the late disable and notifies listeners. A cocoon that can come back is registered
    /// with UnitsHandler, and OnDestroy unregisters it while the dead flag is set.
    /// </summary>
    protected void OnSpawnedUnitDeath(UnitController unit)
    {
        _spawnedUnit = null;
        _spawnedUnitDead = true;
        
        _lateDisableCoroutine = StartCoroutine(ILateDisable());
        
        OnUnitDeath?.Invoke(this, unit);

        if (!_permanentlyDead)
        {
            UnitsHandler.Instance.RegisterSpawnerDead(this);
        }
    }

    /// <summary>
    /// Absolute Time.time after which Update may spawn the timed enemy.
    /// </summary>
    private float _enemySpawnTime;
    private bool _timerTriggered;
    private bool _spent;
    private bool _spawnedFriendly;
    private bool _locked;
    private bool _reward;


    /// <summary>
    /// Use trigger: shows the locked or cost hint, but only before anything has spawned. Any other
    /// trigger starts the countdown once. It does not restart until DeSpawn clears _timerTriggered.
    /// </summary>
    private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        if (trigger == _playerTriggerUse)
        {
            if (_spawnedUnit == null && !_spawnedUnitDead)
            {
                if (_locked)
                {
                    _hintTextLocked.SetActive(true);
                }
                else
                {
                    _hintTextConsume.text = string.Format(k_hintCost, _friendlySpawnCost);
                    _hintTextConsume.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            if (!_timerTriggered)
            {
                _timerTriggered = true;
                _enemySpawnTime = Time.time + _enemySpawnTimer;
                ParticleSystem.EmissionModule emissionModule;
                emissionModule = _loopParticles.emission;
                emissionModule.enabled = true;
            }
        }
    }

    private const string k_hintCost = "Use: Corrupt";
    private const string k_hintCantAfford = "Not enough Ichor";
    /// <summary>
    /// Hides whichever hint matches the locked state. Leaving the timer trigger does nothing.
    /// </summary>
    private void OnPlayerExit(PlayerTrigger trigger, PlayerController player)
    {
        if (trigger == _playerTriggerUse)
        {
            ((_locked ? _hintTextLocked : _hintTextConsume.gameObject)).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only the use trigger acts, and only before any spawn. The explode modifier takes priority
    /// over spawning a unit.
    /// </summary>
    private void OnPlayerAction(PlayerTrigger trigger, PlayerController player)
    {
        if (_locked) return;
        
        if(trigger == _playerTriggerUse && _spawnedUnit == null && !_spawnedUnitDead)
        {
            if (player.PlayerPawn.PlayerModifierController.CocoonExplodeOnUse)
            {
                Explode();
            }
            else
            {
                // This holds the mana debt the player can still take on, and the cost is added to
                // the debt only after the spawn succeeds.
                var available = PlayerInventory.ManaDebtAvailable;
                if (available >= _friendlySpawnCost)
                {
                    SpawnEnemy(true, player.PlayerPawn.PlayerModifierController.CocoonRavenousOnUse);
                    PlayerInventory.AddManaDebt(_friendlySpawnCost);
                }
                else
                {
                    // The text stays until OnPlayerEnter writes the cost hint again.
                    _hintTextConsume.text = k_hintCantAfford;    
                }
            }
        }
    }

    /// <summary>
    /// An external trigger forces an enemy spawn. Clearing _reward first makes even a reward cocoon
    /// produce a unit.
    /// </summary>
    void OnSimpleTriggerReceived()
    {
        if (_spawnedUnit == null && !_spawnedUnitDead)
        {
            _reward = false;
            SpawnEnemy(false);
        }
    }

    /// <summary>
    /// Subscriptions are removed symmetrically in OnDestroy. The single roll at the end decides the
    /// locked or reward state for the cocoon's whole lifetime.
    /// </summary>
    private void Awake()
    {
        _playerTriggerUse.OnPlayerEnter += OnPlayerEnter;
        _playerTriggerUse.OnPlayerExit += OnPlayerExit;
        _playerTriggerUse.OnHoldPerformed += OnPlayerAction;
        _playerTriggerTimer.OnPlayerEnter += OnPlayerEnter;
        _playerTriggerTimer.OnPlayerExit += OnPlayerExit;
        _playerTriggerTimer.OnHoldPerformed += OnPlayerAction;
        if (_isInAir)
        {
            _spriteRenderer.enabled = false;
        }
        else
        {
            // Ground cocoons get a random horizontal facing.
            _spriteRenderer.flipX = UnityEngine.Random.Range(0f,1f) > 0.5f;
        }

        // A random polling interval per cocoon spreads their checks across frames.
        _checkInterval = UnityEngine.Random.Range(0.2f, 0.5f);

        var rng = UnityEngine.Random.Range(0f, 1f);

        _locked = rng < _chanceLocked;
        _reward = rng >= _chanceLocked && rng < _chanceLocked + _chanceReward;
    }

    private void OnDestroy()
    {
        _playerTriggerUse.OnPlayerEnter -= OnPlayerEnter;
        _playerTriggerUse.OnPlayerExit -= OnPlayerExit;
        _playerTriggerUse.OnHoldPerformed -= OnPlayerAction;
        _playerTriggerTimer.OnPlayerEnter -= OnPlayerEnter;
        _playerTriggerTimer.OnPlayerExit -= OnPlayerExit;
        _playerTriggerTimer.OnHoldPerformed -= OnPlayerAction;
        
        if(_spawnedUnitDead)
            UnitsHandler.Instance.UnregisterSpawnerDead(this);
    }

    /// <summary>
    /// The receiver is subscribed on every enable and removed in OnDisable. Checks run in order
    /// (moonhunger, then flag, then saved unit data), and a failing check deactivates the object.
    /// </summary>
    private void OnEnable()
    {
        _triggerReceiver.OnReceivedTriggerSimple += OnSimpleTriggerReceived;
        
        if (_customMoonhungerState && SaveSystem.SavesHandler.ActiveSave.WorldData.MoonhungerActive != _requiredMoonhungerState)
        {
            gameObject.SetActive(false);
            return;
        }

        if (!string.IsNullOrEmpty(_flagBoolCheck))
        {
            // A null result means the flag has never been set, and each check type handles it
            // explicitly.
            var flagValue = SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_flagBoolCheck);
            if (_flagCheckType == EFlagcheckType.SpawnIfFalse)
            {
                if (flagValue != null && flagValue.Value == true)
                {
                    gameObject.SetActive(false);
                    return;
                }
            }
            else if(_flagCheckType == EFlagcheckType.SpawnIfTrue)
            {
                if (flagValue == null || flagValue.Value == false)
                {
                    gameObject.SetActive(false);
                    return;
                }
            }
        }

        var sceneController = SceneController.Instance;
        if (sceneController != null)
        {
            var player = sceneController.Player;
            if (player != null)
            {
                // Cached for the despawn distance. If none is found, Update despawns any spawned
                // unit at its first check.
                _playerTransform = player.transform;
            }
        }
        
        if (!string.IsNullOrEmpty(_setUnitID))
        {
            // When the save holds an entry for this ID, the cocoon is deactivated either way. If
            // that entry's isDead is false, it is also marked dead and registered with
            // UnitsHandler.
            if (SaveSystem.SavesHandler.ActiveSave.GetIsUnitDead(gameObject.scene, _setUnitID, out var isDead))
            {
                if (!isDead)
                {
                    gameObject.SetActive(false);
                    _spawnedUnitDead = true;
                    UnitsHandler.Instance.RegisterSpawnerDead(this);
                }
                else
                {
                    gameObject.SetActive(false);
                    return;
                }
            }
        }

        // Locked cocoons hide the interact hint for the whole time they are active.
        if (_locked)
        {
            _hintInteract.SetActive(false);
        }
    }

    /// <summary>
    /// The null check covers Explode, which has already removed the receiver. A live unit is
    /// destroyed so it does not outlive its inactive cocoon.
    /// </summary>
    private void OnDisable()
    {
        if (_triggerReceiver != null)
        {
            _triggerReceiver.OnReceivedTriggerSimple -= OnSimpleTriggerReceived;
        }
        
        if (_spawnedUnit != null)
        {
            Destroy(_spawnedUnit.gameObject);
            _spawnedUnit = null;
        }
    }

    /// <summary>
    /// Next Time.time at which Update runs its checks. It starts at zero, so the first frame checks
    /// immediately.
    /// </summary>
    private float _checkNextTime;
    private float _checkInterval = 0.25f;
    private Transform _playerTransform;
    private Coroutine _lateDisableCoroutine;

    /// <summary>
    /// A timed spawn takes precedence over the despawn check in the same tick. For example, with a
    /// range of -1 the limit is 10, so a unit 12 units from the player is despawned, and a friendly
    /// cocoon is then destroyed as well.
    /// </summary>
    private void Update()
    {
        if (Time.time > _checkNextTime)
        {
            // Adding the interval keeps a steady cadence. After a long gap, the checks catch up
            // one step per frame.
            _checkNextTime += _checkInterval;
            // enemy spawned by timer
            if (_spawnedUnit == null && !_spawnedUnitDead && _timerTriggered && Time.time > _enemySpawnTime)
            {
                _reward = false;
                SpawnEnemy(false);
            }
            else
            {
                if (_spawnedUnit != null)
                {
                    if (_playerTransform == null || Vector2.Distance(_playerTransform.position, _spawnedUnit.transform.position) > (_customDespawnRange > 0 ? _customDespawnRange : 10))
                    {
                        DeSpawn();
                        if (_spawnedFriendly)
                        {
                            Destroy(gameObject);
                        }
                    }
                }
            }
        }
    }
}
