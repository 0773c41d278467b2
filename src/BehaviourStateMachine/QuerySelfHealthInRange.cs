/*
 * Passes when the unit's current health divided by its maximum falls within _healthRange, both
 * bounds included.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
	public class QuerySelfHealthInRange : QueryBase
	{
		//[0, 1]
		[SerializeField]
		Vector2 _healthRange;

		public override bool Validate(State parentState, UnitController controlledUnit, object payload = null)
		{
			float health = controlledUnit.HealthEntity.CurrentHP / controlledUnit.HealthEntity.MaxHP;
			return (_healthRange.x <= health && health <= _healthRange.y) ^ _negate;
		}
	}
}
