/*
 * Runs the two-stage boss fight on one shared HealthEntity. StartFight spawns the torso, two
 * bottom hands, the top hands and the head, and wires up their events. Finished hand attacks feed
 * the stalactite counter, and enough head damage starts a timed recovery that locks all attacks.
 * When health drops below 5%, the stage change waits for every attacker to settle, swaps out the
 * stage 1 parts, resets health to the stage 2 maximum and brings in the two palms; with
 * _firstStageOnly the boss dies instead.
 */
using System;
using System.Collections;
using MoonscarsUI;
using UnityEngine;

public class LaiosController : MonoBehaviour
{
	public event Action OnDeath;
	public event Action OnTransitioning;

	[SerializeField] private LaiosTorso _torso1Prefab;

	[SerializeField] private LaiosHandBottom _handBottomPrefab;

	[SerializeField] private LaiosHandTop _handsTopPrefab;

	[SerializeField] private UnitControllerLaiosHead _headPrefab;
	[SerializeField] private Transform _headSpawnPos;

	[Space]
	[SerializeField] private UnitControllerLaiosPalm _palmPrefab;
	[SerializeField] private PlayerTrigger _palmLeftZone;
	[SerializeField] private Transform _palmLeftIdlePos;
	[SerializeField] private Transform _palmLeftSignPos;
	[SerializeField] private PlayerTrigger _palmRightZone;
	[SerializeField] private Transform _palmRightIdlePos;
	[SerializeField] private Transform _palmRightSignPos;

	[Space]
	[SerializeField] private BossLaiosHeadPositionController _positionController;
	[SerializeField] private BossLaiosStalactitesController _stalactiteController;
	[SerializeField] private HealthEntity _bossHealth;

	[Space]
	[SerializeField] private bool _lockSimultaneousAttacks;

	[Space]
	[SerializeField] private bool _firstStageOnly;

	[SerializeField] private float _stage1recoveryDuration = 8;
	[SerializeField] private int _stage2MaxHP = 400;

	private LaiosTorso _torso;

	private LaiosHandBottom _handLeft;
	private LaiosHandBottom _handRight;

	private LaiosHandTop _handsTop;

	private UnitControllerLaiosHead _head;
	private UnitControllerLaiosPalm _palmLeft;
	private UnitControllerLaiosPalm _palmRight;

	private bool _isRecovering;
	/// <summary>
	/// Stays 0 during stage 1 and is set to 1 once the stage change switches parts.
	/// </summary>
	private int _stage = 0;
	/// <summary>
	/// Set when health crosses the stage threshold and cleared at the end of CChangeStage. It stops
	/// the threshold check, recovery and attack counting from acting twice or during the
	/// transition.
	/// </summary>
	private bool _isWaitingStageChange;

	private PlayerController _player;

	public void StartFight()
	{
		_torso = Instantiate(_torso1Prefab, transform.position, Quaternion.identity, transform);
		_torso.AddHealthEntity(_bossHealth);
		_torso.OnS2HandUncovered += OnTorsoS2HandUncovered;

		_handLeft = Instantiate(_handBottomPrefab, transform.position, Quaternion.identity, transform);
		_handLeft.OnStartedSwipe += OnHandBottomAttackStartedEnded;
		_handLeft.AddHealthEntity(_bossHealth);

		_handRight = Instantiate(_handBottomPrefab, transform.position, Quaternion.identity, transform);
		// The negative x scale mirrors the right hand; LaiosHandBottom reads it back through
		// lossyScale to flip its swipe FX.
		_handRight.transform.localScale = new Vector3(-1, 1, 1);
		_handRight.OnStartedSwipe += OnHandBottomAttackStartedEnded;
		_handRight.AddHealthEntity(_bossHealth);

		_handsTop = Instantiate(_handsTopPrefab, transform.position, Quaternion.identity, transform);
		_handsTop.OnStartedAttack += OnHandTopAttackStartedEnded;

		_head = Instantiate(_headPrefab, _headSpawnPos.position, Quaternion.identity, transform);
		_head.SetPositionController(_positionController);
		_head.AddHealthEntity(_bossHealth);
		_head.OnHeadEnoughDamgeTaken += OnHeadEnoughDamageTaken;

		// Stage 1 runs with EnableBuddhaMode; CChangeStage disables it for stage 2.
		_bossHealth.EnableBuddhaMode();

		Singleton<ScreenUIController>.Instance.ShowUnitHealthbar(_bossHealth, Constants.Localization.BossNamesTerms[Constants.EBossNames.Laios].ToLocalized());
	}

	private IEnumerator CStage1Recovery()
	{
		_isRecovering = true;

		_head.SetRecovering(true);
		_handLeft.AttacksLocked = true;
		_handRight.AttacksLocked = true;
		_handsTop.AttacksLocked = true;
		_torso.SetRecovery(true);

		yield return new WaitForSeconds(_stage1recoveryDuration);

        // If the stage change began during the wait, the locks it set must stay, so recovery stops
        // here without undoing them.
        if (_isWaitingStageChange || _stage != 0)
            yield break;

		_isRecovering = false;

		_head.SetRecovering(false);
        if (!_isWaitingStageChange)
        {
		    _handLeft.AttacksLocked = false;
		    _handRight.AttacksLocked = false;
		    _handsTop.AttacksLocked = false;
        }

        _torso.SetRecovery(false);
	}

	private IEnumerator CChangeStage()
	{
		_handLeft.AttacksLocked = true;
		_handRight.AttacksLocked = true;
		_handsTop.AttacksLocked = true;
		_head.SetRestrictAttacking();

		// Recovery state is ended here because CStage1Recovery will exit without clearing it once
		// the stage change has begun.
		if(_isRecovering)
		{
			_torso.SetRecovery(false);
			_head.SetRecovering(false);
		}

		// Polls once per frame until no hand is attacking and the head reports idle.
		while (_handLeft.IsAttacking || _handRight.IsAttacking || _handsTop.IsAttacking || !_head.IsIdling) 
			yield return null;

		Debug.Log("waiting for music");
		OnTransitioning?.Invoke();

		yield return new WaitForSeconds(1.5f);
		Debug.Log("Changing stage now");

		_stage = 1;

		_head.DoChangeStage2();
		_head.OnHeadEnoughDamgeTaken -= OnHeadEnoughDamageTaken;
		// Unsubscribed and nulled so that later handlers and OnDestroy skip the old head.
		_head = null;

		yield return new WaitForSeconds(1f);

		Singleton<ScreenUIController>.Instance.BlackScreenController.FadeInOut(1f, 2f, 1, Color.black);

		yield return new WaitForSeconds(1);

		_torso.DoChangeStage2();

		_handLeft.DoChangeStage2();
		_handLeft.OnStartedSwipe -= OnHandBottomAttackStartedEnded;
		_handLeft = null;

		_handRight.DoChangeStage2();
		_handRight.OnStartedSwipe -= OnHandBottomAttackStartedEnded;
		_handRight = null;

		_handsTop.DoChangeStage2();
		// Clearing both flags re-enables the attack-lock logic in the hand event handlers for
		// stage 2.
		_isRecovering = false;
		_isWaitingStageChange = false;

		_bossHealth.TakeHeal(_bossHealth.MaxHP);
		_bossHealth.SetMaxHP(_stage2MaxHP);
		_bossHealth.DisableBuddhaMode();

		_palmLeft = Instantiate(_palmPrefab, _palmLeftZone.transform.position, Quaternion.identity, transform);
		_palmRight = Instantiate(_palmPrefab, _palmRightZone.transform.position, Quaternion.identity, transform);

		yield return new WaitForSeconds(4f);

		// After a 4 s pause, the top hands may attack again, and the palms spawned earlier receive
		// their zones, positions, the shared health and the stalactite controller.
		_handsTop.AttacksLocked = false;

		_palmLeft.Init(true, _palmLeftZone, _bossHealth, _palmLeftIdlePos, _palmLeftSignPos, _stalactiteController);
		_palmRight.Init(false, _palmRightZone, _bossHealth, _palmRightIdlePos, _palmRightSignPos, _stalactiteController);
	}

	private IEnumerator CPrematureDeath()
	{
		_handLeft.AttacksLocked = true;
		_handRight.AttacksLocked = true;
		_handsTop.AttacksLocked = true;
		_head.SetRestrictAttacking();

		if (_isRecovering)
		{
			_torso.SetRecovery(false);
			_head.SetRecovering(false);
		}

		while (_handLeft.IsAttacking || _handRight.IsAttacking || _handsTop.IsAttacking || !_head.IsIdling)
			yield return null;

		// Reached only with _firstStageOnly, so this death goes through the first-stage branch of
		// OnBossDeath.
		_bossHealth.Die(0);
	}

	private void OnBossDeath(int animation)
	{
		// The full-fight branch touches only parts still alive in stage 2, since CChangeStage
		// already removed the head and bottom hands.
		if (!_firstStageOnly)
		{
			_palmLeft.Die();
			_palmRight.Die();
			_torso.OnS2HandUncovered -= OnTorsoS2HandUncovered;
			_handsTop.OnStartedAttack -= OnHandTopAttackStartedEnded;
			_handsTop.Die();
			_torso.Die();

			OnDeath?.Invoke();
			Destroy(gameObject, 10);

			EventMessenger.Broadcast(new EventBossDefeated() { BossType = EventBossDefeated.EBossType.Laios });
		}
		else
		{
			// Removes the stage 1 parts the same way CChangeStage does, then kills the top hands
			// and torso; this branch broadcasts no defeat event.
			_head.DoChangeStage2();
			_head.OnHeadEnoughDamgeTaken -= OnHeadEnoughDamageTaken;
			_head = null;

			_handLeft.DoChangeStage2();
			_handLeft.OnStartedSwipe -= OnHandBottomAttackStartedEnded;
			_handLeft = null;

			_handRight.DoChangeStage2();
			_handRight.OnStartedSwipe -= OnHandBottomAttackStartedEnded;
			_handRight = null;

			_handsTop.OnStartedAttack -= OnHandTopAttackStartedEnded;
			_handsTop.Die();

			_torso.OnS2HandUncovered -= OnTorsoS2HandUncovered;
			_torso.Die();

			OnDeath?.Invoke();
			Destroy(gameObject, 10);
		}

		Singleton<SceneController>.Instance.DoTemporaryPlayerInvulAfterBossKilled();
	}

	private void OnHealthChanged(float current, int total, float delta, HealthEntity.EHealthChangeType changeType, bool wasCrit)
	{
		// current / total is float division: at 1000 max HP, 49 HP gives 0.049 and triggers, while
		// 50 HP gives 0.05 and does not.
		if (_stage == 0 && !_isWaitingStageChange && (current / total) < 0.05f)
		{
			// Set before starting the coroutine so further health changes cannot start a second
			// one.
			_isWaitingStageChange = true;
			if (!_firstStageOnly)
				StartCoroutine(CChangeStage());
			else
				StartCoroutine(CPrematureDeath());
		}
	}

	private void OnHeadEnoughDamageTaken()
	{
		if (!_isWaitingStageChange && _stage == 0)
			StartCoroutine(CStage1Recovery());
	}

	private void OnHandBottomAttackStartedEnded(LaiosHandBottom hand, bool isStart)
	{
		// Locks all hands on attack start and unlocks them on attack end. This is skipped during
		// recovery and the transition so their locks are not released early. The null checks cover
		// the bottom hands removed in stage 2.
		if (_lockSimultaneousAttacks && !_isRecovering && !_isWaitingStageChange)
		{
			_handsTop.AttacksLocked = isStart;

			if (_handLeft != null)
				_handLeft.AttacksLocked = isStart;
	
			if(_handRight != null)
				_handRight.AttacksLocked = isStart;
		}

		// Each finished attack in stage 1 counts toward the next stalactite drop.
		if (!isStart && !_isWaitingStageChange && _stage == 0)
			_stalactiteController.IncrementTorsoAttackCountStage1();
	}

	private void OnHandTopAttackStartedEnded(LaiosHandTop hand, bool isStart)
	{
		if (_lockSimultaneousAttacks && !_isRecovering && !_isWaitingStageChange)
		{
			_handsTop.AttacksLocked = isStart;

			if (_handLeft != null)
				_handLeft.AttacksLocked = isStart;
	
			if(_handRight != null)
				_handRight.AttacksLocked = isStart;
		}

		// Counts toward the stalactite drop the same way as the bottom hands.
		if (!isStart && !_isWaitingStageChange && _stage == 0)
			_stalactiteController.IncrementTorsoAttackCountStage1();
	}

	private void OnTorsoS2HandUncovered(bool newState)
	{
		_handsTop.S2HeartUncovered = newState;
	}

	private void OnPlayerDeath(UnitController obj)
	{
		if(_bossHealth != null)
			_bossHealth.IgnoreDamageRetain();
	}

	private void Awake()
	{
		_bossHealth.OnDeath += OnBossDeath;
		_bossHealth.OnHealthChanged += OnHealthChanged;

		_player = Singleton<SceneController>.Instance.Player;
		_player.OnDeathCallback += OnPlayerDeath;
	}

	private void OnDestroy()
	{
		_bossHealth.OnDeath -= OnBossDeath;
		_bossHealth.OnHealthChanged -= OnHealthChanged;

		if (_player != null)
		{
			_player.OnDeathCallback -= OnPlayerDeath;
			_player = null;
		}

		// References nulled during the stage change or death are skipped; every remaining
		// subscription is removed.
		if (_torso != null)
			_torso.OnS2HandUncovered -= OnTorsoS2HandUncovered;

		if (_handLeft != null)
			_handLeft.OnStartedSwipe -= OnHandBottomAttackStartedEnded;

		if (_handRight != null)
			_handRight.OnStartedSwipe -= OnHandBottomAttackStartedEnded;

		if (_handsTop != null)
			_handsTop.OnStartedAttack -= OnHandTopAttackStartedEnded;

		if(_head != null)
			_head.OnHeadEnoughDamgeTaken -= OnHeadEnoughDamageTaken;
	}
}
