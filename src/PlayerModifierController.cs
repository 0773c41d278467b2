/*
 * Extends the generic modifier controller with player-only totals that other systems read through
 * its properties. ActivateModifier and DeactivateModifier call the base first, then test the
 * modifier's type. Multipliers are multiplied in and divided out, flat values are added and
 * subtracted, and on/off effects use counters that are read as booleans. Start applies the
 * equipped amulets and the active bravery bonuses, then subscribes to amulet equip changes and
 * killing blows. OnDestroy unsubscribes after the base has unregistered every active modifier,
 * which reverses all totals; mana-related changes are pushed straight into PlayerInventory.
 */
using UnityEngine;

public class PlayerModifierController : UnitModifierController
{
	[Header("Player")]
	[SerializeField]
	private DamagingTriggerGroupPlayer _damagingTriggerGroupPlayer;
	[SerializeField]
	private UnitModifierBase[] _specialRenegerationBonuses;

	/// <summary>
	/// Product of the active buildup-duration multipliers; the base controller's
	/// CDelayedUnregisterSelf multiplies the wait of PlayerBuildup modifiers by it.
	/// </summary>
	private float _buildupDurationModifier = 1.0f;

	/// <summary>
	/// Cost multipliers start at 1 and are multiplied per modifier: 0.8 and 0.5 give 0.4, and
	/// removing the 0.8 divides back to 0.5.
	/// </summary>
	private float _spellCostModifier = 1.0f;
	private float _buffCostModifier = 1.0f;
	/// <summary>
	/// Mirrored into PlayerInventory.ManaPenaltyCostMultiplier on every change.
	/// </summary>
	private float _manaPenaltyCostMultiplier = 1.0f;

	// Equipped Weapons Properties
	private PlayerItemWeapon _lastWeapon;

	// Active Modifier Properties
	private int _spellCostBP = 0;
	private int _spellCostGlands = 0;
	/// <summary>
	/// Counters instead of bools so that sources can overlap: two dash-chain modifiers give 2, and
	/// IsDashChainActive stays true until both are removed.
	/// </summary>
	private int _dashChainActiveCount = 0;
	/// <summary>
	/// Sum of the active chances; not clamped here.
	/// </summary>
	private float _spellIchorDebtReturnChance = 0.0f;
	private int _deathNoPenaltiesCount = 0;
	private int _moonhungerForcedCount = 0;
	private int _dashShouldDamageCount = 0;
	private int _maxManaBonus = 0;
	/// <summary>
	/// Summed heal amounts from all active parry-heal modifiers.
	/// </summary>
	private int _parrySuccessHeal = 0;
	private int _cocoonExplodeOnUseCount = 0;
	private int _cocoonRavenousOnUseCount = 0;

	public float BuildupDurationModifier => _buildupDurationModifier;
	public float SpellCostModifier => _spellCostModifier;
	public float BuffCostModifier => _buffCostModifier;
	public int SpellCostBP => _spellCostBP;
	public int SpellCostGlands => _spellCostGlands;
	public bool IsDashChainActive => _dashChainActiveCount > 0;
	public float SpellIchorDebtReturnChance => _spellIchorDebtReturnChance;
	public bool DeathNoPenalties => _deathNoPenaltiesCount > 0;
	public bool MoonhungerForced => _moonhungerForcedCount > 0;
	public bool DashShouldDamage => _dashShouldDamageCount > 0;
	public int MaxManaBonus => _maxManaBonus;
	public int ParrySuccessHeal => _parrySuccessHeal;
	public bool CocoonExplodeOnUse => _cocoonExplodeOnUseCount > 0;
	public bool CocoonRavenousOnUse => _cocoonRavenousOnUseCount > 0;

	/// <summary>
	/// Removes each configured bonus that is currently active, one instance per configured entry,
	/// since each unregister removes a single list entry.
	/// </summary>
	public void UnregisterSpecialRegenerationBonuses()
	{
		for (var i = 0; i < _specialRenegerationBonuses.Length; i++)
		{
			var mod = _specialRenegerationBonuses[i];

			if (_activeModifiers.Contains(mod))
			{
				UnregisterModifierSelf(mod);
			}
		}
	}

	//
	// Amulets
	//

	private void RegisterAmuletModifiers(PlayerItemAmulet amulet)
	{
		// Registers every modifier the amulet lists; used both at Start and on later equips.
		var modAr = amulet.ModifiersEquipped;
		for (int m = 0; m < modAr.Length; m++)
		{
			RegisterModifierSelf(modAr[m]);
		}
	}

	private void UnregisterAmuletModifiers(PlayerItemAmulet amulet)
	{
		// Undoes an equip only if ModifiersEquipped still returns the same modifiers it returned
		// when the amulet was equipped.
		var modAr = amulet.ModifiersEquipped;
		for (int m = 0; m < modAr.Length; m++)
		{
			UnregisterModifierSelf(modAr[m]);
		}
	}

	//
	// Inventory
	//

	private void ApplyInventoryModifiers()
	{
		// Applies the amulets already equipped when Start runs; later equips arrive through the
		// OnAmuletEquipped event.
		var allAmulets = PlayerInventory.AmuletsEquipped;

		foreach (var amulet in allAmulets)
		{
			// Null entries in the equipped list are skipped.
			if (amulet != null)
			{
				RegisterAmuletModifiers(amulet);
			}
		}
	}

	//
	// Bravery
	//

	private void ApplyBraveryModifiers()
	{
		// Each entry of BraveryBonusesActive is used as an index into this list: entries 0 and 2
		// register the Effect of bonuses 0 and 2.
		var possibleBonuses = AssetDatabaseSO.Instance.CloningSystemSettings.BraveryBonusEffects;

		var bonusFlags = SaveSystem.SavesHandler.ActiveSave.BraveryData.BraveryBonusesActive;

		for (int m = 0; m < bonusFlags.Count; m++)
		{
			RegisterModifierSelf(possibleBonuses[bonusFlags[m]].Effect);
		}
	}

	//
	// Modifiers Generic
	//

	protected override void ActivateModifier(UnitModifierBase modifier)
	{
		// The base call adds the modifier to the active list, runs OnStart and raises the applied
		// event before any of the player totals below change.
		base.ActivateModifier(modifier);

		// These checks are separate ifs, not an else chain, so each one is tested for every
		// modifier.
		var modSpellCost = modifier as UnitModifierSpellCost;
		if (modSpellCost != null)
		{
			_spellCostModifier *= modSpellCost.SpellCostMultiplier;
			_buffCostModifier *= modSpellCost.BuffCostMultiplier;
		}

		var modSpellCostCurrency = modifier as UnitModifierSpellCostCurrency;
		if (modSpellCostCurrency != null)
		{
			_spellCostBP += modSpellCostCurrency.SpellCostBP;
			_spellCostGlands += modSpellCostCurrency.SpellCostGlands;
		}

		var modManaHealPenalty = modifier as UnitModifierManaHealPenalty;
		if (modManaHealPenalty != null)
		{
			_manaPenaltyCostMultiplier *= modManaHealPenalty.ManaHealPenaltyMultiplier;
			// The inventory receives the new multiplier before recalculating, so the recalculation
			// uses it.
			PlayerInventory.ManaPenaltyCostMultiplier = _manaPenaltyCostMultiplier;
			PlayerInventory.RecalculateManaMaxAvailable();
		}

		var modDashChain = modifier as UnitModifierDashChain;
		if (modDashChain != null)
		{
			_dashChainActiveCount++;
		}

		var modSpellIchorDebtReturn = modifier as UnitModifierSpellIchorDebtReturn;
		if (modSpellIchorDebtReturn != null)
		{
			_spellIchorDebtReturnChance += modSpellIchorDebtReturn.SpellDebtReturnChance;
		}

		var modDeathNoPenalties = modifier as UnitModifierDeathNoPenalties;
		if (modDeathNoPenalties != null)
		{
			_deathNoPenaltiesCount++;
		}

		var modMoonhungerForced = modifier as UnitModifierPlayerMoonhungerForced;
		if (modMoonhungerForced != null)
		{
			_moonhungerForcedCount++;
		}

		var modPlayerDashDamages = modifier as UnitModifierPlayerDashDamages;
		if (modPlayerDashDamages != null)
		{
			_dashShouldDamageCount++;
		}

		var modPlayerMaxMana = modifier as UnitModifierPlayerMaxMana;
		if (modPlayerMaxMana != null)
		{
			_maxManaBonus += modPlayerMaxMana.PlayerMaxManaAdd;
			// Max mana is recalculated and then mana is refilled, on removal as well as on
			// addition.
			PlayerInventory.RecalculateManaMaxAvailable();
			PlayerInventory.RefillMana();
		}

		var modPlayerBuildupDuration = modifier as UnitModifierPlayerBuildupDuration;
		if (modPlayerBuildupDuration != null)
		{
			_buildupDurationModifier *= modPlayerBuildupDuration.BuildupDurationMultiplier;
		}

		var modPlayerParryHeal = modifier as UnitModifierPlayerParryHeal;
		if (modPlayerParryHeal != null)
		{
			_parrySuccessHeal += modPlayerParryHeal.HealAmount;
		}

		var modCocoonExplode = modifier as UnitModifierPlayerCocoonExplodeOnUse;
		if (modCocoonExplode != null)
		{
			_cocoonExplodeOnUseCount++;
		}

		var modCocoonRavenous = modifier as UnitModifierPlayerCocoonRavenousOnUse;
		if (modCocoonRavenous != null)
		{
			_cocoonRavenousOnUseCount++;
		}
	}

	protected override void DeactivateModifier(UnitModifierBase modifier)
	{
		// Must mirror ActivateModifier branch for branch so that every total returns to its
		// starting value once all modifiers are gone.
		base.DeactivateModifier(modifier);

		var modSpellCost = modifier as UnitModifierSpellCost;
		if (modSpellCost != null)
		{
			_spellCostModifier /= modSpellCost.SpellCostMultiplier;
			_buffCostModifier /= modSpellCost.BuffCostMultiplier;
		}

		var modSpellCostCurrency = modifier as UnitModifierSpellCostCurrency;
		if (modSpellCostCurrency != null)
		{
			_spellCostBP -= modSpellCostCurrency.SpellCostBP;
			_spellCostGlands -= modSpellCostCurrency.SpellCostGlands;
		}

		var modManaHealPenalty = modifier as UnitModifierManaHealPenalty;
		if (modManaHealPenalty != null)
		{
			_manaPenaltyCostMultiplier /= modManaHealPenalty.ManaHealPenaltyMultiplier;
			PlayerInventory.ManaPenaltyCostMultiplier = _manaPenaltyCostMultiplier;
			PlayerInventory.RecalculateManaMaxAvailable();
		}

		var modDashChain = modifier as UnitModifierDashChain;
		if (modDashChain != null)
		{
			_dashChainActiveCount--;
		}

		var modSpellIchorDebtReturn = modifier as UnitModifierSpellIchorDebtReturn;
		if (modSpellIchorDebtReturn != null)
		{
			_spellIchorDebtReturnChance -= modSpellIchorDebtReturn.SpellDebtReturnChance;
		}

		var modDeathNoPenalties = modifier as UnitModifierDeathNoPenalties;
		if (modDeathNoPenalties != null)
		{
			_deathNoPenaltiesCount--;
		}

		var modMoonhungerForced = modifier as UnitModifierPlayerMoonhungerForced;
		if (modMoonhungerForced != null)
		{
			_moonhungerForcedCount--;
		}

		var modPlayerDashDamages = modifier as UnitModifierPlayerDashDamages;
		if (modPlayerDashDamages != null)
		{
			_dashShouldDamageCount--;
		}

		var modPlayerMaxMana = modifier as UnitModifierPlayerMaxMana;
		if (modPlayerMaxMana != null)
		{
			_maxManaBonus -= modPlayerMaxMana.PlayerMaxManaAdd;
			PlayerInventory.RecalculateManaMaxAvailable();
			PlayerInventory.RefillMana();
		}

		var modPlayerBuildupDuration = modifier as UnitModifierPlayerBuildupDuration;
		if (modPlayerBuildupDuration != null)
		{
			_buildupDurationModifier /= modPlayerBuildupDuration.BuildupDurationMultiplier;
		}

		var modPlayerParryHeal = modifier as UnitModifierPlayerParryHeal;
		if (modPlayerParryHeal != null)
		{
			_parrySuccessHeal -= modPlayerParryHeal.HealAmount;
		}

		var modCocoonExplode = modifier as UnitModifierPlayerCocoonExplodeOnUse;
		if (modCocoonExplode != null)
		{
			_cocoonExplodeOnUseCount--;
		}

		var modCocoonRavenous = modifier as UnitModifierPlayerCocoonRavenousOnUse;
		if (modCocoonRavenous != null)
		{
			_cocoonRavenousOnUseCount--;
		}
	}

	//
	// Events
	//

	private void OnAmuletEquipped(PlayerItemAmulet amulet, int slot)
	{
		// The slot index is not used; only the amulet's modifiers matter.
		RegisterAmuletModifiers(amulet);
	}

	private void OnAmuletUnequipped(PlayerItemAmulet amulet, int slot)
	{
		UnregisterAmuletModifiers(amulet);
	}

	private void OnDealtKillingBlow()
	{
		// Passes this controller to every active after-kill modifier, which may register more
		// modifiers on it.
		for (int a = 0; a < _activeModifiers.Count; a++)
		{
			var mod = _activeModifiers[a];
			var incr = mod as UnitModifierAfterKillDamageIncreaser;

			if (incr != null)
			{
				incr.RunOnPlayerKilledSomeone(this);
			}
		}
	}

	protected override void OnDamageReceived(int damageAmount, DamagingTrigger sender)
	{
		// The base handling of buildup modifiers runs before reflection and ichor gain.
		base.OnDamageReceived(damageAmount, sender);

		for (int a = 0; a < _activeModifiers.Count; a++)
		{
			var mod = _activeModifiers[a];

			var damageReflect = mod as UnitModifierDamageReflect;
			if (damageReflect != null)
			{
				// Reflects part of the hit back to the sender's unit.
				damageReflect.UnitReceivedDamage(damageAmount, sender);
			}

			var ichorOnReceiveDamage = mod as UnitModifierPlayerIchorOnReceiveDamage;
			if (ichorOnReceiveDamage != null)
			{
				ichorOnReceiveDamage.PlayerReceivedDamage(damageAmount);
			}
		}
	}

	//
	// Base
	//

	protected override void Start()
	{
		// The base subscribes to damage first. Amulets and bravery bonuses are applied before the
		// equip events are hooked, so an amulet that is already equipped is registered only once.
		base.Start();

		ApplyInventoryModifiers();
		ApplyBraveryModifiers();

		PlayerInventory.OnAmuletEquipped += OnAmuletEquipped;
		PlayerInventory.OnAmuletUnequipped += OnAmuletUnequipped;
		_damagingTriggerGroupPlayer.OnDealtKillingBlow += OnDealtKillingBlow;
	}

	protected override void OnDestroy()
	{
		// The base unregisters all active modifiers through the overridden DeactivateModifier, so
		// the inventory's mana penalty multiplier is divided back out before the events are
		// unsubscribed.
		base.OnDestroy();

		PlayerInventory.OnAmuletEquipped -= OnAmuletEquipped;
		PlayerInventory.OnAmuletUnequipped -= OnAmuletUnequipped;
		_damagingTriggerGroupPlayer.OnDealtKillingBlow -= OnDealtKillingBlow;
	}
}
