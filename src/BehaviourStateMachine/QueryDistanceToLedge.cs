/*
 * Picks a horizontal direction relative to the player and asks the unit's pawn whether it can move
 * that far that way.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
	public class QueryDistanceToLedge : QueryBase
	{
		[System.Serializable]
		public enum EDirection { TowardsPlayer, AwayFromPlayer }
		[SerializeField]
		EDirection _checkDirection;

		[SerializeField]
		float _checkDistance;
		[SerializeField]
		UnitPawn.EMovementAvailabilityCheckType _checkType;
		public override bool Validate(State parentState, UnitController controlledUnit, object payload = null)
		{
			UnitPawn unitPawn = controlledUnit.UnitPawn;
			Vector2 mypos = unitPawn.transform.position;
			// Uses the scene's player directly, not PlayerTargetUnit or its override.
			Vector2 playerPos = SceneController.Instance.Player.transform.position;

			int checkDir;
			switch (_checkDirection)
			{
				case EDirection.TowardsPlayer:
					// Player to the right gives +1; when both x values are equal, towards gives -1
					// and away gives +1.
					checkDir = mypos.x < playerPos.x ? 1 : -1;
					break;
				case EDirection.AwayFromPlayer:
					checkDir = mypos.x < playerPos.x ? -1 : 1;
					break;
				default:
					checkDir = 1;
					break;
			}

			bool value = unitPawn.CalculateCanMoveDirection(checkDir, _checkDistance, _checkType, false);
			return value ^ _negate;
		}
	}
}
