/*
 * Extends the base pawn with shielder behaviour. Stun state is mirrored onto the shield damage
 * receiver, which Awake takes from the base receiver, and two animation callbacks play death
 * camera shakes in the facing direction.
 */
using UnityEngine;

public class UnitPawnEnemy4Shielder : UnitPawn
{
	[Header("Shielder specifics")]
	[SerializeField] private CameraShakeProperties _shakeOnDeath;
	[SerializeField] private CameraShakeProperties _shakeOnDeathEarly;

	private DamageReceiverEnemyShield _damageReceiverShielder;

	protected override void SetStunned(bool state)
	{
		base.SetStunned(state);

		// Keeps the shield receiver's stun flag in step with the pawn's.
		_damageReceiverShielder.IsStunned = state;
	}

	private void OnAnimationCallbackShielderDeathCameraShake()
	{
		_shakeOnDeath.Apply(IsFlipX);
	}

	private void OnAnimationCallbackShielderDeathEarlyCameraShake()
	{
		_shakeOnDeathEarly.Apply(IsFlipX);
	}

	protected override void Awake()
	{
		base.Awake();

		_damageReceiverShielder = _damageReceiver as DamageReceiverEnemyShield;
	}
}
