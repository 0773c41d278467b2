/*
 * Tracks which units are inside a 2D trigger, counting overlapping colliders per unit. OnUnitEnter
 * fires on a unit's first collider, and OnUnitExit fires when its last collider leaves or the unit
 * dies. Subclasses can override the enter, exit and death hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitTrigger : MonoBehaviour
{
    [SerializeField]
    private bool _acceptPlayer = true;

    /// <summary>
    /// Maps each tracked unit to how many of its colliders overlap; a unit with two colliders goes
    /// 1, 2 on entering and 1, 0 on leaving, with UnitExit only at 0.
    /// </summary>
    protected Dictionary<UnitController, int> _trackedUnits = new Dictionary<UnitController, int>();

    public event Action<UnitTrigger, UnitController> OnUnitEnter;
    public event Action<UnitTrigger, UnitController> OnUnitExit;

    /// <summary>
    /// Returns a fresh array copy of the tracked units, in dictionary order.
    /// </summary>
    public UnitController[] GetTrackedUnits()
    {
        var units = new UnitController[_trackedUnits.Count];

        int i = 0;
        foreach (var unit in _trackedUnits.Keys)
        {
            units[i++] = unit;
        }

        return units;
    }

    public int TrackingUnitsCount => _trackedUnits.Count;

    /// <summary>
    /// Subscribes to the unit's death so that a dying unit is dropped even while inside; UnitExit
    /// removes that subscription.
    /// </summary>
    protected virtual void UnitEnter(UnitController unitController)
    {
        if (OnUnitEnter != null)
        {
            OnUnitEnter(this, unitController);
        }

        unitController.OnDeathCallback += UnitDied;
    }

    protected virtual void UnitExit(UnitController unitController)
    {
        if (OnUnitExit != null)
        {
            OnUnitExit(this, unitController);
        }

        unitController.OnDeathCallback -= UnitDied;
    }

    protected virtual void UnitDied(UnitController unitController)
    {
        _trackedUnits.Remove(unitController);
        UnitExit(unitController);
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        var unitController = collider.GetComponent<UnitController>();
        // A null GetComponent result fails this type test and is skipped by the check below; dead
        // units are never tracked.
        if(unitController is PlayerController && !_acceptPlayer)
        {
            return;
        }

        if (unitController && !unitController.IsDead)
        {
            if (_trackedUnits.ContainsKey(unitController))
            {
                _trackedUnits[unitController]++;
            }
            else
            {
                _trackedUnits[unitController] = 1;
                UnitEnter(unitController);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        var unitController = collider.GetComponent<UnitController>();
        if (unitController is PlayerController && !_acceptPlayer)
        {
            return;
        }

        if (unitController && _trackedUnits.ContainsKey(unitController))
        {
            if (--_trackedUnits[unitController] == 0)
            {
                _trackedUnits.Remove(unitController);
                UnitExit(unitController);
            }
        }
    }
}
