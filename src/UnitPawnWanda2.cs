/*
 * Runs the second Wanda boss's animation-driven attacks. A head attack spawns heads that are
 * tracked until they explode, and all of them are removed when the boss or the player dies. A
 * skin-shed attack leaves a skin object behind and leaps toward the player inside horizontal
 * limits set by SetJumpHorizontalLimits. A coroutine flips facing shortly before landing. A garden
 * sound loop is started and stopped by animation events, and the player's death callback is
 * subscribed from Awake to OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using ClockStone;
using UnityEngine;

public class UnitPawnWanda2 : UnitPawn
{
	[Header("Wanda 2")]

	[Header("Enraged Heads")]
	[SerializeField] private BossWanda2Head _headPrefab;
	[SerializeField] private Transform[] _headSpawnPositions;
	[SerializeField] private Transform _headSpawnInitialPosition;

	[Header("Skin Shed")]
	[SerializeField] private GameObject _jumpParticles;
	[SerializeField] private RigidbodyBallisticLerp _jumper;
	[SerializeField, Range(0f, 1f)] private float _prepareLandJumpDistance01;
	[SerializeField] private float _jumpOffset;
	[SerializeField] private UnitControllerBossWanda2Skin _skinPrefab;
	
	[Header("SFX")]
	[SerializeField] private string _gardenLoopSoundID;
	[SerializeField] private float _jumpDurationDistanceMultiplier = 1f;
	[SerializeField] private float _jumpMinimumDistance = 2f;

	/// <summary>
	/// Stays (0, 0) until SetJumpHorizontalLimits is called, which would clamp every jump to x = 0.
	/// </summary>
	Vector2 _jumpHorizontalLimits;

	List<BossWanda2Head> _activeHeads = new List<BossWanda2Head>();

	Coroutine _waitAlmostLandCoroutine;

	private const string k_animatorJumpEndTrigger = "onJumpEnded";

	AudioObject _gardenSound;

	public void SetJumpHorizontalLimits(Vector2 horizontalLimits)
	{
		_jumpHorizontalLimits = horizontalLimits;
	}

	public override void Die_Internal(int deathAnimationIndex = 0)
	{
		base.Die_Internal(deathAnimationIndex);

		// Walks backward while destroying so indices stay valid, then empties the list.
		for (int i = _activeHeads.Count - 1; i >= 0; i--)
		{
			Destroy(_activeHeads[i].gameObject);
		}
		_activeHeads.Clear();
	}

	private IEnumerator CWaitForAlmostLand()
	{
		while (true)
		{
			if (!_jumper.IsRunning)
			{
				_waitAlmostLandCoroutine = null;
				yield break;
			}

			if (_jumper.DistanceCovered01 >= _prepareLandJumpDistance01)
			{
				_unitAnimatorController.TriggerOnce("onAlmostLanded");
				// Turns to face back the other way just before touching down.
				SetFlipLeft(!IsFlipX, true);
				_waitAlmostLandCoroutine = null;
				yield break;
			}

			yield return null;
		}
	}

	private void OnPlayerDeath(UnitController player)
	{
		for (int i = _activeHeads.Count - 1; i >= 0; i--)
		{
			Destroy(_activeHeads[i].gameObject);
		}
		_activeHeads.Clear();

		if (_gardenSound != null)
		{
			_gardenSound.Stop();
			_gardenSound = null;
		}
	}

	private void OnAnimationCallbackSpawnHeads()
	{
		for (int i = 0; i < _headSpawnPositions.Length; i++)
		{
			// Every head starts at the same spawn point and is given its own destination from the
			// positions array.
			BossWanda2Head head = Instantiate(_headPrefab, _headSpawnInitialPosition.position, Quaternion.identity);
			_activeHeads.Add(head);
			head.OnHeadExploded += OnHeadExploded;
			head.Init(_headSpawnPositions[i].position);
		}
	}

	private void OnHeadExploded(BossWanda2Head head)
	{
		// Unsubscribing and removing the head means the cleanup loops never destroy an already
		// exploded head.
		head.OnHeadExploded -= OnHeadExploded;
		_activeHeads.Remove(head);
	}

	private void OnAnimationCallbackShedSkinJump()
	{
		// The skin is spawned under the same parent as the boss and faces the same way.
		Instantiate(_skinPrefab, transform.position, Quaternion.identity, transform.parent).UnitPawn.SetFlipLeft(IsFlipX, true);
		_jumpParticles.SetActive(true);

		Vector2 jumpPosStart			= _rigidBody2d.position;
		Vector2 jumpPosEnd				= SceneController.Instance.Player.PlayerPawn.UnitRigidBody.position;
		// Pushes the landing point past the player by the offset, away from the start: start x 0,
		// player x 1, offset 1.5 gives 2.5.
		jumpPosEnd.x					+= _jumpOffset * (jumpPosStart.x < jumpPosEnd.x ? 1.0f : -1.0f);

		// Forces at least the minimum horizontal jump: a target at 0.5 with a minimum of 2 becomes
		// 2. Mathf.Sign returns 1 for 0, so equal x values jump right.
		if (Mathf.Abs(jumpPosStart.x - jumpPosEnd.x) < _jumpMinimumDistance)
		{
			float jumpDirection = Mathf.Sign(jumpPosEnd.x - jumpPosStart.x);
			jumpPosEnd.x = jumpPosStart.x + _jumpMinimumDistance * jumpDirection;
		}

		jumpPosEnd.x					= Mathf.Clamp(jumpPosEnd.x, _jumpHorizontalLimits.x, _jumpHorizontalLimits.y);
		// Keeping the start height makes the landing level with the takeoff.
		jumpPosEnd.y					= jumpPosStart.y;

		Debug.Log("target: " + jumpPosEnd.ToString("00.000000"));

		// The jump always lasts 0.75 s, whatever the distance.
		float duration					= 0.75f;

		SetFlipLeft(jumpPosEnd.x < jumpPosStart.x, true);
		_jumper.StartMove(_rigidBody2d.position, jumpPosEnd, duration, OnJumpEnded);

		if (_waitAlmostLandCoroutine != null)
			StopCoroutine(_waitAlmostLandCoroutine);
		_waitAlmostLandCoroutine		= StartCoroutine(CWaitForAlmostLand());
	}

	private void OnJumpEnded()
	{
		_unitAnimatorController.TriggerOnce(k_animatorJumpEndTrigger);
		Debug.Log("pos: " + _rigidBody2d.position.ToString("00.00000"));
	}

	private void OnAnimationCallbackSFXGardenLoop()
	{
		// Stops any running loop first so only one garden sound exists.
		if (_gardenSound != null)
		{
			_gardenSound.Stop();
			_gardenSound = null;
		}

		_gardenSound = AudioController.Play(_gardenLoopSoundID, transform);
	}

	private void OnAnimationCallbackSFXGardenEnd()
	{
		if (_gardenSound != null)
		{
			_gardenSound.Stop();
			_gardenSound = null;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		// This needs SceneController.Instance.Player to exist when the boss is created.
		SceneController.Instance.Player.OnDeathCallback += OnPlayerDeath;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		SceneController.Instance.Player.OnDeathCallback -= OnPlayerDeath;
	}
}
