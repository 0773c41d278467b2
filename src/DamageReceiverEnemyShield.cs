/*
 * Gives directional damage to a shielded unit: rear and front hits use separate multipliers, rear
 * hits can force the hurt animation, and front hits can suppress hurt and blood and scale ministun
 * stacks.
 */
using UnityEngine;

public class DamageReceiverEnemyShield : DamageReceiver
{
    [Header("Enemy Shield specifics")]
    [SerializeField] private bool _backAttackAlwaysTriggerHurtAnim;
    [SerializeField] private bool _frontAttackNeverTriggerHurtAnim;
    [SerializeField] private float _frontAttackMinistunStacksMultiplier = 1f;
    [SerializeField] private float _frontAttackMultiplier;
    [SerializeField] private float _rearAttackMultiplier;

    /// <summary>
    /// Set from outside; while true, every hit uses the rear multiplier.
    /// </summary>
    public bool IsStunned { get; set; }

    protected override DamageTriggerProperties GetModifiedProperties(DamagingTrigger sender)
    {
        DamageTriggerProperties modifiedProperties = base.GetModifiedProperties(sender);

        bool isRearAttack = sender.IsFlippedX == _unitPawn.IsFlipX;
        // A stunned unit hit from the front takes rear damage but still gets the front-hit hurt,
        // blood and ministun handling below.
        float multiplier = IsStunned || isRearAttack ? _rearAttackMultiplier : _frontAttackMultiplier;
        modifiedProperties.Damage = Mathf.RoundToInt(modifiedProperties.Damage * multiplier);

        if (isRearAttack)
        {
            if (_backAttackAlwaysTriggerHurtAnim && !NeverTriggerHurt)
            {
                modifiedProperties.TriggerHurtAnimation = true;
            }
        }
        else
        {
            // Skipped when a forced-hurt flag is on, so Always still wins over the shield rule.
            if (_frontAttackNeverTriggerHurtAnim && !AlwaysTriggerHurt)
            {
                modifiedProperties.TriggerHurtAnimation = false;
                modifiedProperties.SpawnBlood = false;
            }

            modifiedProperties.MiniStunStacks = (int)(modifiedProperties.MiniStunStacks * _frontAttackMinistunStacksMultiplier);
        }

        return modifiedProperties;
    }
}
