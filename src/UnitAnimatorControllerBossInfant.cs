/*
 * Adds boss-specific Animator controls: a float stage parameter, a one-pass abortAttacks trigger
 * that the base class resets in LateUpdate, and a clone flag that is only ever set to true.
 */
using UnityEngine;

public class UnitAnimatorControllerBossInfant : UnitAnimatorController
{
	private const string k_stage = "behaviourStage";

	private const string k_abortAttacks = "abortAttacks";

	private const string k_isClone = "isClone";

	public void SetStage(int stage)
	{
		_animator.SetFloat("behaviourStage", stage);
	}

	public void AbortAttacks()
	{
		TriggerOnce("abortAttacks");
	}

	public void SetIsClone()
	{
		_animator.SetBool("isClone", value: true);
	}
}
