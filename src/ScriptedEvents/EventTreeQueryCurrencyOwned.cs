/*
 * Checks that the player holds at least the minimum bone powder (read from GoldCurrent) and the
 * minimum glands. Each amount is tested only when its flag is set, so with neither flag set the
 * query passes.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class EventTreeQueryCurrencyOwned : EventTreeQueryBase
    {
        [SerializeField] private bool _checkBonePowder;
        [SerializeField] private int  _minBonePowder;

        [SerializeField] private bool _checkGlands;
        [SerializeField] private int  _minGlands;


        public override bool Validate(object payload = null)
        {
            bool isOk = true;

            if (_checkBonePowder)
            {
                isOk = PlayerInventory.GoldCurrent >= _minBonePowder;
            }

            // Glands are checked only if the bone powder check passed. With a minimum of 10 powder
            // and 5 held, the result is false without reading glands.
            if (isOk && _checkGlands)
            {
                isOk = PlayerInventory.GlandsCurrent >= _minGlands;
            }

            return isOk ^ _negate;
        }
    }

}
