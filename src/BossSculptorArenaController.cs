/*
 * Runs a two-stage boss arena. When the spawned NPC's encounter completes, CFirstStageStart swaps
 * the NPC for the boss and starts the mirror stage. In stage 0, broken mirrors are queued, Update
 * sends a repair unit after a random cooldown, and CGarden keeps disabling the mirrors and
 * dropping tentacles under the player. Depleting the shared second health bar leads, through an
 * optional event tree, into CStageTransfer. After that, the boss's global attack requests map onto
 * spear groups and a scripted pace breaker. Boss death unwinds all attacks, runs a final event
 * tree and ends in the outro and credits.
 */
using System.Collections;
using System.Collections.Generic;
using MoonscarsUI;
using ScriptedEvents;
using UnityEngine;

/// <summary>
/// General arena configuration and edge-case scripting (game over, intros, mirror repair, etc)
/// </summary>
public class BossSculptorArenaController : MonoBehaviour
{
    [Header("General Setup")]
    [SerializeField] private UnitSpawner _npcEncounterSpawner;
    [SerializeField] private CameraZoneArena _customCamera;
    [SerializeField] private Door _doorEntrance;
    [SerializeField] private MusicPlayHorizontal _musicController;
    [SerializeField] private TriggerReceiver _triggerStartMusic;

    [Header("Stage 1")]
    [SerializeField] private SculptorMirror[] _mirrors;
    [SerializeField] private UnitControllerBossSculptor _sculptorPrefab;
    [SerializeField] private string _sculptorID;
    [SerializeField] private Transform _sculptorSpawnPos;
    /// <summary>
    /// Shared health entity passed to every spawned repair unit through Init. Its OnDeath,
    /// subscribed in Awake, is what ends stage 1.
    /// </summary>
    [SerializeField] private HealthEntity _theFirstOneHealthEntity;
    [SerializeField] private UnitControllerBossTheFirstOne _theFirstOnePrefab;
    [SerializeField] private string _theFirstOneID;
    /// <summary>
    /// Seconds range (x to y) for the delay before a broken mirror is repaired. It is read with
    /// float Random.Range, so either end can occur.
    /// </summary>
    [SerializeField] private Vector2 _mirrorRepairCooldownRange;
    [SerializeField] private Transform _wandaJumpLimitLeft;
    [SerializeField] private Transform _wandaJumpLimitRight;

    [SerializeField] private float _gardenInitialWait;
    [SerializeField] private float _gardenPrepareTime;
    [SerializeField] private Vector2 _gardenCooldownRange;
    [SerializeField] private BossWandaTentacle _tentaclePrefab;
    [SerializeField] private float _tentacleInterval;
    /// <summary>
    /// Read with int Random.Range, so y is exclusive: a range of (2, 5) spawns 2, 3 or 4 tentacles
    /// per garden cycle.
    /// </summary>
    [SerializeField] private Vector2Int _tentacleCountRange;
    [SerializeField] private Transform _tentacleSpawnPosY;

    [Header("Stage Transfer")]
    [SerializeField] private EventTreeSO _eventBeforeTheFirstOneDeath;

    [Header("Stage 2")]
    [SerializeField] private GlobalSpearsGroup _spearsVertical;
    [SerializeField] private GlobalSpearsGroup _spearsFan;
    [SerializeField] private GlobalSpearsGroup _spearsHorizontal;
    [SerializeField] private GlobalSpearsGroup[] _spearsLateral;
    [SerializeField] private GlobalSpearsGroup[] _spearsBoomerang;
    [SerializeField] private GameObject _angelPrefab;

    [Header("Pace Breaker")]
    [SerializeField] private Transform _paceBreakerSculptorFlyPos;
    [SerializeField] private Transform _paceBreakerSculptorLandPos;
    [SerializeField] private GlobalSpearsGroup _paceBreakerLateralSpears;
    [SerializeField] private float _paceBreakerWaitSpearsDeployToLaunch = 1f;
    [SerializeField] private float _paceBreakerWaitSpearsAfterLaunch = 1f;

    [Header("Finish")]
    [SerializeField] private EventTreeSO _eventOnSculptorDeath;
    [SerializeField] private TriggerReceiver _triggerBossKneel;

    private PlayerController _player;
    private UnitControllerNPCSculptor _npcSculptorEncounter;
    /// <summary>
    /// -1 before the fight, 0 during the mirror stage, 1 from CStageTransfer on. Update only
    /// schedules repairs while it is 0.
    /// </summary>
    private int _stage = -1;

    /// <summary>
    /// Mirrors currently Broken, kept free of duplicates by OnMirrorStateChanged. StartMirrorRepair
    /// picks its target from this list.
    /// </summary>
    private List<SculptorMirror> _mirrorsBroken = new List<SculptorMirror>();
    private UnitControllerBossSculptor _sculptorInstance;
    /// <summary>
    /// Set while a repair unit exists and cleared when its repair finishes or stage 2 begins.
    /// CGarden and Update both wait for it to be null.
    /// </summary>
    private UnitControllerBossTheFirstOne _theFirstOneInstance;
    /// <summary>
    /// Time.time at which the next repair may start. 0 means nothing is scheduled, which Update's
    /// &gt; 1 test treats as off.
    /// </summary>
    private float _nextMirrorRepairTime;
    private Coroutine _gardenCoroutine;
    /// <summary>
    /// True from when CGarden disables the mirrors until it restores them, so Update never starts a
    /// repair mid-garden.
    /// </summary>
    private bool _gardenActive;
    /// <summary>
    /// Kept so the death sequence can stop a running pace breaker and land the sculptor itself.
    /// </summary>
    private Coroutine _paceBreakerCoroutine;

    // Initial Encounter with NPC Sculptor

    private IEnumerator CFirstStageStart()
    {
        // Hold screen black (to show UI again when finished)
        var blackScreenController = ScreenUIController.Instance.BlackScreenController;
        // The fade hides the NPC being destroyed and the boss being spawned, so the swap is not
        // visible.
        yield return blackScreenController.FadeIn(3f, Color.black);

        // Hover away
        _npcSculptorEncounter.StartLevitation(1.5f, 3f);
        yield return new WaitForSeconds(1f);

        // Cleanup
        Destroy(_npcSculptorEncounter.gameObject);
        Destroy(_npcEncounterSpawner.gameObject);

        // Default state creation

        _sculptorInstance =
            Instantiate(_sculptorPrefab, _sculptorSpawnPos.position, Quaternion.identity, transform);
        _sculptorInstance.UnitID = _sculptorID;
        ScreenUIController.Instance.ShowUnitHealthbar(_sculptorInstance, Constants.Localization
            .BossNamesTerms[Constants.EBossNames.SculptorHimself].ToLocalized());

        ScreenUIController.Instance.ShowUnitHealthbar2(_theFirstOneHealthEntity, Constants.Localization
            .BossNamesTerms[Constants.EBossNames.SculptorFirstOne].ToLocalized());

        foreach (var mirror in _mirrors) mirror.Activate();

        // Stage 0 enables repair scheduling in Update. The three handlers subscribed here are
        // removed in CDelayedSculptorHealthReachedZero or OnDestroy.
        _stage = 0;
        _sculptorInstance.OnHealthReachedZeroAction += OnSculptorHealthReachedZero;
        _sculptorInstance.OnInvokedGlobal += OnSculptorInvokedGlobal;
        _sculptorInstance.OnPaceBreakerStarted += OnSculptorPaceBreakerStarted;

        // The handle lets OnTheFirstOneHealthDepleted stop this endless loop when stage 1 ends.
        _gardenCoroutine = StartCoroutine(CGarden());

        _customCamera.Activate();

        yield return new WaitForSeconds(.5f);

        yield return ScreenUIController.Instance.BlackScreenController.FadeOut();
    }

    // First Stage (Fight 1)

    private void StartMirrorRepair()
    {
        // Spawn First One and start repair
        var mirror = _mirrorsBroken[Random.Range(0, _mirrorsBroken.Count)];
        // Update calls this only when at least one mirror is broken, and int Random.Range excludes
        // its upper bound, so the index above lands inside the list.
        var spawnPos = mirror.TheFirstOnePosition.position;
        spawnPos.z = -0.95f;
        _theFirstOneInstance =
            Instantiate(_theFirstOnePrefab, spawnPos, Quaternion.identity, transform);

        _theFirstOneInstance.Init(mirror, _theFirstOneHealthEntity, _theFirstOneID);
        // OnMirrorRepairDone clears the instance, which lets both the garden loop and the repair
        // scheduling in Update continue.
        _theFirstOneInstance.OnMirrorRepairDone += OnMirrorRepairDone;
    }

    private IEnumerator CGarden()
    {
        // Initial wait
        yield return new WaitForSeconds(_gardenInitialWait);

        // The loop has no exit condition; only StopCoroutine in OnTheFirstOneHealthDepleted ends
        // it.
        while (true)
        {
            // Avoid invoking when troll is actively repairing mirror
            while (_theFirstOneInstance != null)
                yield return new WaitForSeconds(0.5f);

            // Grab prev states of mirrors, and set them all to inactive
            _gardenActive = true;
            // Saves each mirror's state by index, so the restore loop below puts back what each
            // mirror had before the garden, whether Nominal, Broken or otherwise.
            List<SculptorMirror.EMirrorState> mirrorOldState = new List<SculptorMirror.EMirrorState>(_mirrors.Length);
            for (int i = 0; i < _mirrors.Length; i++)
                mirrorOldState.Add(_mirrors[i].CurrentState);

            for (int i = 0; i < _mirrors.Length; i++)
                _mirrors[i].SwitchState(SculptorMirror.EMirrorState.Inactive);

            // Little cooldown before the entire function
            yield return new WaitForSeconds(_gardenPrepareTime);

            // Spawn tentacles  
            int count = Random.Range(_tentacleCountRange.x, _tentacleCountRange.y);
            for (int i = 0; i < count; i++)
            {
                // spawn tentacle
                var tentaclePos = _tentacleSpawnPosY.position.y;
                // The player's x is read again for each tentacle, at the fixed height of
                // _tentacleSpawnPosY, so successive tentacles follow a moving player.
                Vector2 tentacleSpawnPos = new Vector2(_player.transform.position.x, tentaclePos);
                var tentacle = Instantiate(_tentaclePrefab, transform);
                tentacle.Init(tentacleSpawnPos, false, false, true);

                // wait before spawning next tentacle
                yield return new WaitForSeconds(_tentacleInterval);
            }

            // Restore states
            for (int i = 0; i < _mirrors.Length; i++)
                _mirrors[i].SwitchState(mirrorOldState[i]);

            // Cleared only after the states are restored; Update waits for this before scheduling
            // repairs again.
            _gardenActive = false;

            // Cooldown last
            yield return new WaitForSeconds(Random.Range(_gardenCooldownRange.x, _gardenCooldownRange.y));
        }
    }

    private IEnumerator CStageTransfer()
    {
        // Setting stage 1 first stops Update from starting a repair during the transfer.
        _stage = 1;
        _musicController.TransitionToNext();

        // Cleanup: First one anim, player invincibility
        _player.HealthEntity.IgnoreDamageRetain();
        // The player's IgnoreDamageRetain just above is paired with the IgnoreDamageRelease after
        // the closing fade, so the player takes no damage through the whole transfer.
        _theFirstOneInstance.FallAndDie();

        yield return new WaitForSeconds(.5f);

        // Cleanup: Scene
        yield return ScreenUIController.Instance.BlackScreenController.FadeIn(2f, Color.black);
        // Destroyed while the screen is black; nulling the field keeps the null checks in
        // OnPlayerDeath, CGarden and Update accurate.
        Destroy(_theFirstOneInstance.gameObject);
        _theFirstOneInstance = null;

        for (int i = 0; i < _mirrors.Length; i++)
        {
            // Mirrors not flagged ShouldBreakOnStage2 are reset to Nominal with an empty spawn
            // list. They are the only candidates for SummonAngel afterwards.
            if (!_mirrors[i].ShouldBreakOnStage2)
            {
                _mirrors[i].SwitchState(SculptorMirror.EMirrorState.Nominal);
                _mirrors[i].ClearSpawnList();
            }
        }

        _sculptorInstance.InitStage2();
        yield return new WaitForSeconds(.5f);

        yield return ScreenUIController.Instance.BlackScreenController.FadeOut();
        _player.HealthEntity.IgnoreDamageRelease();
    }

    private IEnumerator CPaceBreaker()
    {
        // Scripted sequence: recall the vertical and fan spears, run three deploy-and-launch
        // volleys of vertical spears, fire the lateral group and wait for its return, run one more
        // vertical volley, then land the sculptor.
        _sculptorInstance.SetPaceBreakerFlyTransform(_paceBreakerSculptorFlyPos);

        // Groups that are out are recalled first, so the sequence starts from idle spears.
        if (!_spearsVertical.IsAvailable)
            _spearsVertical.LaunchExpedite();
        if (!_spearsFan.IsAvailable)
            _spearsFan.LaunchExpedite();

        yield return new WaitForSeconds(1f);
        _spearsVertical.Deploy();

        yield return new WaitForSeconds(_paceBreakerWaitSpearsDeployToLaunch);
        _spearsVertical.LaunchExpedite();

        yield return new WaitForSeconds(_paceBreakerWaitSpearsAfterLaunch);
        _spearsVertical.Deploy();

        yield return new WaitForSeconds(_paceBreakerWaitSpearsDeployToLaunch);
        _spearsVertical.LaunchExpedite();

        yield return new WaitForSeconds(_paceBreakerWaitSpearsAfterLaunch);
        _spearsVertical.Deploy();

        yield return new WaitForSeconds(_paceBreakerWaitSpearsDeployToLaunch);
        _spearsVertical.LaunchExpedite();

        yield return new WaitForSeconds(_paceBreakerWaitSpearsAfterLaunch);
        _paceBreakerLateralSpears.Deploy();

        // Polls every frame until the lateral group reports available again, so the next volley
        // waits however long that takes.
        do
        {
            yield return null;
        } while (!_paceBreakerLateralSpears.IsAvailable);

        yield return new WaitForSeconds(_paceBreakerWaitSpearsAfterLaunch);
        _spearsVertical.Deploy();

        yield return new WaitForSeconds(_paceBreakerWaitSpearsDeployToLaunch);
        _spearsVertical.LaunchExpedite();

        yield return new WaitForSeconds(_paceBreakerWaitSpearsAfterLaunch);
        // The landing is the last step; if the coroutine is stopped early, the death sequence
        // performs the landing instead.
        _sculptorInstance.SetPaceBreakerLandToTransform(_paceBreakerSculptorLandPos);
    }

    private IEnumerator CDelayedSculptorHealthReachedZero()
    {
        // Stop music, preventively deactivate sculpture attacks, block damage for player
        _musicController.EndMusic();
        // Unsubscribing first means no new global attack or pace breaker can start while the death
        // sequence plays.
        _sculptorInstance.OnHealthReachedZeroAction -= OnSculptorHealthReachedZero;
        _sculptorInstance.OnInvokedGlobal -= OnSculptorInvokedGlobal;
        _sculptorInstance.OnPaceBreakerStarted -= OnSculptorPaceBreakerStarted;
        // Retained here and released only after any pace breaker landing, right before the death
        // event tree starts.
        _player.PlayerPawn.HealthEntityPlayer.IgnoreDamageRetain();
        _sculptorInstance.SetBehaviourActive(false);

        yield return new WaitForSeconds(2f);

        // Break mirrors that are intact
        for (int i = 0; i < _mirrors.Length; i++)
        {
            // Only mirrors still Nominal lose their units and go Inactive; mirrors in any other
            // state are left as they are.
            if (_mirrors[i].CurrentState == SculptorMirror.EMirrorState.Nominal)
            {
                _mirrors[i].KillUnits();
                _mirrors[i].SwitchState(SculptorMirror.EMirrorState.Inactive);
            }
        }

        // Return interrupted coroutines to starting positions
        // And wait till its done
        if (_paceBreakerCoroutine != null)
        {
            // Stopping the coroutine skips its final landing step. So the lateral spears are
            // recalled and the landing is done here, and the death event tree starts only in the
            // landing callback.
            StopCoroutine(_paceBreakerCoroutine);
            _paceBreakerCoroutine = null;

            if (!_paceBreakerLateralSpears.IsAvailable)
                _paceBreakerLateralSpears.LaunchExpedite();
            _sculptorInstance.SetPaceBreakerLandToTransform(_paceBreakerSculptorLandPos, () =>
            {
                _player.PlayerPawn.HealthEntityPlayer.IgnoreDamageRelease();
                EventTreeFacade.Instance.RunEventTree(_eventOnSculptorDeath).OnEventTreeCompleted +=
                    OnSculptorDeathEventCompleted;
            });
        }
        else
        {
            // Without a running pace breaker, the death event tree starts right away.
            _player.PlayerPawn.HealthEntityPlayer.IgnoreDamageRelease();
            EventTreeFacade.Instance.RunEventTree(_eventOnSculptorDeath).OnEventTreeCompleted +=
                OnSculptorDeathEventCompleted;
        }

        // retrieve all spears
        if (!_spearsVertical.IsAvailable)
            _spearsVertical.LaunchExpedite();
        // This recall runs immediately after the branch above and does not wait for the landing
        // callback. Every spear group still out is launched back.
        if (!_spearsFan.IsAvailable)
            _spearsFan.LaunchExpedite();
        if (!_spearsHorizontal.IsAvailable)
            _spearsHorizontal.LaunchExpedite();

        for (int i = 0; i < _spearsLateral.Length; i++)
        {
            if (!_spearsLateral[i].IsAvailable)
                _spearsLateral[i].LaunchExpedite();
        }

        for (int i = 0; i < _spearsBoomerang.Length; i++)
        {
            if (!_spearsBoomerang[i].IsAvailable)
                _spearsBoomerang[i].LaunchExpedite();
        }
    }

    // General

    private void OnPlayerDeath(UnitController player)
    {
        // Unsubscribes itself, so this runs once. The boss checks below handle each boss being
        // absent before spawn or after cleanup.
        _player.OnDeathCallback -= OnPlayerDeath;

        _customCamera.Deactivate();

        if (_sculptorInstance != null)
            _sculptorInstance.HealthEntity.IgnoreDamageRetain();

        if (_theFirstOneInstance != null && _theFirstOneHealthEntity != null)
            _theFirstOneHealthEntity.IgnoreDamageRetain();
    }

    private void OnTriggerStartMusic()
    {
        _musicController.StartMusic();
    }

    // Sculptor intro

    private void OnEncounterNPCSpawned(UnitSpawner spawner, UnitController unit)
    {
        _npcSculptorEncounter = unit as UnitControllerNPCSculptor;
        _npcSculptorEncounter.OnEncounterComplete += OnNpcSculptorEncounterComplete;
    }

    private void OnNpcSculptorEncounterComplete()
    {
        // Unsubscribing before starting the coroutine means a repeated completion cannot start the
        // fight twice.
        _npcSculptorEncounter.OnEncounterComplete -= OnNpcSculptorEncounterComplete;
        _doorEntrance.Toggle(true);

        StartCoroutine(CFirstStageStart());
    }

    // First Stage (Fight 1)

    private void OnMirrorStateChanged(SculptorMirror mirror, SculptorMirror.EMirrorState newState)
    {
        // Keeps _mirrorsBroken matching mirror states: a Broken state adds the mirror once, and
        // any other state removes it.
        if (newState == SculptorMirror.EMirrorState.Broken)
        {
            if (!_mirrorsBroken.Contains(mirror))
            {
                _mirrorsBroken.Add(mirror);
                // Only the first break starts the timer; later breaks keep the pending time.
                // Example: with range (4, 8) and a first break at Time.time 20, the repair becomes
                // due between 24 and 28.
                if (_mirrorsBroken.Count == 1)
                    _nextMirrorRepairTime = Time.time + Random.Range(_mirrorRepairCooldownRange.x,
                        _mirrorRepairCooldownRange.y);
            }
        }
        else if (_mirrorsBroken.Contains(mirror))
            _mirrorsBroken.Remove(mirror);
    }

    private void OnMirrorRepairDone(SculptorMirror mirror)
    {
        _theFirstOneInstance.OnMirrorRepairDone -= OnMirrorRepairDone;

        _theFirstOneInstance.ResetHealthEntity();
        _theFirstOneInstance = null;
        // With mirrors still broken, the next repair is scheduled from now. Otherwise 0 disables
        // scheduling until OnMirrorStateChanged sees a new first break.
        _nextMirrorRepairTime = _mirrorsBroken.Count > 0
            ? Time.time + Random.Range(_mirrorRepairCooldownRange.x, _mirrorRepairCooldownRange.y)
            : 0;
    }

    private void OnTheFirstOneHealthDepleted(int deathAnim)
    {
        // Unsubscribed first, so OnMirrorRepairDone can no longer null the instance that
        // AbortHealAndKneel and CStageTransfer use.
        _theFirstOneInstance.OnMirrorRepairDone -= OnMirrorRepairDone;

        // Break all mirrors, destroy units and healthbars
        for (int i = 0; i < _mirrors.Length; i++)
        {
            _mirrors[i].SwitchState(SculptorMirror.EMirrorState.Inactive);
            _mirrors[i].KillUnits();
            _mirrors[i].HideHealthbar();
        }

        // Stop garden coroutine
        if (_gardenCoroutine != null)
        {
            // Stopped here because CGarden's loop never ends on its own.
            StopCoroutine(_gardenCoroutine);
            _gardenCoroutine = null;
        }

        _theFirstOneInstance.AbortHealAndKneel();
        var ev = EventTreeFacade.Instance.RunEventTree(_eventBeforeTheFirstOneDeath);
        // RunEventTree may return null; the transfer then starts immediately instead of after the
        // tree completes.
        if (ev != null)
            ev.OnEventTreeCompleted += OnFirstOneBeforeDeathEventCompleted;
        else
            StartCoroutine(CStageTransfer());
    }

    private void OnFirstOneBeforeDeathEventCompleted(EventTreeSO finishedEvent, bool completed)
    {
        finishedEvent.OnEventTreeCompleted -= OnFirstOneBeforeDeathEventCompleted;
        StartCoroutine(CStageTransfer());
    }

    // Stage 2

    private void OnSculptorHealthReachedZero()
    {
        // The defeat broadcast goes out at once, before the delayed death sequence has run.
        StartCoroutine(CDelayedSculptorHealthReachedZero());

        EventMessenger.Broadcast<EventBossDefeated>(new()
            { BossType = EventBossDefeated.EBossType.Sculptor });
    }

    private void OnTriggerBossKneel()
    {
        _sculptorInstance.FaceTarget(_player.transform.position, false, true);
        _sculptorInstance.Kneel();
    }

    private void OnSculptorDeathEventCompleted(EventTreeSO ev, bool completed)
    {
        ev.OnEventTreeCompleted -= OnSculptorDeathEventCompleted;
        // Die is called only after the death event tree completes, separate from the earlier
        // health-zero event.
        _sculptorInstance.HealthEntity.Die(0);

        // Show announcment again
        ScreenUIController.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.BossKilled);
        StartCoroutine(CEndGame());
    }

    private IEnumerator CEndGame()
    {
        yield return new WaitForSeconds(2f);
        // The fade-in callback runs the outro cutscene, and the cutscene callback clears the black
        // screen and opens the credits.
        yield return ScreenUIController.Instance.BlackScreenController.FadeIn(3f, Color.black, false, () =>
        {
            // Run outro
            _customCamera.Deactivate();
            CutsceneManager.Instance.RunCutscene(Constants.ECutscenes.Outro, false, () =>
            {
                // Play credits
                ScreenUIController.Instance.BlackScreenController.FadeOut(0, null, true);
                SceneController.Instance.GoToMainMenuCredits();
            });
        });
    }

    private void OnSculptorInvokedGlobal(UnitControllerBossSculptor.EGlobalAttacks attack)
    {
        // Each request is ignored while its group is busy. Availability is also pushed to the
        // sculptor by OnSpearsAvailabilityChanged.
        if (attack == UnitControllerBossSculptor.EGlobalAttacks.SpearsVertical && _spearsVertical.IsAvailable)
            _spearsVertical.Deploy();
        else if (attack == UnitControllerBossSculptor.EGlobalAttacks.SpearsFan && _spearsFan.IsAvailable)
            _spearsFan.Deploy();
        else if (attack == UnitControllerBossSculptor.EGlobalAttacks.SpearsHorizontal && _spearsHorizontal.IsAvailable)
            _spearsHorizontal.Deploy();
        else if (attack == UnitControllerBossSculptor.EGlobalAttacks.SpearsLateral)
        {
            // This asks only whether any lateral group is available. The group then deployed is
            // chosen by int Random.Range over the whole array.
            bool isAnyAvailable = false;
            for (int i = 0; i < _spearsLateral.Length; i++)
                isAnyAvailable |= _spearsLateral[i].IsAvailable;

            if (isAnyAvailable)
            {
                var launcherIndex = Random.Range(0, _spearsLateral.Length);
                _spearsLateral[launcherIndex].Deploy();
            }
        }
        else if (attack == UnitControllerBossSculptor.EGlobalAttacks.SpearBoomerang)
        {
            bool isAnyAvailable = false;
            for (int i = 0; i < _spearsBoomerang.Length; i++)
                isAnyAvailable |= _spearsBoomerang[i].IsAvailable;

            if (isAnyAvailable)
            {
                var launcherIndex = Random.Range(0, _spearsBoomerang.Length);
                _spearsBoomerang[launcherIndex].Deploy();
            }
        }
        else if (attack == UnitControllerBossSculptor.EGlobalAttacks.SummonAngel)
        {
            // Pick useful mirror location
            var mirrorChoices = new List<SculptorMirror>();
            // Only mirrors kept for stage 2 by CStageTransfer are candidates for the angel.
            for (int i = 0; i < _mirrors.Length; i++)
            {
                if (!_mirrors[i].ShouldBreakOnStage2)
                    mirrorChoices.Add(_mirrors[i]);
            }

            mirrorChoices[Random.Range(0, mirrorChoices.Count)].Spawn(_angelPrefab);
        }
    }

    private void OnSpearsAvailabilityChanged(GlobalSpearsGroup group, bool newStatus)
    {
        // Availability events arriving before the boss is spawned are dropped.
        if (_sculptorInstance == null)
            return;

        // Vertical and fan share their flags: a change in either group sets both attacks to the
        // same status.
        if (group == _spearsVertical || group == _spearsFan)
        {
            _sculptorInstance.SetGlobalAvailable(UnitControllerBossSculptor.EGlobalAttacks.SpearsVertical, newStatus);
            _sculptorInstance.SetGlobalAvailable(UnitControllerBossSculptor.EGlobalAttacks.SpearsFan, newStatus);
        }
        else if (group == _spearsHorizontal)
            _sculptorInstance.SetGlobalAvailable(UnitControllerBossSculptor.EGlobalAttacks.SpearsHorizontal, newStatus);
        else
        {
            for (int i = 0; i < _spearsLateral.Length; i++)
            {
                if (_spearsLateral[i] == group)
                    _sculptorInstance.SetGlobalAvailable(UnitControllerBossSculptor.EGlobalAttacks.SpearsLateral,
                        newStatus);
            }

            // Any boomerang group changing sets the single SpearBoomerang flag, so the latest
            // change from any group decides it.
            for (int i = 0; i < _spearsBoomerang.Length; i++)
            {
                if (_spearsBoomerang[i] == group)
                    _sculptorInstance.SetGlobalAvailable(UnitControllerBossSculptor.EGlobalAttacks.SpearBoomerang,
                        newStatus);
            }
        }
    }

    private void OnSculptorPaceBreakerStarted()
    {
        // The handle is kept so CDelayedSculptorHealthReachedZero can stop and unwind this
        // sequence.
        _paceBreakerCoroutine = StartCoroutine(CPaceBreaker());
    }

    private void Awake()
    {
        // Every subscription made here is removed again in OnDestroy.
        _player = SceneController.Instance.Player;
        _player.OnDeathCallback += OnPlayerDeath;
        _triggerStartMusic.OnReceivedTriggerSimple += OnTriggerStartMusic;
        _triggerBossKneel.OnReceivedTriggerSimple += OnTriggerBossKneel;

        _npcEncounterSpawner.OnUnitSpawned += OnEncounterNPCSpawned;

        for (int i = 0; i < _mirrors.Length; i++)
        {
            _mirrors[i].OnMirrorChangedState += OnMirrorStateChanged;
            // Every mirror gets the same horizontal limits, taken from the x positions of the two
            // limit transforms.
            _mirrors[i].WandaJumpLimitsX = new Vector2(_wandaJumpLimitLeft.position.x, _wandaJumpLimitRight.position.x);
        }

        _theFirstOneHealthEntity.OnDeath += OnTheFirstOneHealthDepleted;

        _spearsVertical.OnAvailabilityChanged += OnSpearsAvailabilityChanged;
        _spearsFan.OnAvailabilityChanged += OnSpearsAvailabilityChanged;
        _spearsHorizontal.OnAvailabilityChanged += OnSpearsAvailabilityChanged;
        for (int i = 0; i < _spearsLateral.Length; i++)
            _spearsLateral[i].OnAvailabilityChanged += OnSpearsAvailabilityChanged;

        for (int i = 0; i < _spearsBoomerang.Length; i++)
            _spearsBoomerang[i].OnAvailabilityChanged += OnSpearsAvailabilityChanged;
    }

    private void OnDestroy()
    {
        _player.OnDeathCallback -= OnPlayerDeath;
        _triggerStartMusic.OnReceivedTriggerSimple -= OnTriggerStartMusic;
        _triggerBossKneel.OnReceivedTriggerSimple -= OnTriggerBossKneel;
        _npcEncounterSpawner.OnUnitSpawned -= OnEncounterNPCSpawned;
        if (_npcSculptorEncounter != null)
            _npcSculptorEncounter.OnEncounterComplete -= OnNpcSculptorEncounterComplete;
        for (int i = 0; i < _mirrors.Length; i++)
            _mirrors[i].OnMirrorChangedState -= OnMirrorStateChanged;

        _theFirstOneHealthEntity.OnDeath -= OnTheFirstOneHealthDepleted;

        // Sculptor handlers are removed only if a sculptor was spawned.
        if (_sculptorInstance != null)
        {
            _sculptorInstance.OnHealthReachedZeroAction -= OnSculptorHealthReachedZero;
            _sculptorInstance.OnInvokedGlobal -= OnSculptorInvokedGlobal;
            _sculptorInstance.OnPaceBreakerStarted -= OnSculptorPaceBreakerStarted;
        }

        _spearsVertical.OnAvailabilityChanged -= OnSpearsAvailabilityChanged;
        _spearsFan.OnAvailabilityChanged -= OnSpearsAvailabilityChanged;
        _spearsHorizontal.OnAvailabilityChanged -= OnSpearsAvailabilityChanged;
        for (int i = 0; i < _spearsLateral.Length; i++)
            _spearsLateral[i].OnAvailabilityChanged -= OnSpearsAvailabilityChanged;

        for (int i = 0; i < _spearsBoomerang.Length; i++)
            _spearsBoomerang[i].OnAvailabilityChanged -= OnSpearsAvailabilityChanged;
    }

    private void Update()
    {
        // Repairs are scheduled only in stage 0 and never while the garden has the mirrors
        // disabled.
        if (_stage == 0 && !_gardenActive)
        {
            // Check if cooldown and repair is possible
            if (_nextMirrorRepairTime > 1 && Time.time > _nextMirrorRepairTime &&
                _mirrorsBroken.Count > 0 && _theFirstOneInstance == null)
            {
                // Clearing the time before spawning stops this from firing again next frame;
                // OnMirrorRepairDone sets the next time.
                _nextMirrorRepairTime = 0;
                StartMirrorRepair();
            }
        }
    }
}
