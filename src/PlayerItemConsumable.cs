/*
 * Base consumable with an empty use effect and an always-usable check.
 */
using UnityEngine;

public class PlayerItemConsumable : PlayerItemBaseSO
{
    public virtual void UseConsumable()
    {
    }

    public virtual bool GetIsUsable() { return true; }
}
