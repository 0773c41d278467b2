/*
 * Runs the Wanda boss fight as a chain of event handlers. Awake skips the fight if the saved
 * defeat flag is set; otherwise it hooks the NPC spawner and the player's death. When the NPC
 * kneels, an event tree runs, and its completion closes the arena and transforms the NPC. The
 * NPC's death spawns stage 1 with passive tentacles and music. Stage 1's transformation swaps in
 * stage 2, and stage 2's death saves the flag, turns Moonhunger off and releases the arena. Each
 * handler unsubscribes itself where it must fire only once.
 */
using MoonscarsUI;
using SaveSystem;
using ScriptedEvents;
using UnityEngine;

public class BossWandaArenaController : MonoBehaviour
{
	[SerializeField] private UnitSpawner _spawnerNPC;
	[SerializeField] private EventTreeSO _eventPreTransformBoss;
	[SerializeField] private EventTreeSO _onDeathEvent;
	[SerializeField] private UnitControllerBossWanda1 _prefabWanda1;
	[SerializeField] private UnitControllerBossWanda2 _prefabWanda2;
	[SerializeField] private BossWandaTentacleController _tentacleController;
	[SerializeField] private CameraZoneArena _customCamera;
	[SerializeField, Space] private Transform _wanda2JumpLimitLeft;
	[SerializeField] private Transform _wanda2JumpLimitRight;
	[SerializeField, Space] private MusicPlayHorizontal _musicController;
	[SerializeField, Space, GlobalFlag] private string _onWandaDeadSetFlag;

	// Data
	private UnitControllerBossWanda1 _wanda1Instance;
	private UnitControllerBossWanda2 _wanda2Instance;
	/// <summary>
	/// Copied from the NPC spawner in Awake with z forced to -1; both boss stages are instantiated
	/// here.
	/// </summary>
	private Vector3 _spawnPosition;
	private PlayerController _player;
	private UnitControllerNPCWanda _wandaNPC;

	private void OnNPCSpawned(UnitSpawner spawner, UnitController unit)
	{
		_wandaNPC = unit as UnitControllerNPCWanda;
		_wandaNPC.OnKneeling += OnNPCKneeling;
	}

	private void OnNPCKneeling(UnitControllerNPCWanda wanda)
	{
		// Unsubscribing first means the pre-transform event tree can start only once.
		_wandaNPC.OnKneeling -= OnNPCKneeling;
		// The completion handler ignores the completed flag, so the arena closes either way.
		EventTreeFacade.Instance.RunEventTree(_eventPreTransformBoss).OnEventTreeCompleted += OnNPCKneelingDone;
	}

	private void OnNPCKneelingDone(EventTreeSO ev, bool completed)
	{
		_tentacleController.EnableBlockingTentacles();
		_customCamera.Activate();
		_wandaNPC.DoTransform();
	}

	private void OnNPCDeath(UnitSpawner spawner, UnitController unit)
	{
		// Removing the handler before spawning keeps a later death from this spawner from creating
		// a second stage 1.
		_spawnerNPC.OnUnitDeath -= OnNPCDeath;
		_wanda1Instance = Instantiate(_prefabWanda1, _spawnPosition, Quaternion.identity, transform);
		// Stage 1 hands over through OnTransformationDone rather than a death callback, and that
		// is the cue to build stage 2.
		_wanda1Instance.OnTransformationDone += OnWanda1Death;
		_tentacleController.SetPassiveSpawning(true);
		_musicController.StartMusic();
	}

    private void OnWanda1Death()
    {
		Debug.Log("Wanda stage 1 death");
        // Facing is read before the instance is destroyed and is applied to stage 2 further down.
        bool wanda1flipX = _wanda1Instance.IsFlipX;
		_tentacleController.SetPassiveSpawning(false);
		_wanda1Instance.OnTransformationDone -= OnWanda1Death;
		Destroy(_wanda1Instance.gameObject);
		// OnPlayerDeath uses these null checks to tell which stage is alive, so the reference must
		// be cleared.
		_wanda1Instance = null;
        _wanda2Instance = Instantiate(_prefabWanda2, _spawnPosition, Quaternion.identity, transform);
		// The limits are the world x of the two marker transforms; markers at x = -4 and x = 6
		// give (-4, 6).
		_wanda2Instance.SetJumpHorizontalLimits(new Vector2(_wanda2JumpLimitLeft.position.x, _wanda2JumpLimitRight.position.x));
        _wanda2Instance.OnDeathCallback += OnWanda2Death;
		_wanda2Instance.OnDoGardenStart += OnWanda2GardenStart;
		_wanda2Instance.UnitPawn.SetFlipLeft(wanda1flipX, true);
		_musicController.TransitionToNext();
    }

    private void OnWanda2Death(UnitController unit)
	{
		Debug.Log("Wanda stage 3 death");

		// Saving this flag is what makes Awake skip the fight on later loads.
		SavesHandler.ActiveSave.GlobalFlags.SetFlag(_onWandaDeadSetFlag, true);

		ScreenUIController.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.PristineKilled);

		SavesHandler.ActiveSave.WorldData.SetMoonhungerActive(false);

		ScreenUIController.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.MoonhungerOff);
		ScreenUIController.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.MoonhungerOff);
        
        _tentacleController.DisableBlockingTentacles();

        // The death event tree is optional, and a null field simply skips it.
        if (_onDeathEvent != null)
        {
            EventTreeFacade.Instance.RunEventTree(_onDeathEvent);
        }

        _customCamera.Deactivate();

        _musicController.EndMusic();

        EventMessenger.Broadcast(new EventBossDefeated
        {
	        BossType = EventBossDefeated.EBossType.Wanda
        });

        SceneController.Instance.DoTemporaryPlayerInvulAfterBossKilled();
	}

    private void OnPlayerDeath(UnitController unit)
	{
		// The handler removes itself on the first player death.
		unit.OnDeathCallback -= OnPlayerDeath;
		// Camera and music are stopped here only while a boss stage instance exists.
		if ((_wanda1Instance != null) || (_wanda2Instance != null))
		{
			_customCamera.Deactivate();
			_musicController.EndMusic();
		}
		if (_wanda1Instance != null)
        {
	        _wanda1Instance.HealthEntity.IgnoreDamageRetain();
        }
        if (_wanda2Instance != null)
        {
	        _wanda2Instance.HealthEntity.IgnoreDamageRetain();
        }
	}

	/// <summary>
	/// The tentacle controller runs the garden attack and later invokes the stage 2 callback.
	/// </summary>
	private void OnWanda2GardenStart(System.Action onCompleteCallback)
	{
		_tentacleController.StartWanda2Garden(onCompleteCallback);
	}

    private void Awake()
    {
	    // The flag is read as a nullable bool, so a flag that was never set counts the same as
	    // false.
	    bool? flagValue = SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_onWandaDeadSetFlag);
	    if (flagValue.HasValue && flagValue.Value)
	    {
		    Debug.Log("BossWandaArenaController::Awake() - Wanda already defeated, not spawning.");
		    // Returning here leaves every handler unsubscribed, and the NPC never appears.
		    _spawnerNPC.gameObject.SetActive(false);
		    return;
	    }
	    
        _spawnPosition = _spawnerNPC.transform.position;
        _spawnPosition.z = -1.0f;
        _spawnerNPC.gameObject.SetActive(true);
        _spawnerNPC.OnUnitDeath += OnNPCDeath;
        _spawnerNPC.OnUnitSpawned += OnNPCSpawned;

		_player = SceneController.Instance.Player;

		_player.OnDeathCallback += OnPlayerDeath;
    }

	private void OnDestroy()
	{
		_spawnerNPC.OnUnitDeath -= OnNPCDeath;
        _spawnerNPC.OnUnitSpawned -= OnNPCSpawned;

		// The player is fetched again because _player stays unset when Awake returned early;
		// removing handlers that were never added does nothing.
		_player = SceneController.Instance.Player;
		
		_player.OnDeathCallback -= OnPlayerDeath;
	}
}
