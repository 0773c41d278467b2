/*
 * A link between event tree nodes, guarded by query sets: the sets are joined by OR and the
 * queries within a set by AND. The link owns a nested list of EventTreeQuerySet, which DeepClone
 * copies and DeleteNestable removes before the link itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ScriptedEvents
{
    public class EventTreeTransition : NodeTree.LinkBase
    {
        [SerializeField] private ReordableSOList _querySetList;


        public bool Validate()
        {
            int count = _querySetList.GetCount();
            // With no sets, the transition is unconditional.
            if (count == 0)
            {
                return true;
            }

            // Returns true at the first passing set. With sets A (fails) and B (passes), the
            // result comes from B, and a later set C is never checked.
            for (int i = 0; i < count; i++)
            {
                if (_querySetList.GetAtIndex<EventTreeQuerySet>(i).Validate())
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Points the copy at the cloned tree before copying its contents.
        /// </summary>
        public void DeepClone(EventTreeSO newParent)
        {
            ParentTree = newParent;
            DeepClone();
        }

        public override void DeepClone()
        {
            base.DeepClone();

            // Gives the copy its own list instead of the template's, so runtime edits never reach
            // the asset.
            _querySetList = UnityEngine.Object.Instantiate(_querySetList);
            _querySetList.DeepClone();
        }

        public override void DeleteNestable()
        {
            // Deletes the nested list before the link itself.
            _querySetList.DeleteNestable();
            base.DeleteNestable();
        }


        [ContextMenu("Re-init_internal")]
        protected override void InitInternal()
        {
            base.InitInternal();

            // Creates a new nested list that accepts only EventTreeQuerySet. Running this from the
            // context menu replaces the current list reference in this field.
            _querySetList = CreateNestedInstance<ReordableSOList>                    (this, "TransitionQuerySets");
            _querySetList.SetAvailableElementTypes                                  (new ReordableSOList.SOListContentType(typeof(EventTreeQuerySet), "Query Set"));
            _querySetList.Label = "Query Set List";
        }

        [ContextMenu("Update available Query types in Sets")]
        private void UpdateAvailableQueryTypesInSets()
        {
            int querySetsCount = _querySetList.GetCount();
            for (int i = 0; i < querySetsCount; i++)
            {
                _querySetList.GetAtIndex<EventTreeQuerySet>(i).UpdateAvailableQueryTypes();
            }
        }
    }

}
