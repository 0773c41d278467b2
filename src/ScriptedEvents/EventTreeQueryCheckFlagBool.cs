/*
 * Passes when the saved global bool flag equals _isValue, with _negate XORed onto the result.
 */
using SaveSystem;
using UnityEngine;

namespace ScriptedEvents
{
    public class EventTreeQueryCheckFlagBool : EventTreeQueryBase
    {
        [SerializeField, GlobalFlag] private string _globalKey;
        [SerializeField] private bool _isValue;


        public override bool Validate(object payload = null)
        {
            bool? flagValue = SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_globalKey);


            // A missing flag counts as false, so an unset flag passes when _isValue is false.
            bool isOk = (flagValue ?? false) == _isValue;
            return isOk ^ _negate;
        }
    }
}
