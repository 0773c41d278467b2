/*
 * Checks whether the behaviour's current target lies inside a circle or an axis-aligned rectangle
 * centred on the unit's raycast point, with the size taken from serialized fields or from flags,
 * and draws the test for debugging. A missing or dead target fails unless negated.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
	public class QueryPlayerInRange : QueryBase
	{
		[System.Serializable]
		public enum ECheckShape { Circle, Rectangle }
		[SerializeField]
		ECheckShape _checkShape;

		[SerializeField]
		Vector2 _rectHalfSize;

		[SerializeField]
		bool _compareWithFlag;

		[SerializeField]
		float _distance = 2;
		[SerializeField]
		string _comparatorFlagKey;

		[SerializeField]
		StringPair _comparatorFlagKeyRect;

		public override bool Validate(State currentState, UnitController controlledUnit, object payload = null)
		{
			var player = currentState.ParentBehaviour.PlayerTargetUnit;
			if (player == null)
			{
				return _negate;
			}

			if (player.IsDead)
			{
				return _negate;
			}

			Transform playerTransformTracker = player.BehaviourRaycastTarget;
			Transform conrrolledTransformTracker = controlledUnit.BehaviourRaycastTarget;

			// Offset from the unit to the target, measured between their raycast points.
			Vector2 rayTowards = (Vector2)(playerTransformTracker.position - conrrolledTransformTracker.position);
			if (_checkShape == ECheckShape.Circle)
			{
				// If the flag is missing the radius stays 0, so nothing is in range.
				var currentDistance = 0f;
				if (_compareWithFlag)
				{
					BehaviourFlag flag = currentState.ParentBehaviour.GetFlag(_comparatorFlagKey);
					if (flag != null)
					{
						currentDistance = flag.Value;
					}
				}
				else
				{
					currentDistance = _distance;
				}

				// Strict: a target exactly at the radius is out.
				bool isInRangeCircle = rayTowards.magnitude < currentDistance;

				Debug.DrawRay(
					conrrolledTransformTracker.position,
					rayTowards,
					isInRangeCircle ? Color.green : Color.gray, 0.5f
				);
				return isInRangeCircle ^ _negate;
			}
			else
			{
				// Each half-size axis comes from its own flag of the pair; a missing flag leaves
				// that axis 0.
				Vector2 checkSize = Vector2.zero;
				if (_compareWithFlag)
				{
					BehaviourFlag flag = currentState.ParentBehaviour.GetFlag(_comparatorFlagKeyRect.String1);
					if (flag != null)
					{
						checkSize.x = flag.Value;
					}
					flag = currentState.ParentBehaviour.GetFlag(_comparatorFlagKeyRect.String2);
					if (flag != null)
					{
						checkSize.y = flag.Value;
					}
				}
				else
				{
					checkSize = _rectHalfSize;
				}


				Vector2 pos = controlledUnit.BehaviourRaycastTarget.position;
				Vector2 hsize = checkSize;
				Debug.DrawLine(pos - hsize, pos + hsize, Color.white, 0.5f);
				// Flipping x turns the first diagonal into the other one, drawing an X over the
				// box.
				hsize.x *= -1;
				Debug.DrawLine(pos - hsize, pos + hsize, Color.white, 0.5f);
				// Example: half-size (3, 1) with offset (2, -0.5) is inside; offset (2, 1) is
				// outside because both tests are strict.
				bool isInRange = (Mathf.Abs(rayTowards.x) < checkSize.x) && (Mathf.Abs(rayTowards.y) < checkSize.y);
				
				return isInRange ^ _negate;
			}
		}
	}
}
