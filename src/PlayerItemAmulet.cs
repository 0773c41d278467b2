/*
 * Amulet item asset holding the unit modifiers it carries, whether it breaks on death, and the
 * amulets it conflicts with.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Item_Amulet_New", menuName = "Player Items/Amulets/Base")]
public class PlayerItemAmulet : PlayerItemBaseSO
{
    [SerializeField] UnitModifierBase[] _modifiersEquipped;
    [SerializeField] public bool _breakableOnDeath;
    /// <summary>
    /// EquipAmulet unequips any equipped amulet in this list when this amulet is equipped.
    /// </summary>
    [SerializeField] List<PlayerItemAmulet> _conflictingAmulets;

	public UnitModifierBase[] ModifiersEquipped => _modifiersEquipped;
	public bool IsBreakableOnDeath => _breakableOnDeath;
    public List<PlayerItemAmulet> ConflictingAmulets => _conflictingAmulets;
}
