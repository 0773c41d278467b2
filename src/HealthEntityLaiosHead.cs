/*
 * Fires OnDamageLimitAchieved when the damage taken within the last _retentionTime seconds reaches
 * _damageLimit. Each hit is queued with its expiry time and added to a running total, and Update
 * drops expired hits. With a limit of 100, hits of 40, 40 and 30 inside the window make 110 and
 * fire the event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HealthEntityLaiosHead : HealthEntity
{
	public event Action OnDamageLimitAchieved;

	[SerializeField] private int _damageLimit;
	[SerializeField] private float _retentionTime;

	private const float _checkInterval = 0.5f;
	private float _nextCheckInterval;
	private int _stackedDamageTotal;
	private Queue<DamageRetained> _stackedDamage = new Queue<DamageRetained>();

	public override void TakeDamage(float damage, DamagingTrigger sender, out bool wasKillingBlow, int deathAnimationIndex = 0, bool isCrit = false, bool isPoison = false, bool isEffect = false)
	{
		base.TakeDamage(damage, sender, out wasKillingBlow, deathAnimationIndex, isCrit, isPoison, isEffect);

		int damageInt = Mathf.RoundToInt(damage);

		// The hit that reaches the limit is not queued, so counting restarts from zero.
		if(_stackedDamageTotal + damageInt >= _damageLimit)
		{
			_stackedDamageTotal = 0;
			_stackedDamage.Clear();
			OnDamageLimitAchieved?.Invoke();
		}
		else
		{
			// push the latest damage data
			_stackedDamage.Enqueue(new DamageRetained()
			{
				DamageAmount = damageInt,
				DamageExpireTime = Time.time + _retentionTime
			});
			_stackedDamageTotal += damageInt;
		}
	}

	private void Update()
	{
		if(Time.time > _nextCheckInterval)
		{
			// Expiry is checked every 0.5 s, so a hit may count up to half a second past its
			// expiry. Retention is the same for every hit, so queue order matches expiry order.
			_nextCheckInterval += _checkInterval;
			
			// remove expired damages
			while(_stackedDamage.Count > 0 && _stackedDamage.Peek().DamageExpireTime <= Time.time)
				_stackedDamageTotal -= _stackedDamage.Dequeue().DamageAmount;
		}
	}

	private struct DamageRetained
	{
		public int DamageAmount;
		public float DamageExpireTime;
	}
}
