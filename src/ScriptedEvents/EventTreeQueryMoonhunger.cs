/*
 * Passes when the saved moonhunger state matches _checkValue, so it can test for on or off;
 * _negate then inverts the result.
 */
using SaveSystem;
using UnityEngine;


namespace ScriptedEvents
{
    public class EventTreeQueryMoonhunger : EventTreeQueryBase
    {
        [SerializeField] private bool _checkValue = true;


        public override bool Validate(object payload = null)
        {
            return (_checkValue == SavesHandler.ActiveSave.WorldData.MoonhungerActive) ^ _negate;
        }
    }

}
