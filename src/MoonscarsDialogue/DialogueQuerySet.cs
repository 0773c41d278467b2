/*
 * A set of dialogue queries joined by AND: Validate returns false at the first query that fails,
 * and an empty set passes. Initialisation fixes the label and which query types the editor list
 * offers.
 */
using UnityEngine;

namespace MoonscarsDialogue
{
    public class DialogueQuerySet : ReordableSOList
    {
        protected override void InitInternal()
        {
            base.InitInternal();

            UpdateAvailableQueryTypes();
            Label = "Query Set";
        }

        /// <summary>
        /// Limits the editor list to these three query types. Transitions call this from a context
        /// menu to refresh existing sets.
        /// </summary>
        public void UpdateAvailableQueryTypes()
        {
            SetAvailableElementTypes(new SOListContentType(typeof(DialogueQueryCheckFlagFloat), "Check Float Flag"),
                                     new SOListContentType(typeof(DialogueQueryCheckFlagBool), "Check Bool Flag"),
                                     new SOListContentType(typeof(DialogueQueryMoonhunger), "Check Moonhunger"));
        }

        public bool Validate()
        {
            int elemCount = _list.Count;
            for (int i = 0; i < elemCount; i++)
            {
                // Each element must be a DialogueQueryBase, or the cast throws.
                if (!((DialogueQueryBase)_list[i]).Validate())
                {
                    return false;
                }
            }
            return true;
        }
    }

}
