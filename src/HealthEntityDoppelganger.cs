/*
 * Health entity that counts damage within a rolling window configured through Setup. When a hit
 * brings the windowed total to the limit, the window empties and OnDamageLimitAchieved fires.
 * Update drops hits older than the retention time every half second. ShouldIgnoreDamageRetaining
 * pauses counting but leaves normal damage in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HealthEntityDoppelganger : HealthEntity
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

    public bool ShouldIgnoreDamageRetaining { get; set; }

    public void Setup(int damageLimit, float retentionTime)
    {
        _damageLimit = damageLimit;
        _retentionTime = retentionTime;
    }

    public override void TakeDamage(float damage, DamagingTrigger sender, out bool wasKillingBlow, int deathAnimationIndex = 0, bool isCrit = false, bool isPoison = false, bool isEffect = false)
    {
        base.TakeDamage(damage, sender, out wasKillingBlow, deathAnimationIndex, isCrit, isPoison, isEffect);

        if (ShouldIgnoreDamageRetaining)
            return;

        // Counted even when the base ignored the hit or the unit is dead, and truncated, so 1.8
        // counts as 1.
        int intDamage = (int)damage;
        // Before Setup the limit is 0, so any counted hit fires the event and clears the window.
        if(_stackedDamageTotal + intDamage >= _damageLimit)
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
            // The schedule advances from its previous value, not from now, so after a long gap
            // checks run on successive frames until it catches up.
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
