/*
 * Runs the infant boss arena from first entry to the boss's death. Start reads a save flag: if the
 * boss is already beaten, the arena strips its hazards and removes itself; if not, it waits on the
 * spawn trigger. Entering the trigger spawns the boss and subscribes to its stage and death events
 * and to the player's death. Stage events drive the platform collapse, camera and music. Player
 * death partly resets the fight, and boss death records the flag, opens the doors and ends the
 * encounter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static EventMessenger;
using ScriptedEvents;
using MoonscarsUI;
using SaveSystem;
using static BossInfantArenaController;

public class BossInfantArenaController : MonoBehaviour
{
	[SerializeField] private PlayerTrigger _spawnTrigger;
	[SerializeField] private Transform _bossSpawnPos;

	[SerializeField] private UnitControllerBossInfant _bossPrefab;
	[SerializeField] private string _saveDataFlag;
	[SerializeField] private EventTreeSO _onDeathEvent;

	[SerializeField] private GameObject[] _sideDamagers;
	[SerializeField] private BossInfantCameraController _cameraController;
	[SerializeField] private TriggerReceiver[] _platforms;
	[SerializeField] private MovingPlatform[] _platformsScript;
	[SerializeField] private float _platformFallInterval = 0.6f;
	[SerializeField] private TriggerReceiver[] _doors;
	[SerializeField] private MusicPlayHorizontal _musicController;

	UnitControllerBossInfant _bossInstance;

	PlayerController _player;

	Coroutine _platformsFallCoroutine;

	/// <summary>
	/// Collapses the platforms in array order, one per interval: with 3 platforms and 0.6 s they
	/// fall at 0.6, 1.2 and 1.8 s. The handle is cleared at the end so OnPlayerDeath knows nothing
	/// is running.
	/// </summary>
	private IEnumerator CPlatformsFall()
	{
		for (int i = 0; i < _platforms.Length; i++)
		{
			yield return new WaitForSeconds(_platformFallInterval);
			_platforms[i].TriggerSimple();
		}

		_platformsFallCoroutine = null;
	}

	private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
	{
		_player = player;
		_player.OnDeathCallback += OnPlayerDeath;

		// Unsubscribing and disabling the trigger makes the boss spawn only once per arena
		// instance.
		_spawnTrigger.OnPlayerEnter -= OnPlayerEnter;
		_spawnTrigger.gameObject.SetActive(false);

		_bossInstance = Instantiate(_bossPrefab, _bossSpawnPos.position, Quaternion.identity);
		_bossInstance.OnStageSwitched += OnBossStageSwitched;
		_bossInstance.OnDeathCallback += OnBossDeath;
		_bossInstance.transform.SetParent(transform);

		_cameraController.BossSpawned();

		_musicController.StartMusic();
	}

	/// <summary>
	/// Halts any collapse still in progress and restores the platforms for the next attempt,
	/// leaving the boss instance alive.
	/// </summary>
	private void OnPlayerDeath(UnitController player)
	{
		if (_platformsFallCoroutine != null)
		{
			StopCoroutine(_platformsFallCoroutine);
			_platformsFallCoroutine = null;
		}

		for (int i = 0; i < _platformsScript.Length; i++)
		{
			_platformsScript[i].ResetSave();
		}

		if (_bossInstance != null)
		{
			_bossInstance.HealthEntity.IgnoreDamageRetain();
		}
	}

	private void OnBossStageSwitched(int newStage)
	{
		// Stage 1 starts the collapse and moves the camera bounds, and stage 2 only adds a music
		// layer. Any other stage number does nothing here.
		if (newStage == 1)
		{
			_platformsFallCoroutine = StartCoroutine(CPlatformsFall());
			_cameraController.BossStage1();
			_musicController.TransitionToNext();
		}
		else if (newStage == 2)
		{
			_musicController.ApplyAdditionalLayer();
		}
	}

	private void OnBossDeath(UnitController unit)
	{
		// Setting this flag is what makes Start tear the arena down on later loads.
		SavesHandler.ActiveSave.GlobalFlags.SetFlag(_saveDataFlag, true);

		ScreenUIController.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.BossKilled);

		SavesHandler.ActiveSave.WorldData.SetMoonhungerActive(false);
		ScreenUIController.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.MoonhungerOff);
		ScreenUIController.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.MoonhungerOff);

		_bossInstance.OnStageSwitched -= OnBossStageSwitched;
		_bossInstance.OnDeathCallback -= OnBossDeath;

		if (_onDeathEvent != null)
			EventTreeFacade.Instance.RunEventTree(_onDeathEvent);

		// BossDeath also destroys the camera controller's own object, so the controller must not
		// be used after this.
		_cameraController.BossDeath();

		for (int i = 0; i < _doors.Length; i++)
		{
			_doors[i].TriggerSimple();
		}

		for (int i = 0; i < _sideDamagers.Length; i++)
		{
			_sideDamagers[i].SetActive(false);
		}

		_musicController.EndMusic();

		EventMessenger.Broadcast(new EventBossDefeated() { BossType = EventBossDefeated.EBossType.Infant });
		SceneController.Instance.DoTemporaryPlayerInvulAfterBossKilled();
	}

	private void Start()
	{
		// A missing flag counts as not defeated.
		bool isDefeated = SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_saveDataFlag) ?? false;

		if (!isDefeated)
		{
			_spawnTrigger.OnPlayerEnter += OnPlayerEnter;
		}
		else
		{
			for (int i = 0; i < _sideDamagers.Length; i++)
			{
				_sideDamagers[i].SetActive(false);
			}

			for (int i = 0; i < _platforms.Length; i++)
			{
				Destroy(_platforms[i].gameObject);
			}

			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Removing a handler that is not subscribed does nothing, so this is harmless after
	/// OnPlayerEnter has already unsubscribed.
	/// </summary>
	private void OnDestroy()
	{
		if (_player != null)
		{
			_player.OnDeathCallback -= OnPlayerDeath;
		}

		_spawnTrigger.OnPlayerEnter -= OnPlayerEnter;
	}
}
