/*
 * A graph node naming which unit trigger, set in the inspector, lets the behaviour follow its
 * outgoing transitions.
 */
using NodeTree;
using UnityEngine;

namespace BehaviourStateMachine
{
	public class EventInput : NodeBase
	{
		public enum EStateTrigger
		{
			Undefined,
			OnAttackComplete,
			OnStunStart,
			OnStunEnd,
			OnJumpComplete,
		}

		[SerializeField]
		EStateTrigger _trigger;
		public EStateTrigger Trigger => _trigger;
	}

}
