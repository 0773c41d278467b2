/*
 * Runs the Laios boss encounter once the player enters the arena trigger. The trigger is armed in
 * Awake only if the completion flag is unset or false. The first entry runs an optional pre-spawn
 * event tree and then the spawn coroutine, which activates the arena camera, starts the music and
 * begins the fight. Only after that are the boss death and phase-transition events hooked. Boss
 * death saves the flag, changes the moon state, shows announcements and, two seconds later, runs
 * the death event and releases the camera.
 */
using System.Collections;
using ScriptedEvents;
using SaveSystem;
using MoonscarsUI;
using UnityEngine;

public class BossLaiosArenaController : MonoBehaviour
{
    /// <summary>
    /// Seconds the music plays before the fight starts, waited in real time.
    /// </summary>
    [SerializeField] private float _musicIntroDuration = 3.7f;

    [SerializeField]
    private PlayerTrigger _playerTriggerArena;

    [SerializeField]
    private CameraZoneArena _customCamera;

    [SerializeField]
    private LaiosController _laiosController;

    [SerializeField]
    private string _spawnSoundID;

    /// <summary>
    /// Total time from the spawn sound to StartFight; the music starts _musicIntroDuration before
    /// the end.
    /// </summary>
    [SerializeField]
    private float _spawnDelay;

    /// <summary>
    /// Chooses the moon outcome on boss death: true sets a blood moon, false turns moonhunger off
    /// with a message.
    /// </summary>
    [SerializeField]
    private bool _setMoonStatusBlood;

    [SerializeField]
    private MusicPlayHorizontal _musicController;

    [Space]
    [SerializeField]
    [GlobalFlag]
    private string _useFlag;

    [SerializeField]
    private EventTreeSO _beforeSpawnEvent;

    [SerializeField]
    private EventTreeSO _onDeathEvent;

    private PlayerController _player;

    private IEnumerator CLateSpawn()
    {
        AudioController.Play(_spawnSoundID, _laiosController.transform.position);
        Singleton<CameraController>.Instance.SetCameraTargetPosition(Vector2.zero);

        _customCamera.Activate();

        // For example, with _spawnDelay 5 and the default 3.7, this waits 1.3 scaled seconds and
        // the next wait 3.7 real seconds, so the fight starts about 5 seconds after the spawn
        // sound.
        yield return new WaitForSeconds(_spawnDelay - _musicIntroDuration);

        _musicController.StartMusic();
        yield return new WaitForSecondsRealtime(_musicIntroDuration);

        _laiosController.StartFight();

        // Boss events are subscribed only once the fight has started, so a death before this point
        // does not reach OnBossDeath.
        _laiosController.OnDeath += OnBossDeath;
        _laiosController.OnTransitioning += OnTransitioning;
    }

    private void OnTransitioning()
    {
        _musicController.TransitionToNext();
    }

    private IEnumerator CLateDespawn()
    {
        yield return new WaitForSeconds(2f);
        if (_onDeathEvent != null)
        {
            Singleton<EventTreeFacade>.Instance.RunEventTree(_onDeathEvent);
        }
        _customCamera.Deactivate();
    }

    private void OnPlayerTriggerArenaEnter(PlayerTrigger trigger, PlayerController player)
    {
        // _player is never cleared, so only the first entry starts the fight, even after the
        // player dies.
        if (_player == null)
        {
            player.OnDeathCallback += OnPlayerDeath;
            _player = player;
            if (_beforeSpawnEvent == null)
            {
                StartCoroutine(CLateSpawn());
            }
            else
            {
                // The spawn is deferred until the pre-spawn event tree reports completion.
                Singleton<EventTreeFacade>.Instance.RunEventTree(_beforeSpawnEvent).OnEventTreeCompleted += delegate
                {
                    StartCoroutine(CLateSpawn());
                };
            }
        }
    }

    private void OnPlayerDeath(UnitController player)
    {
        player.OnDeathCallback -= OnPlayerDeath;
        // On player death only the camera is released; the boss subscriptions stay until this
        // object is destroyed.
        _customCamera.Deactivate();
    }

    private void OnBossDeath()
    {
        SavesHandler.ActiveSave.GlobalFlags.SetFlag(_useFlag, value: true);
        _laiosController.OnDeath -= OnBossDeath;
        _laiosController.OnTransitioning -= OnTransitioning;
        // _player is set before the fight can start, so it is non-null here.
        _player.OnDeathCallback -= OnPlayerDeath;

        _musicController.EndMusic();
        if (!_setMoonStatusBlood)
        {
            SavesHandler.ActiveSave.WorldData.SetMoonhungerActive(value: false);
            Singleton<ScreenUIController>.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.MoonhungerOff);
            Singleton<ScreenUIController>.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.MoonhungerOff);
        }
        else
        {
            SavesHandler.ActiveSave.WorldData.SetMoonStatus(WorldData.EMoonStatus.BloodMoon);
        }
        Singleton<ScreenUIController>.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.PristineKilled);
        // The despawn waits 2 scaled seconds before the death event tree runs and the camera is
        // released.
        StartCoroutine(CLateDespawn());
    }

    private void Awake()
    {
        bool shouldArm = false;
        // An empty flag name means the arena always arms.
        if (string.IsNullOrEmpty(_useFlag))
        {
            shouldArm = true;
        }
        else
        {
            bool? flagValue = SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_useFlag);
            // A missing flag counts the same as false.
            if (!flagValue.HasValue || !flagValue.Value)
            {
                shouldArm = true;
            }
        }

        if (shouldArm)
        {
            _playerTriggerArena.OnPlayerEnter += OnPlayerTriggerArenaEnter;
        }
    }

    private void OnDestroy()
    {
        _playerTriggerArena.OnPlayerEnter -= OnPlayerTriggerArenaEnter;
        if (_player != null)
        {
            _player.OnDeathCallback -= OnPlayerDeath;
        }
        // Unity's overloaded null check skips an already destroyed boss.
        if (_laiosController != null)
        {
            _laiosController.OnDeath -= OnBossDeath;
            _laiosController.OnTransitioning -= OnTransitioning;
        }
    }
}
