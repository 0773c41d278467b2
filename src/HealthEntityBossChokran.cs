/*
 * Boss health entity that also counts damage received within a rolling window. When the damage
 * held in the window plus a new hit reaches _damageLimit, the window empties and
 * OnDamageLimitAchieved fires. Update drops hits older than _retentionTime, checking every half
 * second. ShouldIgnoreDamageRetaining keeps normal damage but pauses the counting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HealthEntityBossChokran : HealthEntity
{
    private struct DamageRetained
    {
        public int DamageAmount;
        public float DamageExpireTime;
    }

    [Header("Chokran")]
    [SerializeField] private int _damageLimit;
    [SerializeField] private float _retentionTime;

    private const float _checkInterval = 0.5f;
    private float _nextCheckInterval;
    private int _stackedDamageTotal;
    private Queue<DamageRetained> _stackedDamage = new Queue<DamageRetained>();

    public event Action OnDamageLimitAchieved;

    public bool ShouldIgnoreDamageRetaining { get; set; }

    public override void TakeDamage(float damage, DamagingTrigger sender, out bool wasKillingBlow, int deathAnimationIndex = 0, bool isCrit = false, bool isPoison = false, bool isEffect = false)
    {
        // isPoison and isEffect are forwarded, so base death handling sees the real damage kind.
        base.TakeDamage(damage, sender, out wasKillingBlow, deathAnimationIndex, isCrit, isPoison, isEffect);

        if (ShouldIgnoreDamageRetaining)
            return;

        // The local damage is unchanged by the base call, so hits are counted even while the base
        // ignores damage or the unit is dead. Fractions are truncated, so 2.9 counts as 2.
        int intDamage = (int)damage;
        if (_stackedDamageTotal + intDamage >= _damageLimit)
        {
            // The hit that reaches the limit is not carried into the new window.
            _stackedDamageTotal = 0;
            _stackedDamage.Clear();

            OnDamageLimitAchieved?.Invoke();
        }
        else
        {
            _stackedDamage.Enqueue(new DamageRetained { DamageAmount = intDamage, DamageExpireTime = Time.time + _retentionTime });
            _stackedDamageTotal += intDamage;
        }
    }

    #region Monobehaviour
    private void Update()
    {
        if (Time.time > _nextCheckInterval)
        {
            // The next check time advances from its previous value, not from the current time.
            // After a gap, checks therefore run on successive frames until the schedule catches
            // up.
            _nextCheckInterval += _checkInterval;
            while (_stackedDamage.Count > 0 && _stackedDamage.Peek().DamageExpireTime <= Time.time)
            {
                DamageRetained damageRetained = _stackedDamage.Dequeue();
                _stackedDamageTotal -= damageRetained.DamageAmount;
            }
        }
    }
    #endregion
}
