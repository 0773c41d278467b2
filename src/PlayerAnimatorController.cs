/// <summary>
/// Turns player actions into parameter writes on a Unity Animator, adding player-only triggers,
/// bools, floats and integers to the base unit animator controller. Most methods set or reset one
/// parameter. The special attacks first write their tier into a shared float and then fire their
/// trigger. The one piece of local state is a count of finished air slashes: an animation-event
/// method raises it, landing clears it, and Attack1 reads it to decide whether to queue the
/// follow-up air attack.
/// </summary>
public class PlayerAnimatorController : UnitAnimatorController
{
	/// <summary>
	/// Air slashes finished since the last landing; each change is copied into the "airAttacksDone"
	/// animator integer so the transitions see the same count.
	/// </summary>
	private int _airAttacksDone;

	public event System.Action OnAnimEventJumpApplyForceAction;

	public void SetAirSlash3Available(bool value)
	{
		_animator.SetBool("airSlash3Available", value);
	}

	public override void SetInAir(bool newInAir)
	{
		// On landing the count returns to 0 and any pending doAirAttack2 is reset, so a follow-up
		// queued in the air cannot fire on the ground. These writes happen before the base call,
		// so they are in place when the base updates the in-air state.
		if (!newInAir)
		{
			_airAttacksDone = 0;
			_animator.SetInteger("airAttacksDone", _airAttacksDone);
			_animator.ResetTrigger("doAirAttack2");
		}
		base.SetInAir(newInAir);
	}

	public void SetVerticalAxis(float value)
	{
		_animator.SetFloat("inputVerticalAxis", value);
	}

	public void SetChainAttackLightIndex(int index)
	{
		_animator.SetInteger("chainAttackLightIndex", index);
	}

	public void SetChainAttackHeavyIndex(int index)
	{
		_animator.SetInteger("chainAttackHeavyIndex", index);
	}

	public override void Attack1()
	{
		base.Attack1();
		// The follow-up is queued only after one or two finished slashes. For example, a count of
		// 2 sets doAirAttack2, while a count of 0 (first slash) or 3 leaves only the base attack.
		if (_airAttacksDone == 1 || _airAttacksDone == 2)
		{
			_animator.SetTrigger("doAirAttack2");
		}
	}

	public void Attack1Charged()
	{
		_animator.SetTrigger("doAttack1Charged");
	}

	public void UndoAttack1Charged()
	{
		// Clears a charged-attack trigger that was set but not yet consumed by a transition.
		_animator.ResetTrigger("doAttack1Charged");
	}

	public void AttackSpecialWhirlwind(int tier)
	{
		// The integer tier is stored in a float parameter. All seven special-attack methods share
		// "SpecialTier" and overwrite it just before their trigger.
		_animator.SetFloat("SpecialTier", tier);
		TriggerOnce("doSpecialWhirlwind");
	}

	public void AttackSpecialSpear(int tier)
	{
		_animator.SetFloat("SpecialTier", tier);
		TriggerOnce("doSpecialSpear");
	}

	public void AttackSpecialHammer(int tier)
	{
		_animator.SetFloat("SpecialTier", tier);
		TriggerOnce("doSpecialHammer");
	}

	public void AttackSpecialClaws(int tier)
	{
		_animator.SetFloat("SpecialTier", tier);
		// The trigger name differs from the method name, so search by "doSpecialPainwheel" when
		// tracing this attack in the animator.
		TriggerOnce("doSpecialPainwheel");
	}

	public void AttackSpecialHarpoon(int tier)
	{
		_animator.SetFloat("SpecialTier", tier);
		TriggerOnce("doSpecialHarpoon");
	}

	public void AttackSpecialGauntlet(int tier)
	{
		_animator.SetFloat("SpecialTier", tier);
		TriggerOnce("doSpecialGauntlet");
	}

	public void AttackSpecialScimitars(int tier)
	{
		_animator.SetFloat("SpecialTier", tier);
		TriggerOnce("doSpecialScimitars");
	}

	public void DoCombo1()
	{
		_animator.SetTrigger("doCombo1");
	}

	public void DoCombo2()
	{
		_animator.SetTrigger("doCombo2");
	}

	public void UndoCombo1()
	{
		_animator.ResetTrigger("doCombo1");
	}

	public void UndoCombo2()
	{
		_animator.ResetTrigger("doCombo2");
	}

	public void DoParryRegular()
	{
		TriggerOnce("doParryRegular");
	}

	public void DoParryRepost()
	{
		TriggerOnce("doParryRepost");
	}

	public void DoParryCounter()
	{
		_animator.SetTrigger("doParryCounter");
	}

	public void DoHeal(bool value)
	{
		_animator.SetBool("doHeal", value);
	}

	public void Dash()
	{
		TriggerCustomFrameCount("doRoll", 5);
	}

	public void DoLongDash(bool newValue)
	{
		_animator.SetBool("isLongDash", newValue);
	}

	public override void Jump()
	{
		TriggerCustomFrameCount("doJump", 5);
	}

	public void SetStamina(float newValue)
	{
		_animator.SetFloat("PlayerStamina", newValue);
	}

	public void SetShouldStopRun(bool newValue)
	{
	}

	public void SetIsSliding(bool newValue)
	{
		_animator.SetBool("isSliding", newValue);
	}

	public void WallslideJump()
	{
		_animator.SetTrigger("doWallslideJump");
	}

	public void AirDownAttack()
	{
		TriggerOnce("doAirDownAttack");
	}

	public void SetIsGauntletSliding(bool newValue)
	{
		_animator.SetBool("isGauntletSliding", newValue);
	}

	public void GauntletSlideJump()
	{
		_animator.SetTrigger("doGauntletSlideJump");
	}

	public void JumpDownPlatform()
	{
		TriggerOnce("doJumpDown");
	}

	public void StepUpTile()
	{
		_animator.SetTrigger("doStepUpTile");
	}

	public void GrabLedge()
	{
		_animator.SetTrigger("doLedgeGrab");
	}

	public void SetOnLadder(bool newBool, int direction)
	{
		// Direction is written before the bool, so it is already set when isOnLadder changes.
		_animator.SetInteger("ladderEnterExitDirection", direction);
		_animator.SetBool("isOnLadder", newBool);
	}

	public void GrabPlatform(bool triggerOnce = false)
	{
		// The default (false) uses a plain SetTrigger; true routes through the base TriggerOnce
		// helper.
		if (triggerOnce)
		{
			TriggerOnce("doPlatformGrab");
		}
		else
		{
			_animator.SetTrigger("doPlatformGrab");
		}
	}

	public void DoSavePointExit()
	{
		_animator.SetTrigger("doSavePointExit");
	}

	public void DoKneelAnimation()
	{
		_animator.SetTrigger("doKneel");
	}

	public void OnAnimationEventAirSlashDone()
	{
		// Advances and publishes the slash count. Resetting doAirAttack2 means a follow-up queued
		// by Attack1 must be requested again after each finished slash.
		_airAttacksDone++;
		_animator.SetInteger("airAttacksDone", _airAttacksDone);
		_animator.ResetTrigger("doAirAttack2");
	}
}
