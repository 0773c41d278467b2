/*
 * Passes when the unit's facing, taken from IsFlipX, points toward the current target along x; a
 * missing or dead target fails unless negated.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
	public class QueryFacingPlayer : QueryBase
	{
		public override bool Validate(State currentState, UnitController controlledUnit, object payload = null)
		{
			UnitController target = currentState.ParentBehaviour.PlayerTargetUnit;
			if (target == null)
			{
				return _negate;
			}
			if (target.IsDead)
			{
				return _negate;
			}

			Transform targetTransform = target.BehaviourRaycastTarget;
			Transform selfTransform = controlledUnit.BehaviourRaycastTarget;

			float worldPlayerDir = targetTransform.position.x - selfTransform.position.x;

			bool selfIsFlipped = controlledUnit.IsFlipX;
			Debug.Log("facing: " + (selfIsFlipped ? worldPlayerDir <= 0 : worldPlayerDir > 0));
			// Unflipped faces +x and flipped faces -x; a target at the same x counts as faced only
			// when flipped.
			return (selfIsFlipped ? worldPlayerDir <= 0 : worldPlayerDir > 0) ^ _negate;
		}

	}
}
