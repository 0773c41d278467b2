/*
 * Passes when the player owns _item; stackable items must also be held at least _stackMinimumCount
 * times.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class EventTreeQueryItemOwning : EventTreeQueryBase
    {
        [SerializeField] private PlayerItemBaseSO _item;
        [SerializeField] private int _stackMinimumCount = 1;


        public override bool Validate(object payload = null)
        {
            bool isOk = PlayerInventory.IsItemOwned(_item);
            // For a non-stackable item, ownership alone decides and the count is ignored.
            if (isOk && _item.Stackable)
            {
                isOk = PlayerInventory.GetItemAmount(_item) >= _stackMinimumCount;
            }

            return isOk ^ _negate;
        }
    }

}
