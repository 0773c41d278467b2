/*
 * A jump order that starts the unit's jump and completes when the unit raises an OnJumpComplete
 * behaviour trigger.
 */
using System;
using BehaviourStateMachine;

public class UnitCommandJump : UnitCommandBase
{
	private bool _onDone;

	public UnitCommandJump(UnitController target)
		: base(target)
	{
		// Listening starts at construction and stops in SuccessStop or Abort, which call the base
		// first so OnSuccess or OnAbort fire before unsubscribing.
		_target.OnBehaviourTriggerInvoked += OnUnitTriggerInvoked;
	}

	public override bool ValidateCompleted()
	{
		return _onDone;
	}

	public override void Action()
	{
		_target.Jump();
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

	private void OnUnitTriggerInvoked(EventInput.EStateTrigger trigger)
	{
		if (trigger == EventInput.EStateTrigger.OnJumpComplete)
		{
			_onDone = true;
		}
	}
}
