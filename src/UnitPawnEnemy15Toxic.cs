/*
 * On death the unit stops emitting particles and disables its modifier zone; the base death always
 * receives index 0.
 */
using UnityEngine;

public class UnitPawnEnemy15Toxic : UnitPawn
{
    [Header("Toxic")]
    [SerializeField] private ParticleSystem _particles;
    [SerializeField] private UnitModifierZone _modifierZone;

    public override void Die_Internal(int deathAnimationIndex = 0)
    {
        base.Die_Internal(0);

        var particleSystemEmission = _particles.emission;
        particleSystemEmission.enabled = false;
        _modifierZone.enabled = false;
    }
}
