/*
 * Passes when the behaviour's current target is friendly; with no target it fails unless negated.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
	public class QueryIsTargetFriendly : QueryBase
	{
		public override bool Validate(State currentState, UnitController controlledUnit, object payload = null)
		{
			BehaviourSO behaviour = currentState.ParentBehaviour;
			UnitController target = behaviour.PlayerTargetUnit;
			if (target == null)
			{
				return _negate;
			}
			return (target.IsFriendly) ^ _negate;
		}
	}
}
