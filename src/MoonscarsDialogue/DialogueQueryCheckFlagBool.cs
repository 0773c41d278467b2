/*
 * Passes when the saved global bool flag equals _isValue, then XORs with _negate.
 */
using UnityEngine;

namespace MoonscarsDialogue
{
    public class DialogueQueryCheckFlagBool : DialogueQueryBase
    {
        [SerializeField, GlobalFlag] private string _globalKey;
        [SerializeField] private bool _isValue;


        public override bool Validate(object payload = null)
        {
            bool? flagValue = SaveSystem.SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<bool>(_globalKey);


            // A missing flag counts as false, so with _isValue false an unset flag passes.
            bool isOk = (flagValue ?? false) == _isValue;
            return isOk ^ _negate;
        }
    }

}
