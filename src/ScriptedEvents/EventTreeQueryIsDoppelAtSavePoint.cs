/*
 * Passes when the player save reports the evil clone active at the save point with _savePointGUID,
 * inverted by _negate.
 */
using SaveSystem;
using UnityEngine;

namespace ScriptedEvents
{
    public class EventTreeQueryIsDoppelAtSavePoint : EventTreeQueryBase
    {
        [SerializeField] private string _savePointGUID;


        public override bool Validate(object payload = null)
        {
            bool result = SavesHandler.ActiveSave.PlayerData.GetEvilCloneActiveForGUID(_savePointGUID);
            return result ^ _negate;
        }
    }

}
