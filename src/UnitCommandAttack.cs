/*
 * An attack order: Action asks the unit to attack a point, and the command counts as completed
 * once the unit reports an OnAttackComplete behaviour trigger.
 */
using System;
using static Constants;

public class UnitCommandAttack : UnitCommandBase
{
	private UnityEngine.Vector2 _pos;

	private int _customAnim;

	private bool _doNotFlip;

	/// <summary>
	/// Set only by the trigger handler and never cleared, so once done the command stays done.
	/// </summary>
	private bool _onDone;

	public UnitCommandAttack(UnitController target, UnityEngine.Vector2 pos, int customAnim = -1, bool doNotFlip = false)
		: base(target)
	{
		_pos = pos;
		_customAnim = customAnim;
		_doNotFlip = doNotFlip;
		// Listening starts here, before Action runs, so a matching trigger raised at any point
		// after construction completes the command. SuccessStop and Abort are the only places that
		// unsubscribe.
		_target.OnBehaviourTriggerInvoked += OnUnitTriggerInvoked;
	}

	public override bool ValidateCompleted()
	{
		return _onDone;
	}

	public override void Action()
	{
		if (_customAnim < 0)
		{
			_target.Attack(_pos, -1, _doNotFlip);
		}
		else
		{
			_target.Attack(_pos, _customAnim, _doNotFlip);
		}
	}

	public override void SuccessStop()
	{
		base.SuccessStop();
		_target.OnBehaviourTriggerInvoked -= OnUnitTriggerInvoked;
	}

	public override void Abort()
	{
		base.Abort();
		_target.OnBehaviourTriggerInvoked -= OnUnitTriggerInvoked;
	}

	private void OnUnitTriggerInvoked(BehaviourStateMachine.EventInput.EStateTrigger trigger)
	{
		if (trigger == BehaviourStateMachine.EventInput.EStateTrigger.OnAttackComplete)
		{
			_onDone = true;
		}
	}
}
