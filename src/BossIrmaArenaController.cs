/*
 * Runs a two-stage boss fight, driven by trigger and health callbacks rather than a polled state
 * machine. Awake wires the scene triggers and the NPC spawner. The start-animation trigger runs
 * CFightStart, which animates the background, swaps the spawned NPC for the stage-1 boss and its
 * moon, and then hands control back. Stage-1 depletion runs a transition event tree, and at the
 * peak of a screen fade both units are replaced by the stage-2 moon. That moon's depletion runs a
 * death event tree that writes the defeat to the active save, while player death and OnDestroy
 * unhook handlers and restore the background.
 */
using System.Collections;
using static Constants;
using MoonscarsUI;
using SaveSystem;
using ScriptedEvents;
using UnityEngine;

public class BossIrmaArenaController : MonoBehaviour
{
	[SerializeField] private CameraZoneArena _customCamera;

	[SerializeField] private TriggerReceiver _triggerStartAnim;

	[SerializeField] private Vector3 _startMoonMoveDelta;
	[SerializeField] private AnimationCurve _startMoonMoveLerpCurve;
	[SerializeField] private float _startDuration = 2f;
	[SerializeField][Range(0, 1)] private float _fadeStartAt = 0.333f;
	[SerializeField] private Color _colorFade = Color.white;

	[SerializeField] private Color _skyTargetColor;

	[SerializeField] private TriggerReceiver _triggerStartAudio;
	[SerializeField] private MusicPlayHorizontal _musicController;
	[SerializeField] private string _startSoundID;

	[Header("Stage 1")]
	[SerializeField] private UnitSpawner _npcSpawner;
	[SerializeField] private UnitControllerBossIrma1 _irma1Prefab;
	[SerializeField] private string _irmaID;
	[SerializeField] private UnitControllerBossMoon1 _moon1Prefab;
	[SerializeField] private Transform _moon1SpawnPos;
	[SerializeField] private Transform _moon1IdlePos;
	[SerializeField] private Transform _moon1ArmorPos;
	[SerializeField] private ParticleSystem _moonArmorTunnel;
	[SerializeField] private HealthEntity _moonArmorHealth;

	[Header("Stage transfer")]
	[SerializeField] private EventTreeSO _eventTransition;
	[SerializeField] private string _transferSoundID;

	[Header("Stage 2")]
	[SerializeField] private UnitControllerBossMoon2 _moon2Prefab;
	[SerializeField] private BossMoon2PositionController _moonPositionController;
	[SerializeField] private GameObject _platforms;
	[SerializeField] private Transform _brakerPosition;
	[SerializeField] private Transform _needleRainPosition;
	[SerializeField] private UnitControllerBossIrma1 _shadowIrmaPrefab;
	[SerializeField] private Transform _shadowIrmaSpawnPos;
	[SerializeField] private string _shadowSpawnSoundID;
	[SerializeField] private string _shadowDefeatedSoundID;

	[Header("End")]
	[SerializeField] private EventTreeSO _onDeathEvent;
	[SerializeField] private TriggerReceiver _triggerDetachIrma;
	[SerializeField] private string _transiDeathSoundID;

	/// <summary>
	/// Taken from SceneController in Awake, but its death callback is only subscribed once
	/// CFightStart reaches the combat setup.
	/// </summary>
	private PlayerController _player;

	// Stage 1
	private UnitControllerNPCBossIrma _irmaNpc;
	/// <summary>
	/// Set in CFightStart and nulled in OnTransferToStage2, so the null checks in Update,
	/// OnPlayerDeath and OnDestroy tell whether stage 1 is live.
	/// </summary>
	private UnitControllerBossIrma1 _irma1Instance;
	private UnitControllerBossMoon1 _moon1Instance;

	// Stage 2
	private UnitControllerBossMoon2 _moon2Instance;
	private UnitControllerBossIrma1 _shadowIrmaInstance;

	/// <summary>
	/// Unity particle modules are struct handles that write through to the system, so changing
	/// these cached copies still changes the tunnel.
	/// </summary>
	private ParticleSystem.EmissionModule _moonArmorTunnelEmission;
	private ParticleSystem.VelocityOverLifetimeModule _moonArmorTunnelVelocity;

	private MoonBackground _moonBackground;
	/// <summary>
	/// Recorded at fight start so OnDestroy can restore the background even if the intro coroutine
	/// never reached its own reset.
	/// </summary>
	private Vector3 _moonBackgroundInitialPosition;

	private SpriteRenderer _skyBackground;

	/// <summary>
	/// Requires _irmaNpc to have been set by OnNPCSpawned, because the NPC's position and facing
	/// are read later. Player input stays locked from the start until the bosses are spawned.
	/// </summary>
	private IEnumerator CFightStart()
	{
		PlayerInputFacade.Instance.RetainLockControls();

		_customCamera.Activate();

		_irmaNpc.OnEncounterComplete -= OnNPCEncounterComplete;

		// background distort
		_moonBackground = FindObjectOfType<MoonBackground>();
		Vector3 startPos = _moonBackgroundInitialPosition = _moonBackground.transform.localPosition;
		Vector3 endPos = startPos + _startMoonMoveDelta;

		_skyBackground = GameObject.FindGameObjectWithTag("RooftopsSky").GetComponent<SpriteRenderer>();

		// background animation
		float timeStart = Time.time;
		float timeEnd = timeStart + _startDuration;

		BlackScreenController fadeController = ScreenUIController.Instance.BlackScreenController;
		bool fadeStarted = false;

		// Runs once per frame for _startDuration. Normalized time 0..1 goes through the curve, and
		// the same curved value drives both the moon offset and the sky tint so they move in step.
		while (Time.time < timeEnd)
		{
			float time = Mathf.InverseLerp(timeStart, timeEnd, Time.time);
			float lerpT = _startMoonMoveLerpCurve.Evaluate(time);
			_moonBackground.transform.localPosition = Vector3.Lerp(startPos, endPos, lerpT);

			_skyBackground.color = Color.Lerp(Color.white, _skyTargetColor, lerpT);

			// The latch makes FadeIn run once, on the first frame whose normalized time passes
			// _fadeStartAt.
			if (!fadeStarted && time > _fadeStartAt)
			{
				fadeStarted = true;
				// The fade lasts for the remaining animation time: with 2s and 0.333 it starts
				// near 0.67s and runs about 1.33s, ending with the loop.
				fadeController.FadeIn(_startDuration * (1f - _fadeStartAt), _colorFade);
			}

			yield return null;
		}

		// The curve's last sampled value need not be exactly 1, so the target color is set
		// outright.
		_skyBackground.color = _skyTargetColor;

		_moonBackground.gameObject.SetActive(false);
		_moonBackground.transform.localPosition = _moonBackgroundInitialPosition; // restore for subsequent Moon encounters

		yield return new WaitForSeconds(1f);

		// NPC remove
		Vector3 spawnPos = _irmaNpc.transform.position;
		// Position and facing are captured before the NPC is destroyed so the combat unit appears
		// in its place, facing the same way.
		bool flipX = _irmaNpc.IsFlipX;

		Destroy(_irmaNpc.gameObject);
		_irmaNpc = null;

		// Unhooked and destroyed so no further spawns reach OnNPCSpawned.
		_npcSpawner.OnUnitSpawned -= OnNPCSpawned;
		Destroy(_npcSpawner.gameObject);

		// Irma spawn
		_irma1Instance = Instantiate(_irma1Prefab, spawnPos, Quaternion.identity, transform);
		_irma1Instance.UnitID = _irmaID;
		_irma1Instance.UnitPawn.SetFlipLeft(flipX);
		_irma1Instance.OnMoonArmorTriggered += OnIrma1MoonArmorStarted;
		// OnIrma1Depleted is registered as the depletion callback and starts the stage transition.
		_irma1Instance.HealthEntity.EnableBuddhaMode(OnIrma1Depleted);
		ScreenUIController.Instance.ShowUnitHealthbar(_irma1Instance, Constants.Localization.BossNamesTerms[EBossNames.RedIrma1].ToLocalized());

		// Moon spawn
		_moon1Instance = Instantiate(_moon1Prefab, _moon1SpawnPos.position, Quaternion.identity, transform);
		_moon1Instance.Init(_irma1Instance, _moon1IdlePos, _moon1ArmorPos);

		_moonArmorTunnel.gameObject.SetActive(true);

		// Subscribed only here, once combat is actually set up.
		_player.OnDeathCallback += OnPlayerDeath;

		// FINISH
		PlayerInputFacade.Instance.ReleaseLockControls();

		// Clears the white fade that was started during the background animation.
		fadeController.FadeOut();
	}

	/// <summary>
	/// Started by the stage-2 moon's braker event. The screen fades to the fade color, and after
	/// fadeTime the shadow unit spawns and the platforms hide while the screen is covered. Its
	/// death is then polled every half second before a second fade brings the platforms back.
	/// </summary>
	private IEnumerator CStage2Braker()
	{
		_moon2Instance.SetBrakerActive(true);
		_ = AudioController.Play(_shadowSpawnSoundID);

		BlackScreenController blackScreen = ScreenUIController.Instance.BlackScreenController;
		float fadeTime = 1f;

		blackScreen.FadeInOut(fadeTime, 1f, 1f, _colorFade);

		yield return new WaitForSeconds(fadeTime);

		// Parented to the arena's parent, the same as the stage-2 moon, not to the arena itself.
		_shadowIrmaInstance = Instantiate(_shadowIrmaPrefab, _shadowIrmaSpawnPos.position, Quaternion.identity, transform.parent);
		_platforms.SetActive(false);

		while (_shadowIrmaInstance.IsDead == false)
		{
			yield return new WaitForSeconds(.5f);
		}

		_ = AudioController.Play(_shadowDefeatedSoundID);

		// Platforms return at the fade peak while the screen is covered, and the braker is
		// switched off only once the fade has fully cleared.
		blackScreen.FadeInOut(1f, 1f, 1f, _colorFade,
			onComplete: () =>
			{
				_moon2Instance.SetBrakerActive(false);
			},
			onPeakReached: () =>
			{
				_platforms.SetActive(true);
			}
		);
	}

	private void OnNPCSpawned(UnitSpawner spawner, UnitController unit)
	{
		// The spawned unit is cast with 'as', so a unit of another type leaves this null.
		_irmaNpc = unit as UnitControllerNPCBossIrma;
		_irmaNpc.OnEncounterComplete += OnNPCEncounterComplete;
	}

	private void OnTriggerStartAudio()
	{
		// The start sound is optional, and music starts even when the ID is empty.
		if (string.IsNullOrEmpty(_startSoundID) == false)
		{
			_ = AudioController.Play(_startSoundID);
		}
		_musicController.StartMusic();
	}

	private void OnTriggerStartAnim()
	{
		_ = StartCoroutine(CFightStart());
	}

	private void OnNPCEncounterComplete()
	{

	}

	/// <summary>
	/// Refills the shared armor health to its maximum and makes it vulnerable, then passes that
	/// same HealthEntity to both stage-1 units.
	/// </summary>
	private void OnIrma1MoonArmorStarted()
	{
		_moonArmorHealth.TakeHeal(_moonArmorHealth.MaxHP);
		_moonArmorHealth.Invincible = false;

		_moon1Instance.SetFlyArmor(true, _moonArmorHealth);
		_irma1Instance.SetMoonArmor(true, _moonArmorHealth);

		_moonArmorTunnelEmission.enabled = true;
	}

	/// <summary>
	/// Registered in Awake as the armor's depletion callback. It reverses OnIrma1MoonArmorStarted,
	/// and the armor stays invincible until the next trigger refills it.
	/// </summary>
	private void OnArmorHealthDepleted(HealthEntity healthEntity)
	{
		_moonArmorHealth.Invincible = true;
		_moon1Instance.SetFlyArmor(false, _moonArmorHealth);
		_irma1Instance.SetMoonArmor(false, _moonArmorHealth);

		_moonArmorTunnelEmission.enabled = false;
	}

	private void OnIrma1Depleted(HealthEntity healthEntity)
	{
		// Unhooked first so the armor cannot restart during the transition.
		_irma1Instance.OnMoonArmorTriggered -= OnIrma1MoonArmorStarted;
		_irma1Instance.HealthEntity.Invincible = true;

		_irma1Instance.SetBehaviourActive(false);
		_moonArmorTunnel.gameObject.SetActive(false);
		_moon1Instance.SetBehaviourActive(false);

		ScreenUIController.Instance.HideUnitHealthbar();

		// Stage transfer event
		EventTreeFacade.Instance.RunEventTree(_eventTransition).OnEventTreeCompleted += OnStageTransferEventCompleted;

		// Paired with the IgnoreDamageRelease in OnTransferToStage2, which keeps the player unhurt
		// across the transition.
		_player.PlayerPawn.HealthEntityPlayer.IgnoreDamageRetain();
	}

	private void OnStageTransferEventCompleted(EventTreeSO eventTree, bool completed)
	{
		// The handler removes itself from the event tree asset, so each run triggers it once.
		eventTree.OnEventTreeCompleted -= OnStageTransferEventCompleted;

		AudioController.Play(_transferSoundID);
		_musicController.TransitionToNext();

		_irma1Instance.SetMerging(_moon1Instance.transform);
		_moon1Instance.SetMerging();

		// The stage swap happens at the fade peak, while the screen is fully covered.
		ScreenUIController.Instance.BlackScreenController.FadeInOut(2.5f, 1f, 1f, _colorFade,
			onPeakReached: OnTransferToStage2
		);
	}

	/// <summary>
	/// Destroys both stage-1 units and spawns the stage-2 moon at the stage-1 idle point. It then
	/// registers the braker and depletion callbacks and restores the platforms.
	/// </summary>
	private void OnTransferToStage2()
	{
		Destroy(_irma1Instance.gameObject);
		_irma1Instance = null;

		Destroy(_moon1Instance.gameObject);
		_moon1Instance = null;

		// Stage 2 MOON!
		_moon2Instance = Instantiate(_moon2Prefab, _moon1IdlePos.position, Quaternion.identity, transform.parent);
		_moon2Instance.Init(_moonPositionController, _brakerPosition, _needleRainPosition);

		_moon2Instance.OnBrakerTriggered += OnStage2BrakerTriggered;
		_moon2Instance.HealthEntity.EnableBuddhaMode(OnMoon2HealthDepleted);

		ScreenUIController.Instance.ShowUnitHealthbar(_moon2Instance, Constants.Localization.BossNamesTerms[EBossNames.RedIrma2].ToLocalized());

		_platforms.SetActive(true);
		_player.PlayerPawn.HealthEntityPlayer.IgnoreDamageRelease();
	}

	private void OnStage2BrakerTriggered()
	{
		StartCoroutine(CStage2Braker());
	}

	/// <summary>
	/// Mirrors OnIrma1Depleted for the final stage. The player's damage ignore retained here is
	/// released at the peak of the fade in OnBossDeathEventCompleted.
	/// </summary>
	private void OnMoon2HealthDepleted(HealthEntity healthEntity)
	{
		_moon2Instance.HealthEntity.Invincible = true;
		_moon2Instance.OnBrakerTriggered -= OnStage2BrakerTriggered;

		_moon2Instance.SetBehaviourActive(false);

		ScreenUIController.Instance.HideUnitHealthbar();

		_player.PlayerPawn.HealthEntityPlayer.IgnoreDamageRetain();

		// audio
		_ = AudioController.Play(_transiDeathSoundID);
		_musicController.EndMusic();
		ScreenUIController.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.BossKilled);

		EventTreeFacade.Instance.RunEventTree(_onDeathEvent).OnEventTreeCompleted += OnBossDeathEventCompleted;
		EventMessenger.Broadcast(new EventBossDefeated { BossType = EventBossDefeated.EBossType.RedIrma });
	}

	/// <summary>
	/// Relies on _moon2Instance existing when this trigger fires.
	/// </summary>
	private void OnTriggerDetachIrma()
	{
		_moon2Instance.DetachIrma();
		_platforms.SetActive(false);
	}

	/// <summary>
	/// The defeat is saved as soon as the death tree completes, and the remaining cleanup waits for
	/// the fade peak.
	/// </summary>
	private void OnBossDeathEventCompleted(EventTreeSO eventTree, bool completed)
	{
		eventTree.OnEventTreeCompleted -= OnBossDeathEventCompleted;

		// set save status
		SavesHandler.ActiveSave.WorldData.SetMoonStatus(WorldData.EMoonStatus.Defeated);

		// full black
		ScreenUIController.Instance.BlackScreenController.FadeInOut(1.5f, 1f, 1.5f, _colorFade,
			onPeakReached: () =>
			{
				Destroy(_moon2Instance.gameObject);

				SavesHandler.ActiveSave.WorldData.SetMoonhungerActive(false);

				// system message
				ScreenUIController.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.MoonhungerOff);
				ScreenUIController.Instance.ShowAnnouncement(AnnouncementsController.EAnnouncementType.MoonhungerOff);

				_customCamera.Deactivate();

				_player.PlayerPawn.HealthEntityPlayer.IgnoreDamageRelease();

				_skyBackground.color = Color.white;
			}
		);
	}

	/// <summary>
	/// Unhooks the stage callbacks so they cannot advance the fight after the player dies. Any boss
	/// unit still present is set to ignore damage.
	/// </summary>
	private void OnPlayerDeath(UnitController unit)
	{
		if (_irmaNpc != null)
		{
			_irmaNpc.OnEncounterComplete -= OnNPCEncounterComplete;
		}

		if (_irma1Instance != null)
		{
			_irma1Instance.OnMoonArmorTriggered -= OnIrma1MoonArmorStarted;
			_irma1Instance.HealthEntity.EnableBuddhaMode(null);
		}

		if (_moon2Instance != null)
		{
			_moon2Instance.OnBrakerTriggered -= OnStage2BrakerTriggered;
			_moon2Instance.HealthEntity.DisableBuddhaMode();
		}

		_moonArmorHealth.EnableBuddhaMode(null);

		_npcSpawner.OnUnitSpawned -= OnNPCSpawned;

		_customCamera.Deactivate();

		if (_irma1Instance != null)
		{
			_irma1Instance.HealthEntity.IgnoreDamageRetain();
		}

		if (_moon2Instance != null)
		{
			_moon2Instance.HealthEntity.IgnoreDamageRetain();
		}
	}

	private void Awake()
	{
		_player = SceneController.Instance.Player;

		_triggerStartAudio.OnReceivedTriggerSimple += OnTriggerStartAudio;
		_triggerStartAnim.OnReceivedTriggerSimple += OnTriggerStartAnim;
		_triggerDetachIrma.OnReceivedTriggerSimple += OnTriggerDetachIrma;

		_npcSpawner.OnUnitSpawned += OnNPCSpawned;
		// The armor gets its depletion callback at once, even though it only takes part once Irma
		// triggers it.
		_moonArmorHealth.EnableBuddhaMode(OnArmorHealthDepleted);

		_moonArmorTunnelEmission = _moonArmorTunnel.emission;
		_moonArmorTunnelVelocity = _moonArmorTunnel.velocityOverLifetime;
	}

	/// <summary>
	/// Undoes the Awake subscriptions and any live unit hooks. The background reset repeats the
	/// coroutine's own, so leaving mid-intro still restores position, visibility and sky.
	/// </summary>
	private void OnDestroy()
	{
		_triggerStartAudio.OnReceivedTriggerSimple -= OnTriggerStartAudio;
		_triggerStartAnim.OnReceivedTriggerSimple -= OnTriggerStartAnim;
		_triggerDetachIrma.OnReceivedTriggerSimple -= OnTriggerDetachIrma;

		_player.OnDeathCallback -= OnPlayerDeath;

		if (_irma1Instance != null)
		{
			_irma1Instance.OnMoonArmorTriggered -= OnIrma1MoonArmorStarted;
			_irma1Instance.HealthEntity.EnableBuddhaMode(null);
		}

		if (_irmaNpc != null)
		{
			_irmaNpc.OnEncounterComplete -= OnNPCEncounterComplete;
		}

		if (_moon2Instance != null)
		{
			_moon2Instance.HealthEntity.DisableBuddhaMode();
			_moon2Instance.OnBrakerTriggered -= OnStage2BrakerTriggered;
		}

		_moonArmorHealth.DisableBuddhaMode();
		_npcSpawner.OnUnitSpawned -= OnNPCSpawned;

		if (_moonBackground != null)
		{
			_moonBackground.transform.localPosition = _moonBackgroundInitialPosition;
			_moonBackground.gameObject.SetActive(true);
		}
		if (_skyBackground != null)
		{
			_skyBackground.color = Color.white;
		}
	}

	/// <summary>
	/// While both stage-1 units exist, the tunnel sits on the moon with its orbital offset set to
	/// the moon-to-target vector. For example, a moon at (0,5) and a target at (3,1) give an offset
	/// of (3,-4).
	/// </summary>
	private void Update()
	{
		if (_moon1Instance != null && _irma1Instance != null)
		{
			_moonArmorTunnel.transform.position = _moon1Instance.transform.position;

			Vector2 distance = (Vector2)_irma1Instance.BehaviourRaycastTarget.position - (Vector2)_moon1Instance.transform.position;
			_moonArmorTunnelVelocity.orbitalOffsetX = distance.x;
			_moonArmorTunnelVelocity.orbitalOffsetY = distance.y;
		}
	}
}
