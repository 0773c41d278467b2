/*
 * Spell with no behaviour of its own; casting applies only the base costs, effect spawn and
 * cooldown.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Item_Spell_Renewal", menuName = "Player Items/Spells/Renewal")]
public class PlayerItemSpellRenewal : PlayerItemSpell
{
    public override void DoAction(PlayerPawn player)
    {
        base.DoAction(player);
    }
}
