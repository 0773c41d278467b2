/*
 * Tests one behaviour flag against a fixed value, a range, or another flag's value, treating a
 * missing flag as 0, and inverts the result when negated.
 */
using UnityEngine;

namespace BehaviourStateMachine
{

	public class QueryCheckFlag : QueryBase
	{
		public enum ECondition { Equals, NotEqual, Greater, Lesser, InRange, TimeSinceFlag }
		[SerializeField][Tooltip("Greater: F > value \nLesser: F < value \nInRange: x <= F < y \nTime Since Flag: value time elapsed since key moment")]
		ECondition _condition;
		[SerializeField]
		string _key;

		[SerializeField]
		float _value;
		[SerializeField]
		Vector2 _valueRange;

		[SerializeField]
		bool _compareToFlag;
		[SerializeField]
		string _anotherFlagKey;
		public override bool Validate(State parentState, UnitController controlledUnit, object payload = null)
		{
			//double negation trick
			//negate and validate
			bool value = false;
			// The tested flag comes from the unit's BehaviourInstance, while the comparison flag
			// below comes from the state's parent behaviour.
			BehaviourFlag flag = controlledUnit.BehaviourInstance.GetFlag(_key);
			float flagValue = flag == null ? 0 : flag.Value;

			float otherVal = 0;
			if (_compareToFlag)
			{
				// InRange is left out because it always uses _valueRange; a missing comparison
				// flag leaves 0.
				if (_condition == ECondition.Equals || _condition == ECondition.Greater || _condition == ECondition.NotEqual || _condition == ECondition.Lesser || _condition == ECondition.TimeSinceFlag)
				{
					BehaviourFlag otherFlag = parentState.ParentBehaviour.GetFlag(_anotherFlagKey);
					if (otherFlag != null)
					{
						otherVal = otherFlag.Value;
					}
				}
			}

			switch (_condition)
			{
				case ECondition.Equals:
					// Approximately allows for float rounding instead of requiring exact equality.
					value = Mathf.Approximately(flagValue, _compareToFlag ? otherVal : _value);
					break;
				case ECondition.NotEqual:
					value = !Mathf.Approximately(flagValue, _compareToFlag ? otherVal : _value);
					break;
				case ECondition.Greater:
					value = flagValue > (_compareToFlag ? otherVal : _value);
					break;
				case ECondition.Lesser:
					value = flagValue < (_compareToFlag ? otherVal : _value);
					break;
				case ECondition.InRange:
					// Example: range (1, 3) passes 1 and 2.5 but not 3.
					value = _valueRange.x <= flagValue && flagValue < _valueRange.y;
					break;
				case ECondition.TimeSinceFlag:
					// The flag is read as a time stamp: with the flag at 10, Time.time at 13 and a
					// value of 2, 13 - 10 = 3 > 2 passes.
					value = (Time.time - flagValue) > (_compareToFlag ? otherVal : _value);
					break;
				default:
					break;
			}


			// XOR with _negate inverts the outcome only when negation is on.
			return value ^ _negate;
		}
	}
}
