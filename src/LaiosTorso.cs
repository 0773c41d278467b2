/*
 * Handles the boss torso and its heart: SetRecovery opens the torso and heart to damage and shows
 * the boss healthbar at the heart. The covering hand runs in Buddha mode; its callback starts
 * CHandUncovering, which opens the stage-2 heart for _handUncoverTime seconds, reports it through
 * OnS2HandUncovered, then restores the hand. AddHealthEntity must run before recovery or
 * uncovering, since both use the boss health entity it stores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaiosTorso : MonoBehaviour
{
	[SerializeField]
	private DamageReceiver _damageReceiverTorso;

	[SerializeField]
	private DamageReceiver _damageReceiverHeart;

	[SerializeField]
	private DamageReceiver _damageReceiverHeartS2;

	[SerializeField]
	private GameObject _heartVisual;

	[SerializeField]
	private GameObject _coveringHand;

	[SerializeField]
	private HealthEntity _coveringHandHealthEntity;

	[SpaceAttribute]
	[SerializeField]
	private float _handUncoverTime = 5f;

	[SerializeField]
	private Transform _heartHealthbarPos;

	[SerializeField]
	private Transform _heartS2HealthbarPos;

	private const string k_recoveryParameter = "isRecovering";

	private const string k_isStage2 = "isStage2";

	private const string k_uncoverHand = "uncoverHand";

	private const string k_isDead = "isDead";

	private Animator _animator;

	private bool _isRecovering;

	private bool _isUncovered;

	private HealthEntity _healthEntityBoss;

	public bool IsRecovering => _isRecovering;

	public event System.Action<bool> OnS2HandUncovered;

	public void Die()
	{
		_animator.SetBool("isDead", value: true);
		Object.Destroy(base.gameObject, 7f);
	}

	public void DoChangeStage2()
	{
		_animator.SetBool("isStage2", value: true);
	}

	public void SetRecovery(bool state)
	{
		_isRecovering = state;
		_damageReceiverTorso.gameObject.SetActive(state);
		_damageReceiverHeart.gameObject.SetActive(state);
		if (state)
		{
			// The heart visual is only turned on here; OnAnimationCallbackHideHeartVisiuals hides
			// it.
			_heartVisual.SetActive(state);
			_healthEntityBoss.SpawnHealthbar(_heartHealthbarPos);
		}
		else
		{
			_healthEntityBoss.DestroyHealthbar();
		}
		_animator.SetBool("isRecovering", state);
	}

	/// <summary>
	/// Routes damage from all three receivers into the same boss health entity.
	/// </summary>
	public void AddHealthEntity(HealthEntity entity)
	{
		_damageReceiverTorso.SetHealthEntity(entity);
		_damageReceiverHeart.SetHealthEntity(entity);
		_damageReceiverHeartS2.SetHealthEntity(entity);
		_healthEntityBoss = entity;
	}

	private IEnumerator CHandUncovering()
	{
		// The hand ignores damage while the heart is open; the release below pairs with this
		// retain.
		_coveringHandHealthEntity.IgnoreDamageRetain();
		_coveringHandHealthEntity.DestroyHealthbar();
		_animator.SetBool("uncoverHand", value: true);
		_isUncovered = true;
		_healthEntityBoss.SpawnHealthbar(_heartS2HealthbarPos);
		this.OnS2HandUncovered?.Invoke(obj: true);
		yield return new WaitForSeconds(_handUncoverTime);
		_healthEntityBoss.DestroyHealthbar();
		_coveringHandHealthEntity.IgnoreDamageRelease();
		// After the window the hand is healed by 9999, marked gilded, given a healthbar and
		// registered again with OnHandDamageAchieved through Buddha mode, so its callback can
		// start another uncovering.
		_coveringHandHealthEntity.TakeHeal(9999f);
		_coveringHandHealthEntity.EnableBuddhaMode(OnHandDamageAchieved);
		_coveringHandHealthEntity.SpawnHealthbar(null);
		_coveringHandHealthEntity.SetGilded(state: true);
		_animator.SetBool("uncoverHand", value: false);
		_isUncovered = false;
		this.OnS2HandUncovered?.Invoke(obj: false);
	}

	private void OnHandDamageAchieved(HealthEntity healthEntity)
	{
		StartCoroutine(CHandUncovering());
	}

	/// <summary>
	/// Shows the heart and covering hand while turning off the heart's DamageReceiver component.
	/// </summary>
	private void OnAnimationCallbackEnableCover()
	{
		_heartVisual.SetActive(value: true);
		_damageReceiverHeart.enabled = false;
		_coveringHand.SetActive(value: true);
	}

	private void OnAnimationCallbackHideHeartVisiuals()
	{
		_heartVisual.SetActive(value: false);
	}

	private void Awake()
	{
		_animator = GetComponent<Animator>();
		_coveringHandHealthEntity.EnableBuddhaMode(OnHandDamageAchieved);
	}

	private void OnDestroy()
	{
		_coveringHandHealthEntity.DisableBuddhaMode();
		_coveringHandHealthEntity.IgnoreDamageRetain();
	}
}
