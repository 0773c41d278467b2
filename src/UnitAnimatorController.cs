/*
 * Drives a unit's Animator from gameplay code. Setters write named bool, float and integer
 * parameters. The trigger helpers fire a trigger and queue it so LateUpdate resets it, either
 * after one pass or after a set count of passes. Animation events call back in to shake the camera
 * or start slow motion by index. They also report phase changes, which are stored per phase and
 * broadcast through OnPhaseStateChangedAction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class UnitAnimatorController : MonoBehaviour
{
	/// <summary>
	/// A fired trigger and how many LateUpdate passes remain before it is reset. Because this is a
	/// class, decrementing framesLeft through a list entry updates the stored pair.
	/// </summary>
	protected class TriggerKeyFramePair
	{
		public string key;

		public int framesLeft;
	}

	[SerializeField]
	private int _attackAnimCount = 1;
	[SerializeField]
	private CameraShakeProperties[] _cameraShakes;
	[Serializable]
	public struct SlowMoProperties
	{
		public AnimationCurve Curve;

		public float Duration;
	}
	[SerializeField]
	private SlowMoProperties[] _slowMoProperties;

	protected Animator _animator;

	/// <summary>
	/// Triggers fired by TriggerOnce; all of them are reset and the list is cleared in the next
	/// LateUpdate, so none stays armed.
	/// </summary>
	protected List<string> _triggerQueue = new List<string>();

	protected List<TriggerKeyFramePair> _triggerQueueCustomFrames = new List<TriggerKeyFramePair>();

	protected bool _ignoreNewSetInAir;

	protected bool _isStunned;

	/// <summary>
	/// A phase with no entry reads as off, so a missing key and false behave the same.
	/// </summary>
	protected Dictionary<EAnimationPhase, bool> _phaseStates = new Dictionary<EAnimationPhase, bool>();

	protected UnitPawn _unitPawn;

	public bool IgnoreNewSetInAir
	{
		get
		{
			return _ignoreNewSetInAir;
		}
		set
		{
			_ignoreNewSetInAir = value;
		}
	}

	public bool IsStunned => _isStunned;

	public event Action<EAnimationPhase, bool> OnPhaseStateChangedAction;

	public virtual void SetInAir(bool newInAir)
	{
		// While IgnoreNewSetInAir is on, airborne updates are dropped and isInAir keeps its last
		// value.
		if (!_ignoreNewSetInAir)
		{
			_animator.SetBool("isInAir", newInAir);
		}
	}

	public virtual void SetRunning(bool isRunning)
	{
		_animator.SetBool("isRunning", isRunning);
	}

	public virtual void SetDead(bool newState, int deathAnimationIndex = 0)
	{
		_animator.SetFloat("indexDeathAnim", deathAnimationIndex);
		_animator.SetBool("isDead", newState);
	}

	public virtual void SetStunned(bool newState)
	{
		_isStunned = newState;
		_animator.SetBool("isStunned", newState);
	}

	public virtual void AttackCustomAnim(int customAnimation = -1)
	{
		// A new attack is ignored while the Attacking phase is on. A negative index picks a random
		// one below _attackAnimCount.
		if (!GetPhaseState(EAnimationPhase.Attacking))
		{
			if (customAnimation < 0)
			{
				_animator.SetFloat("indexAttackAnim", UnityEngine.Random.Range(0, _attackAnimCount));
			}
			else
			{
				_animator.SetFloat("indexAttackAnim", customAnimation);
			}
			Attack1();
		}
	}

	public virtual void Attack1()
	{
		// Held for two LateUpdate passes rather than one; see LateUpdate.
		TriggerCustomFrameCount("doAttack1", 2);
	}

	public virtual void GetHit()
	{
		TriggerCustomFrameCount("doGetHit", 2);
	}

	public virtual void GetHitSimple()
	{
		TriggerOnce("doGetHitSimple");
	}

	public virtual void Jump()
	{
		TriggerOnce("doJump");
	}

	public virtual void DoSpell(int spellID)
	{
		_animator.SetInteger("spellID", spellID);
		TriggerOnce("doSpell");
	}

	public bool GetPhaseState(EAnimationPhase state)
	{
		return _phaseStates.TryGetValue(state, out var value) && value;
	}

	public bool GetIsAnyPhaseEnabled(params EAnimationPhase[] list)
	{
		// Returns true at the first listed phase that is on; an empty list returns false.
		for (int i = 0; i < list.Length; i++)
		{
			if (GetPhaseState(list[i]))
			{
				return true;
			}
		}
		return false;
	}

	public bool GetIsAnyPhaseEnabled()
	{
		// True when any stored phase is on, whichever it is.
		return _phaseStates.ContainsValue(value: true);
	}

	public void TriggerOnce(string trigger)
	{
		_animator.SetTrigger(trigger);
		_triggerQueue.Add(trigger);
	}

	/// <summary>
	/// With a frameCount of 2, the trigger survives the first LateUpdate (1 left) and is reset on
	/// the second (0 left). A frameCount of 0 or 1 is reset on the first pass.
	/// </summary>
	public void TriggerCustomFrameCount(string trigger, int frameCount)
	{
		_animator.SetTrigger(trigger);
		_triggerQueueCustomFrames.Add(new TriggerKeyFramePair
		{
			key = trigger,
			framesLeft = frameCount
		});
	}

	public void SetTrigger(string trigger, bool value = true)
	{
		if (value)
		{
			_animator.SetTrigger(trigger);
		}
		else
		{
			_animator.ResetTrigger(trigger);
		}
	}

	public void SetBool(string name, bool value)
	{
		_animator.SetBool(name, value);
	}

	public void OnAnimationCallbackShakeScreen(int index)
	{
		if (_cameraShakes.Length <= index || _cameraShakes[index] == null)
		{
			Debug.LogError("UnitAnimatorController::OnAnimationCallbackShakeScreen() - Can't find CameraShake property at index " + index);
		}
		else
		{
			_cameraShakes[index].Apply(_unitPawn.IsFlipX);
		}
	}

	public void OnAnimationCallbackDoSlowmo(int index)
	{
		if (_slowMoProperties.Length <= index)
		{
			Debug.LogError("UnitAnimatorController::OnAnimationCallbackDoSlowmo() - Can't find SlowMoProperties property at index " + index);
		}
		else
		{
			Singleton<SlowMoController>.Instance.ApplySlowmo(_slowMoProperties[index].Curve, _slowMoProperties[index].Duration);
		}
	}

	public void OnStatePhaseChange(EAnimationPhase state, bool newStatus)
	{
		// Writes and notifies only on a real change. Setting off a phase that was never stored
		// therefore neither adds an entry nor fires the event.
		if (GetPhaseState(state) != newStatus)
		{
			_phaseStates[state] = newStatus;
			this.OnPhaseStateChangedAction?.Invoke(state, newStatus);
		}
	}

	public void ClearStatePhases()
	{
		// Removes every phase without raising OnPhaseStateChangedAction.
		_phaseStates.Clear();
	}

	protected virtual void Awake()
	{
		_animator = GetComponent<Animator>();
		_unitPawn = base.GetComponent<UnitPawn>();
	}

	private void LateUpdate()
	{
		for (int i = 0; i < _triggerQueue.Count; i++)
		{
			_animator.ResetTrigger(_triggerQueue[i]);
		}
		_triggerQueue.Clear();
		// Walks backwards so that RemoveAt does not shift entries not yet visited.
		for (int i = _triggerQueueCustomFrames.Count - 1; i >= 0; i--)
		{
			TriggerKeyFramePair triggerKeyFramePair = _triggerQueueCustomFrames[i];
			int framesLeft = triggerKeyFramePair.framesLeft - 1;
			triggerKeyFramePair.framesLeft = framesLeft;
			if (framesLeft <= 0)
			{
				_animator.ResetTrigger(_triggerQueueCustomFrames[i].key);
				_triggerQueueCustomFrames.RemoveAt(i);
			}
		}
	}

	private void OnDisable()
	{
		// Drops all phase states, so a re-enabled unit starts with every phase off.
		ClearStatePhases();
	}
}
