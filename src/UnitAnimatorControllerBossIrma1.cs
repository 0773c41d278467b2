/*
 * Sets the isMerging Animator flag; this class never clears it.
 */
using UnityEngine;

public class UnitAnimatorControllerBossIrma1 : UnitAnimatorController
{
	public void SetMerging()
	{
		_animator.SetBool("isMerging", value: true);
	}
}
