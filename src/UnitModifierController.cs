/*
 * Tracks the modifier assets active on one unit and drives their lifecycle. RegisterModifierSelf
 * filters out stuns and buildups arriving too soon, replaces non-stackable copies, and calls
 * ActivateModifier. For timed modifiers it also starts a coroutine that later unregisters them.
 * Activate and Deactivate are virtual, so subclasses can keep their own totals after the base list
 * and hooks are updated. Update runs each active modifier's OnUpdate, damage from the
 * DamageReceiver is routed to buildup modifiers, and OnDestroy unregisters everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitModifierController : MonoBehaviour
{
	[SerializeField]
	private DamageReceiver _damageReceiver;
	[SerializeField]
	private bool _ignoreStuns;

	protected UnitController _unitController;
	protected HealthEntity _healthEntity;

	/// <summary>
	/// May hold the same asset more than once for stackable modifiers; each deactivation removes
	/// one entry.
	/// </summary>
	protected List<UnitModifierBase> _activeModifiers = new List<UnitModifierBase>();
	protected List<UnitModifierBase> _onHitApplyModifiers = new List<UnitModifierBase>();
	/// <summary>
	/// Holds one entry per modifier asset. A second timed registration of a stackable modifier
	/// overwrites the entry, while the earlier coroutine keeps running.
	/// </summary>
	protected Dictionary<UnitModifierBase, Coroutine> _lateUnregisterCoroutines = new Dictionary<UnitModifierBase, Coroutine>();

	/// <summary>
	/// Additive: 1 plus the sum of BuffDurationAdd values, so two +0.25 modifiers give 1.5.
	/// </summary>
	private float _buffTimeMultiplier = 1.0f;
	private float _onHitManaMultiplier = 1.0f;
	private float _onDeathManaMultiplier = 1.0f;

	/// <summary>
	/// Set when a late-damage buildup ends; Update then removes the other active members of that
	/// set.
	/// </summary>
	private bool _queueBuildupLateDamageRemove = false;

	private float _nextBuildupApplyTime = 0.0f;

	public List<UnitModifierBase> ActiveModifiers => _activeModifiers;
	public List<UnitModifierBase> OnHitModifiers => _onHitApplyModifiers;
	public float BuffTimeMultiplier => _buffTimeMultiplier;
	public float OnHitManaMultiplier => _onHitManaMultiplier;
	public float OnDeathManaMultiplier => _onDeathManaMultiplier;

	public event Action<UnitModifierBase> OnModifierSelfAppliedEvent;
	public event Action<UnitModifierBase> OnModifierSelfRemovedEvent;

	public void RegisterModifierSelf(UnitModifierBase modifier)
	{
		if (_ignoreStuns && (modifier is UnitModifierStun))
		{
			return;
		}

		// Buildups are rate-limited across all buildup assets. One applied at time t blocks any
		// other until t plus BuildupApplyCooldown, and a rejected call changes nothing.
		if (modifier.Flags.HasFlag(UnitModifierBase.EModifierFlags.PlayerBuildup))
		{
			if (Time.time < _nextBuildupApplyTime)
			{
				return;
			}
			else
			{
				_nextBuildupApplyTime = Time.time + Constants.PlayerRelated.BuildupApplyCooldown;
			}
		}

		// Cancel reactivation
		if (modifier.Flags.HasFlag(UnitModifierBase.EModifierFlags.NonStackable))
		{
			// Removing the old copy and its timer makes a re-register restart the full duration
			// instead of stacking.
			if (_activeModifiers.Contains(modifier))
			{
				UnregisterModifierSelf(modifier);
			}

			if (_lateUnregisterCoroutines.ContainsKey(modifier))
			{
				StopCoroutine(_lateUnregisterCoroutines[modifier]);
				_lateUnregisterCoroutines.Remove(modifier);
			}
		}

		ActivateModifier(modifier);

		if (modifier.Flags.HasFlag(UnitModifierBase.EModifierFlags.Timed))
		{
			_lateUnregisterCoroutines[modifier] = StartCoroutine(CDelayedUnregisterSelf(modifier));
		}
	}

	public void UnregisterModifierSelf(UnitModifierBase modifier)
	{
		// Inactive modifiers are ignored, so a timer firing after a manual removal does nothing.
		if (_activeModifiers.Contains(modifier))
		{
			DeactivateModifier(modifier);
		}
	}

	public void RegisterModifierOnHit(UnitModifierBase modifier)
	{
		_onHitApplyModifiers.Add(modifier);
	}

	public void UnregisterModifierOnHit(UnitModifierBase modifier)
	{
		_onHitApplyModifiers.Remove(modifier);
	}

	private IEnumerator CDelayedUnregisterSelf(UnitModifierBase modifier)
	{
		// The wait is fixed when the coroutine starts: Duration 4 with buff multiplier 1.5 and
		// buildup modifier 0.5 waits 3 seconds. Later multiplier changes do not affect it.
		var wait = modifier.Duration;

		if (modifier.Flags.HasFlag(UnitModifierBase.EModifierFlags.Timed))
		{
			wait *= _buffTimeMultiplier;

			// Player modifiers -- buildups
			if (modifier.Flags.HasFlag(UnitModifierBase.EModifierFlags.PlayerBuildup))
			{
				wait *= Singleton<SceneController>.Instance.Player.PlayerPawn.PlayerModifierController.BuildupDurationModifier;
			}
		}
		yield return new WaitForSeconds(wait);

		UnregisterModifierSelf(modifier);
	}

	protected virtual void ActivateModifier(UnitModifierBase modifier)
	{
		_activeModifiers.Add(modifier);

		// Hooks receive the UnitController and HealthEntity cached in Awake.
		modifier.OnStart(_unitController, _healthEntity);

		// Events
		if (OnModifierSelfAppliedEvent is not null)
		{
			OnModifierSelfAppliedEvent(modifier);
		}

		// Post Registration Adjustments
		var modOnHit = modifier as UnitModifierOnHitApplyModifiers;
		// Each sub-modifier joins the on-hit list and is removed again in DeactivateModifier.
		if (modOnHit != null)
		{
			var subMods = modOnHit.ModifiersToApply;
			for (int a = 0; a < subMods.Length; a++)
			{
				var subMod = subMods[a];

				RegisterModifierOnHit(subMod);
			}
		}

		// Percentage Adjustments
		var modDuration = modifier as UnitModifierPlayerBuffDuration;
		if (modDuration != null)
		{
			_buffTimeMultiplier += modDuration.BuffDurationAdd;
		}

		// Special
		var modReward = modifier as UnitModifierEnemyManaReward;
		if (modReward != null)
		{
			// Mana reward multipliers compound: 2 and 1.5 give 3.
			_onHitManaMultiplier *= modReward.MultiplierOnHit;
			_onDeathManaMultiplier *= modReward.MultiplierOnDeath;
		}
	}

	protected virtual void DeactivateModifier(UnitModifierBase modifier)
	{
		_activeModifiers.Remove(modifier);

		modifier.OnEnd(_unitController, _healthEntity);

		// Events
		if (OnModifierSelfRemovedEvent is not null)
		{
			OnModifierSelfRemovedEvent(modifier);
		}

		// When any member of BuildupsDamageAfterTime ends, the rest of that set is flagged for
		// removal on the next Update.
		if (AssetDatabaseSO.Instance.BuildupsDamageAfterTime.Contains(modifier))
		{
			_queueBuildupLateDamageRemove = true;
		}

		// Post Registration Adjustments
		var modOnHit = modifier as UnitModifierOnHitApplyModifiers;
		if (modOnHit != null)
		{
			var subMods = modOnHit.ModifiersToApply;
			for (int a = 0; a < subMods.Length; a++)
			{
				var subMod = subMods[a];

				UnregisterModifierOnHit(subMod);
			}
		}

		// Percentage Adjustments
		var modDuration = modifier as UnitModifierPlayerBuffDuration;
		if (modDuration != null)
		{
			_buffTimeMultiplier -= modDuration.BuffDurationAdd;
		}

		// Special
		var modReward = modifier as UnitModifierEnemyManaReward;
		if (modReward != null)
		{
			_onHitManaMultiplier /= modReward.MultiplierOnHit;
			_onDeathManaMultiplier /= modReward.MultiplierOnDeath;
		}
	}

	//
	// Events
	//

	protected virtual void OnDamageReceived(int damageAmount, DamagingTrigger sender)
	{
		// Lets each active buildup decide from the sender whether to register its follow-up
		// modifiers.
		for (int a = 0; a < _activeModifiers.Count; a++)
		{
			var mod = _activeModifiers[a];
			var modBuildup = mod as UnitModifierBuildup;

			if (modBuildup != null)
			{
				modBuildup.UnitReceivedDamage(this, sender);
			}
		}
	}

	private void UnitModifierDamageEventRequest()
	{
		// Applies every damage-on-event modifier once and then removes them all.
		var forUnregister = new List<UnitModifierBase>();

		for (int a = 0; a < _activeModifiers.Count; a++)
		{
			var mod = _activeModifiers[a];
			var modDamageOnEvent = mod as UnitModifierDamageOnEvent;

			if (modDamageOnEvent != null)
			{
				modDamageOnEvent.DoDamage(_damageReceiver.UnitPawn);
				forUnregister.Add(modDamageOnEvent);
			}
		}

		// Modifier unregister this way to avoid collection changed while iterating
		for (int a = 0; a < forUnregister.Count; a++)
		{
			UnregisterModifierSelf(forUnregister[a]);
		}
	}

	//
	// Base
	//

	private void Awake()
	{
		// Components are looked up on this GameObject and are null if absent.
		_unitController = GetComponent<UnitController>();
		_healthEntity = GetComponent<HealthEntity>();
	}

	protected virtual void Start()
	{
		_damageReceiver.OnDamageReceived += OnDamageReceived;
	}

	protected virtual void OnDestroy()
	{
		_damageReceiver.OnDamageReceived -= OnDamageReceived;

		// Cleanup when unit is killed
		for (int a = _activeModifiers.Count - 1; a >= 0; a--)
		{
			UnregisterModifierSelf(_activeModifiers[a]);
		}
	}

	private void Update()
	{
		for (int a = 0; a < _activeModifiers.Count; a++)
		{
			_activeModifiers[a].OnUpdate(_unitController, _healthEntity);
		}

		// Buildup, delayed late remove
		if (_queueBuildupLateDamageRemove)
		{
			var lateDamageMods = AssetDatabaseSO.Instance.BuildupsDamageAfterTime;
			var foundLateDamageMods = new List<UnitModifierBase>();

			// Matches are collected first and removed afterwards, so the list is not changed while
			// it is being scanned.
			for (int a = 0; a < _activeModifiers.Count; a++)
			{
				var mod = _activeModifiers[a];
				if (lateDamageMods.Contains(mod))
				{
					foundLateDamageMods.Add(mod);
				}
			}

			for (int a = 0; a < foundLateDamageMods.Count; a++)
			{
				UnregisterModifierSelf(foundLateDamageMods[a]);
			}

			_queueBuildupLateDamageRemove = false;
		}
	}
}
