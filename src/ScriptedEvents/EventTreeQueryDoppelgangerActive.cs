/*
 * Passes while the player save records an active doppelganger, inverted by _negate.
 */
using SaveSystem;

namespace ScriptedEvents
{
    public class EventTreeQueryDoppelgangerActive : EventTreeQueryBase
    {
        public override bool Validate(object payload = null)
        {
            bool isTrue = SavesHandler.ActiveSave.PlayerData.IsDoppelgangerActive;
            return isTrue ^ _negate;
        }
    }

}
