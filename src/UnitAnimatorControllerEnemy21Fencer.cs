/*
 * Tracks a stance through a float that animation events set to 1 on entering and 0 on leaving.
 * Being stunned, in either direction, forces the stance back to 0 first.
 */
using UnityEngine;

public class UnitAnimatorControllerEnemy21Fencer : UnitAnimatorController
{
	private const string k_stance = "indexStance";

	public override void SetStunned(bool newState)
	{
		_animator.SetFloat("indexStance", 0f);
		base.SetStunned(newState);
	}

	private void OnAnimationCallbackEnterStance()
	{
		_animator.SetFloat("indexStance", 1f);
	}

	private void OnAnimationCallbackExitStance()
	{
		_animator.SetFloat("indexStance", 0f);
	}
}
