/*
 * Passes while the active save marks moonhunger active, inverted by _negate.
 */
using UnityEngine;

namespace MoonscarsDialogue
{
    public class DialogueQueryMoonhunger : DialogueQueryBase
    {
        public override bool Validate(object payload = null)
        {
            return (SaveSystem.SavesHandler.ActiveSave.WorldData.MoonhungerActive) ^ _negate;
        }
    }

}
