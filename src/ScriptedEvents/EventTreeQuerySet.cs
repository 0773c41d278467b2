/*
 * Holds an ordered list of query objects and passes only when each of them passes. InitInternal
 * runs the base setup first, then registers the query types this list offers and its label.
 * Validate walks the list in order and stops at the first query that fails.
 */
using UnityEngine;

namespace ScriptedEvents
{
    /// <summary>
    /// A group of event tree queries that are AND-ed together. A transition passes if any of its
    /// sets passes.
    /// </summary>
    public class EventTreeQuerySet : ReordableSOList
    {
        protected override void InitInternal()
        {
            base.InitInternal();

            UpdateAvailableQueryTypes();
            Label = "Query Set";
        }

        /// <summary>
        /// Only these query types can be added to a set.
        /// </summary>
        public void UpdateAvailableQueryTypes()
        {
            // Each entry pairs a query class with its display name, so a new query type can be
            // offered in a set only after an entry is added here.
            SetAvailableElementTypes(new SOListContentType(typeof(EventTreeQueryCheckFlagFloat), "Check Float Flag"),
                                     new SOListContentType(typeof(EventTreeQueryCheckFlagBool), "Check Bool Flag"),
                                     new SOListContentType(typeof(EventTreeQueryMoonhunger), "Check Moonhunger"),
                                     new SOListContentType(typeof(EventTreeQueryCurrencyOwned), "Currency Owned"),
                                     new SOListContentType(typeof(EventTreeQueryItemOwning), "Item Owned"),
                                     new SOListContentType(typeof(EventTreeQueryPlayerDeathCount), "Player Death Count"),
                                     new SOListContentType(typeof(EventTreeQueryCloneMachineUsedCount), "Clone Machine Used Count"),
                                     new SOListContentType(typeof(EventTreeQueryDoppelgangerActive), "Doppelganger Active"),
                                     new SOListContentType(typeof(EventTreeQueryDoppelgangerCreationCount), "Doppelganger Creation Count"),
                                     new SOListContentType(typeof(EventTreeQueryIsDoppelAtSavePoint), "Doppelganger At Save Point"),
                                     new SOListContentType(typeof(EventTreeQueryPlayingAsOriginal), "Playing As Original"));
        }

        /// <summary>
        /// Every query must pass. An empty set passes.
        /// </summary>
        public bool Validate()
        {
            int elemCount = _list.Count;
            for (int i = 0; i < elemCount; i++)
            {
                // Every element is cast to EventTreeQueryBase, so an element of any other type
                // throws here instead of counting as a failure.
                if (!((EventTreeQueryBase)_list[i]).Validate())
                {
                    // Returning at the first failure means the queries after it are not evaluated.
                    return false;
                }
            }
            return true;
        }
    }

}
