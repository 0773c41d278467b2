/*
 * Holds an ordered list of event tree query sets as an asset and offers editor context-menu
 * actions to set up its element type and refresh each set's query types.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Query Set List", fileName = "QuerySetList_New")]
public class QuerySetList: ReordableSOList
{
    /// <summary>
    /// Passes when the list is empty or when any set validates; for sets that return false, true,
    /// false it stops at index 1 and returns true.
    /// </summary>
    public bool Validate()
    {
        int count = GetCount();

        if (count == 0)
        {
            return true;
        }

        for (int i = 0; i < count; ++i)
        {
            ScriptedEvents.EventTreeQuerySet querySet = GetAtIndex<ScriptedEvents.EventTreeQuerySet>(i);

            if (querySet.Validate())
                return true;
        }

        return false;
    }

    [ContextMenu("Init")]
    void Init()
    {
        SOListContentType[] availableElementTypes = new[] { new SOListContentType(typeof(ScriptedEvents.EventTreeQuerySet), "Query Set") };

        SetAvailableElementTypes(availableElementTypes);

        Label = "Generic Query Set List";
    }

    [ContextMenu("Update available Query types in Sets")]
    private void UpdateAvailableQueryTypesInSets()
    {
        int count = GetCount();
        for (int i = 0; i < count; ++i)
        {
            GetAtIndex<ScriptedEvents.EventTreeQuerySet>(i).UpdateAvailableQueryTypes();
        }
    }
}
