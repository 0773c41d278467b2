/*
 * Boss health entity that counts damage within a rolling window configured through Setup. A hit
 * that brings the windowed total to the limit empties the window and fires OnDamageLimitAchieved.
 * Hits from a sender with the Spike flag also raise OnDamagedBySpikes. Update expires old hits
 * every half second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HealthEntityBossInfant : HealthEntity
{
    private struct DamageRetained
    {
        public int DamageAmount;
        public float DamageExpireTime;
    }

    private const float _checkInterval = 0.5f;
    private float _nextCheckInterval;
    private int _stackedDamageTotal;
    private int _damageLimit;
    private float _retentionTime;

    private Queue<DamageRetained> _stackedDamage = new Queue<DamageRetained>();

    public event Action OnDamageLimitAchieved;
    public event Action OnDamagedBySpikes;

    public void Setup(int damageLimit, float retentionTime)
    {
        _damageLimit = damageLimit;
        _retentionTime = retentionTime;
    }

    public override void TakeDamage(float damage, DamagingTrigger sender, out bool wasKillingBlow, int deathAnimationIndex = 0, bool isCrit = false, bool isPoison = false, bool isEffect = false)
    {
        base.TakeDamage(damage, sender, out wasKillingBlow, deathAnimationIndex, isCrit, isPoison, isEffect);
        // Every hit is counted, even when the base ignored it or the unit is dead, because this
        // local damage is never zeroed. Fractions are truncated.
        int intDamage = (int)damage;

        if (sender != null &&
            (sender.MaskDamageType & EDamageReceiverLayer.Spike) != 0)
        {
            OnDamagedBySpikes?.Invoke();
        }

        // Until Setup runs, the limit is 0, so every hit, even a 0-damage one, fires the event.
        if (_stackedDamageTotal + intDamage >= _damageLimit)
        {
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
            // The next check time advances from the previous schedule, so after a gap it catches
            // up one step per frame.
            _nextCheckInterval += _checkInterval;
            // Entries are queued in arrival order, so the loop stops at the first entry that is
            // still live.
            while (_stackedDamage.Count > 0 && _stackedDamage.Peek().DamageExpireTime <= Time.time)
            {
                DamageRetained damageRetained = _stackedDamage.Dequeue();
                _stackedDamageTotal -= damageRetained.DamageAmount;
            }
        }
    }
    #endregion
}
