/*
 * Reorderable list of modifier assets with the label "Modifiers", offering four modifier types as
 * element choices.
 */
using UnityEngine;

public class UnitModifierSet : ReordableSOList
{
	protected override void InitInternal()
	{
		base.InitInternal();
		// The type list is set before the label on every init.
		ApplyAvailableModifierTypes();
		Label = "Modifiers";
	}

	public UnitModifierBase GetAtIndex(int index)
	{
		// Typed wrapper over the base class's generic lookup by index.
		return GetAtIndex<UnitModifierBase>(index);
	}

	/// <summary>
	/// Also reachable from the inspector context menu, so the type list can be rebuilt by hand.
	/// </summary>
	[ContextMenu("Reset modifier type list")]
	private void ApplyAvailableModifierTypes()
	{
		SetAvailableElementTypes(new SOListContentType[] { new SOListContentType(typeof(UnitModifierDamageOutput), "Damage Output"), new SOListContentType(typeof(UnitModifierPoison), "Poison"), new SOListContentType(typeof(UnitModifierVampirism), "Vampirism"), new SOListContentType(typeof(UnitModifierReceiveDamageDelayed), "Receive Damage Delayed") });
	}
}
