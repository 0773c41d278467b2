/*
 * A boss pawn that can switch hits to a separate armor health pool with matching visuals and
 * sounds, throw a harpoon from an animation callback, and rise while merging. SetMoonArmor(true)
 * starts a looping sound that SetMoonArmor(false) stops, so turning armor off needs an earlier
 * call that turned it on.
 */
using ClockStone;
using UnityEngine;

public class UnitPawnBossIrma1 : UnitPawn
{
	[SerializeField]
	private GameObject _armorRenderer;

	[SerializeField]
	private PlayerHarpoon _harpoonPrefab;

	[SerializeField]
	private string _moonArmorHitSoundID;

	[SerializeField]
	private string _moonArmorLoopSoundID;

	[SerializeField]
	private string _moonArmorEndSoundID;

	private UnitAnimatorControllerBossIrma1 _animControllerIrma;

	private DamageReceiverBossIrma _damageReceiverIrma;

	private ClockStone.AudioObject _moonArmorLoopSound;

	public void SetMoonArmor(bool value, HealthEntity armorHealthEntity)
	{
		// While armored, hits go to armorHealthEntity; turning armor off restores the pawn's own
		// health.
		_damageReceiver.SetHealthEntity(value ? armorHealthEntity : _healthEntity);
		_armorRenderer.SetActive(value);
		if (value)
		{
			_damageReceiverIrma.OverrideHitSound(_moonArmorHitSoundID);
			_moonArmorLoopSound = AudioController.Play(_moonArmorLoopSoundID, base.transform);
			return;
		}
		_damageReceiverIrma.ResetHitSound();
		_moonArmorLoopSound.Stop();
		AudioController.Play(_moonArmorEndSoundID);
	}

	public void SetMerging(Transform moonTransform)
	{
		_animControllerIrma.SetMerging();
		// Rises 0.96 units straight up from the current position, through the rigidbody mover.
		_rigidbodyMover.StartMove(base.transform.position, base.transform.position + Vector3.up * 0.96f, 3f);
	}

	private void OnAnimationCallbackThrowHarpoon()
	{
		// The harpoon starts at the raycast target point and is given the facing flag and that
		// transform.
		Object.Instantiate(_harpoonPrefab, BehaviourRaycastTarget.position, Quaternion.identity).Init(_flipX, BehaviourRaycastTarget);
	}

	protected override void Awake()
	{
		base.Awake();
		_damageReceiverIrma = _damageReceiver as DamageReceiverBossIrma;
		_animControllerIrma = _unitAnimatorController as UnitAnimatorControllerBossIrma1;
	}
}
