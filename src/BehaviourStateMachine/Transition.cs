/*
 * A link in the behaviour state graph that decides whether the machine may move on. It can first
 * require the current state to be complete. It then passes if its query set list is empty or if
 * any single query set validates. DeepClone gives the copy its own nested query set list.
 * InitInternal builds that list, and DeleteNestable deletes it before the base deletion.
 */
using NodeTree;
using UnityEngine;
using UnityEngine.UI;


namespace BehaviourStateMachine
{
    /// <summary>
    /// A link to another State.
    /// </summary>
    public class Transition : LinkBase
    {
        [SerializeField] private bool _requireStateCompleted = false;
        [SerializeField] private ReordableSOList _querySetList = null;

        public bool RequireStateCompleted => _requireStateCompleted;

        public bool Validate(State currentState, UnitController controlledUnit)
        {
            // When currentState is null, the completion requirement is skipped and only the query
            // sets decide.
            if (currentState != null && _requireStateCompleted && !currentState.GetIsComplete())
            {
                return false;
            }
            var count = _querySetList.GetCount();
            // An empty list makes the transition unconditional once the completion check has
            // passed.
            if (count == 0)
            {
                return true;
            }

            // Query sets are OR-ed: the first set that validates returns true, and each set judges
            // its own queries through QuerySet.Validate.
            for (int i = 0; i < count; i++)
            {
                var querySet = _querySetList.GetAtIndex<QuerySet>(i);
                var valid = querySet.Validate(currentState, controlledUnit);
                if (valid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ParentTree is set before copying, so the copied link points at the new tree instead of
        /// the template's.
        /// </summary>
        public void DeepClone(BehaviourSO newParent)
        {
            ParentTree = newParent;
            DeepClone();
        }

        public override void DeepClone()
        {
            base.DeepClone();
            // Instantiate replaces the reference with a copy, and its DeepClone is then called on
            // that copy. Without this step, the clone and the template would edit the same list.
            _querySetList = Instantiate(_querySetList);
            _querySetList.DeepClone();
        }

        [ContextMenu("Re-init_internal")]
        protected override void InitInternal()
        {
            base.InitInternal();
            // The list is created as a nested asset of this link and only accepts QuerySet
            // elements.
            _querySetList = CreateNestedInstance<ReordableSOList>(this, "TransitionQuerySets");
            _querySetList.SetAvailableElementTypes(new ReordableSOList.SOListContentType(typeof(QuerySet), "Query Set"));
            _querySetList.Label = "Query Set List";
        }
        [ContextMenu("Update available Query types in Sets")]
        private void UpdateAvailableQueryTypesInSets()
        {
            var count = _querySetList.GetCount();
            for (int i = 0; i < count; i++)
            {
                var querySet = _querySetList.GetAtIndex<QuerySet>(i);
                querySet.UpdateAvailableQueryTypes();
            }
        }

        public override void DeleteNestable()
        {
            // The nested list is deleted first, while this link still holds its reference.
            _querySetList.DeleteNestable();
            base.DeleteNestable();
        }
    }
}
