/*
 * Base transition condition that passes only when _negate is off; subclasses use _negate to invert
 * their own result.
 */
using NodeTree;
using UnityEngine;

namespace BehaviourStateMachine
{
	public class QueryBase : ScriptableObjectNestable
	{
		[SerializeField]protected bool _negate;
		public virtual bool Validate(State currentState, UnitController controlledUnit, object payload = null)
		{
			return !_negate;
		}
		
	}
}
