/*
 * Holds an ordered, editable list of queries and passes only when each of them passes; an empty
 * set passes.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
	[System.Serializable]
	public  class QuerySet : ReordableSOList
	{
		protected override void InitInternal()
		{
			base.InitInternal();
			UpdateAvailableQueryTypes();
			Label = "Query Set";
		}

		public void UpdateAvailableQueryTypes()
		{
			// Query types and display labels offered for new elements through
			// SetAvailableElementTypes.
			SOListContentType[] contents =
			{
				new SOListContentType(typeof(QueryCheckFlag), "Check Flag"),
				new SOListContentType(typeof(QueryPlayerInRange),  "Player in Range"),
				new SOListContentType(typeof(QueryPlayerLineOfSight), "Player LoS"),
				new SOListContentType(typeof(QuerySelfHealthInRange), "Health in Range"),
				new SOListContentType(typeof(QueryDistanceToLedge), "Distance to Ledge"),
				new SOListContentType(typeof(QueryFacingPlayer), "Facing Player"),
				new SOListContentType(typeof(QueryIsTargetPlayer), "Target is Player"),
				new SOListContentType(typeof(QueryIsTargetFriendly), "Target is Friendly"),
			};
			SetAvailableElementTypes(contents);
		}

		public bool Validate(State currentState, UnitController controlledUnit)
		{
			for (int i = 0; i < _list.Count; i++)
			{
				// Stops at the first failing query; each element is cast to QueryBase and called
				// without a payload.
				if (!(_list[i]as QueryBase).Validate(currentState, controlledUnit))
				{
					return false;
				}
			}
			return true;
		}
	}
}
