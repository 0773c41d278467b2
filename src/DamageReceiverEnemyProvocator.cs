/*
 * Makes damage depend on which side a hit lands. After the base adjustments, rear and front hits
 * get separate multipliers. Rear hits can force the hurt animation, while front hits can suppress
 * hurt and blood and scale ministun stacks.
 */
using UnityEngine;

public class DamageReceiverEnemyProvocator : DamageReceiver
{
    [Header("Enemy Provocator specifics")]
    [SerializeField] private bool _backAttackAlwaysTriggerHurtAnim;
    [SerializeField] private bool _frontAttackNeverTriggerHurtAnim;
    [SerializeField] private float _frontAttackMinistunStacksMultiplier = 1f;
    [SerializeField] private float _frontAttackMultiplier;
    [SerializeField] private float _rearAttackMultiplier;

    protected override DamageTriggerProperties GetModifiedProperties(DamagingTrigger sender)
    {
        DamageTriggerProperties modifiedProperties = base.GetModifiedProperties(sender);

        // A hit counts as rear when the attacker's flip matches this unit's. Multipliers left at
        // their field default of 0 turn damage to 0.
        bool isRearAttack = sender.IsFlippedX == _unitPawn.IsFlipX;
        float multiplier = isRearAttack ? _rearAttackMultiplier : _frontAttackMultiplier;
        modifiedProperties.Damage = Mathf.RoundToInt(modifiedProperties.Damage * multiplier);

        if(isRearAttack)
        {
            // The retained or serialized Never/Always flags still take priority over these side
            // rules.
            if(_backAttackAlwaysTriggerHurtAnim && !NeverTriggerHurt)
            {
                modifiedProperties.TriggerHurtAnimation = true;
            }
        }
        else
        {
            if(_frontAttackNeverTriggerHurtAnim && !AlwaysTriggerHurt)
            {
                modifiedProperties.TriggerHurtAnimation = false;
                modifiedProperties.SpawnBlood = false;
            }

            // Truncated like the base scaling, so 3 stacks * 0.5 gives 1.
            modifiedProperties.MiniStunStacks = (int)(modifiedProperties.MiniStunStacks * _frontAttackMinistunStacksMultiplier);
        }

        return modifiedProperties;
    }
}
