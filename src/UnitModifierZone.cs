/*
 * Registers its modifiers on each player or unit that enters its trigger and unregisters them when
 * it leaves. Awake subscribes to the enter and exit events of whichever PlayerTrigger and
 * UnitTrigger sit on the same object. _unitList tracks everyone inside whether or not the zone is
 * enabled. OnEnable applies and OnDisable strips effects for all of them, while the enter and exit
 * handlers change modifiers only while enabled, so each register pairs with one unregister.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitModifierZone : MonoBehaviour
{
	[SerializeField]
	private UnitModifierBase[] _modifiers;

	private UnitTrigger _unitTrigger;

	private PlayerTrigger _playerTrigger;

	/// <summary>
	/// Holds both players and units, since a PlayerController is added here as a UnitController.
	/// </summary>
	private List<UnitController> _unitList = new List<UnitController>();

	private void ApplyEffects(UnitController unit)
	{
		UnitModifierController modifierController = unit.UnitPawn.ModifierController;
		for (int i = 0; i < _modifiers.Length; i++)
		{
			modifierController.RegisterModifierSelf(_modifiers[i]);
		}
	}

	private void StripEffects(UnitController unit)
    {
        // A null unit is logged and skipped, so UnitPawn is never read on null.
        if (unit == null)
        {
            Debug.Log("UnitModifierZone::StripEffects() - unit is null");
            return;
        }
		UnitModifierController modifierController = unit.UnitPawn.ModifierController;
		for (int i = 0; i < _modifiers.Length; i++)
		{
			modifierController.UnregisterModifierSelf(_modifiers[i]);
		}
	}

	private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
	{
		// Added even while disabled, so a later OnEnable still applies the effects.
		_unitList.Add(player);
		if (base.enabled)
		{
			ApplyEffects(player);
		}
	}

	private void OnPlayerExit(PlayerTrigger trigger, PlayerController player)
	{
		// When disabled, OnDisable has already stripped the effects, so stripping here again would
		// double the unregister.
		if (base.enabled)
		{
			StripEffects(player);
		}
		_unitList.Remove(player);
	}

	private void OnUnitEnter(UnitTrigger trigger, UnitController unit)
	{
		_unitList.Add(unit);
		if (base.enabled)
		{
			ApplyEffects(unit);
		}
	}

	private void OnUnitExit(UnitTrigger trigger, UnitController unit)
	{
		if (base.enabled)
		{
			StripEffects(unit);
		}
		// Removed even while disabled, so a later OnEnable does not reapply effects to a unit that
		// has left.
		_unitList.Remove(unit);
	}

	private void Awake()
	{
		_playerTrigger = GetComponent<PlayerTrigger>();
		if (_playerTrigger != null)
		{
			_playerTrigger.OnPlayerEnter += OnPlayerEnter;
			_playerTrigger.OnPlayerExit += OnPlayerExit;
		}
		_unitTrigger = GetComponent<UnitTrigger>();
		if (_unitTrigger != null)
		{
			_unitTrigger.OnUnitEnter += OnUnitEnter;
			_unitTrigger.OnUnitExit += OnUnitExit;
		}
	}

	private void OnEnable()
	{
		for (int i = 0; i < _unitList.Count; i++)
		{
			ApplyEffects(_unitList[i]);
		}
	}

	private void OnDisable()
	{
		for (int i = 0; i < _unitList.Count; i++)
		{
			StripEffects(_unitList[i]);
		}
	}
}
