/*
 * Selects between two idle animations through a 0 or 1 float. It also fires a throw trigger that,
 * unlike TriggerOnce, is not queued for reset.
 */
using UnityEngine;

public class UnitAnimatorControllerEnemy19ElderMage : UnitAnimatorController
{
	private const string k_idleIndex = "idleIndex";

	private const string k_doAttackThrow = "doAttackThrow";

	public void SetAlternateIdle(bool value)
	{
		_animator.SetFloat("idleIndex", value ? 1f : 0f);
	}

	public void DoAttackThrow()
	{
		_animator.SetTrigger("doAttackThrow");
	}
}
