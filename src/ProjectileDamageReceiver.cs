using System;
using UnityEngine;

/// <summary>
/// Damage receiver on a projectile, so that attacks whose mask reaches it can hit the projectile
/// out of the air: a hit that lands takes the receiver's usual effects, then destroys the
/// projectile it belongs to.
/// </summary>
public class ProjectileDamageReceiver : DamageReceiver
{
    public override void ApplyDamage(DamagingTrigger sender, Action<DamageReceiver, int, bool> callbackResults = null)
    {
        base.ApplyDamage(sender, callbackResults);

        // The projectile tears itself down its own way (effects, delayed destroy).
        ProjectileBase projectile = GetComponentInParent<ProjectileBase>();
        if (projectile != null)
        {
            projectile.DestroyThis();
        }
    }
}
