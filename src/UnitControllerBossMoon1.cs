/*
 * Controls a moon boss that flies between an idle point and an armor point and mirrors the armor
 * state into a behaviour flag. Init must come after Awake, which assigns the moon pawn, and it
 * places the moon in the idle, unarmored state.
 */
using UnityEngine;

public class UnitControllerBossMoon1 : UnitController
{
    UnitPawnBossMoon1 _moonPawn;

    Transform _posIdle;
    Transform _posArmor;

    bool _armorActive;

    const string k_armorActive = "_armorActive";

    public void Init(UnitControllerBossIrma1 irma, Transform posIdle, Transform posArmor)
    {
        _moonPawn.Init(irma);
        _posIdle = posIdle;
        _posArmor = posArmor;

        SetFlyArmor(false, null);
    }

    /// <summary>
    /// Moves toward the armor or idle position without movement checks and records the state; the
    /// flag is written only when a behaviour instance exists.
    /// </summary>
    public void SetFlyArmor(bool enabled, HealthEntity armorHealthEntity)
    {
        _moonPawn.SetTargetMove(enabled ? _posArmor.position : _posIdle.position, global::UnitPawn.EMovementAvailabilityCheckType.None, false);
        _moonPawn.SetMoonArmor(enabled, armorHealthEntity);

        _armorActive = enabled;

        if (_behaviourInstance != null)
        {
            _behaviourInstance.SetFlag(k_armorActive, enabled ? 1 : 0);
        }
    }

    /// <summary>
    /// Stops the behaviour state machine; the moon pawn itself is left as it is.
    /// </summary>
    public void SetMerging()
    {
        _behaviourInstance.StopBehaviour();
    }

    #region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();

        _moonPawn = _unitPawn as UnitPawnBossMoon1;
    }

    #endregion
}
