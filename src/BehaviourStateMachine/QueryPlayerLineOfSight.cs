/*
 * Passes when the current target is inside a circle or rectangle around the unit and a raycast to
 * it meets no level collision. The shape test matches QueryPlayerInRange except that the boundary
 * counts as inside, and only targets inside the shape are raycast. A missing or dead target fails
 * unless negated.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
	public class QueryPlayerLineOfSight : QueryBase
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

		public override bool Validate(State parentState, UnitController controlledUnit, object payload = null)
		{
			var player = parentState.ParentBehaviour.PlayerTargetUnit;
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

			Vector2 rayTowards = (Vector2)(playerTransformTracker.position - conrrolledTransformTracker.position);
			if (_checkShape == ECheckShape.Circle)
			{
				// A missing radius flag leaves 0, so only a target at exactly the same point
				// passes the shape test.
				var currentDistance = 0f;
				if (_compareWithFlag)
				{
					BehaviourFlag flag = parentState.ParentBehaviour.GetFlag(_comparatorFlagKey);
					if (flag != null)
					{
						currentDistance = flag.Value;
					}
				}
				else
				{
					currentDistance = _distance;
				}

				// A target exactly at the radius counts as inside, unlike in QueryPlayerInRange.
				if (rayTowards.magnitude > currentDistance)
				{
					return _negate; 
				}
			}
			else
			{
				Vector2 checkSize = Vector2.zero;
				if (_compareWithFlag)
				{
					BehaviourFlag flag = parentState.ParentBehaviour.GetFlag(_comparatorFlagKeyRect.String1);
					if (flag != null)
					{
						checkSize.x = flag.Value;
					}
					flag = parentState.ParentBehaviour.GetFlag(_comparatorFlagKeyRect.String2);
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
				hsize.x *= -1;
				Debug.DrawLine(pos - hsize, pos + hsize, Color.white, 0.5f);
				// The boundary again counts as inside; a missing size flag leaves that axis 0.
				if ((Mathf.Abs(rayTowards.x) > checkSize.x) || (Mathf.Abs(rayTowards.y) > checkSize.y))
				{		
					return _negate;
				}
			}

			//only reached if within shape
			int isHit = Physics2D.Raycast
				(
				controlledUnit.BehaviourRaycastTarget.position,
				rayTowards,
				Constants.Physics.LevelCollisionsContactFilter,
				Constants.Physics.RaycastHit2DPool,
				rayTowards.magnitude
				);

			Debug.DrawRay(
					conrrolledTransformTracker.position,
					rayTowards,
					isHit == 0 ? Color.green : Color.gray, 0.5f
				);

			// The ray is only as long as the distance to the target, so colliders past it do not
			// count; zero hits stored in the shared pool means a clear line.
			return (isHit == 0) ^ _negate;
		}
	}
}
