/*
 * Spell that, after the base costs and effect spawn, pushes the caster by _pushbackForce with a
 * post-push physics penalty time; the generic-unit path does the same push for any UnitPawn
 * without costs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Item_ActiveDustBlast", menuName = "Player Items/Spells/Dust Blast")]
public class PlayerItemSpellDustBlast : PlayerItemSpell
{
    [Header("DustBlast specific")]
    [SerializeField] private Vector2 _pushbackForce;
    [SerializeField] private float _postPushPhysicsPenaltyTime;

    public override void DoAction(PlayerPawn player)
    {
        base.DoAction(player);

        // The push follows the base action, so the effect is spawned before the caster moves.
        player.ApplyPushForce(_pushbackForce, _postPushPhysicsPenaltyTime, true);
    }

    public override void DoActionGenericUnit(UnitPawn unit)
    {
        base.DoActionGenericUnit(unit);

        unit.ApplyPushForce(_pushbackForce, _postPushPhysicsPenaltyTime, true);
    }
}
