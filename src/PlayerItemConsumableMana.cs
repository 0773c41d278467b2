/*
 * Consumable that restores a set amount of mana through PlayerInventory.ModifyMana, optionally
 * paying down debt.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Item_Consumable_Mana", menuName = "Player Items/Consumable/Mana")]
public class PlayerItemConsumableMana : PlayerItemConsumable
{
    [Header("Consumable Mana")]
    [SerializeField] int _mana;
    [SerializeField] bool _affectDebt;

    public override void UseConsumable()
    {
        base.UseConsumable();
        PlayerInventory.ModifyMana(_mana, _affectDebt);
    }

    public override bool GetIsUsable()
    {
        // Usable while mana is below the unpenalized maximum or any debt remains.
        bool manaBelowMax = PlayerInventory.Mana < PlayerInventory.ManaMaxAvailable;
        bool hasManaDebt = PlayerInventory.ManaDebt > 0;
        return (manaBelowMax || hasManaDebt);
    }
}
