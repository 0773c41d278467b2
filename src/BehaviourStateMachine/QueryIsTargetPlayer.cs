/*
 * Passes when the behaviour's current target is the player controller.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
	public class QueryIsTargetPlayer : QueryBase
	{
		public override bool Validate(State currentState, UnitController controlledUnit, object payload = null)
		{
			BehaviourSO behaviour = currentState.ParentBehaviour;
			UnitController target = behaviour.PlayerTargetUnit;
			if (target == null)
			{
				// With no target the query passes unless negated.
				return !_negate;
			}
			return (target is PlayerController) ^ _negate;
		}
	}
}
