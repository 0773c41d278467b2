/*
 * Stores its pawn as the Wanda dash pawn in Awake and passes jump horizontal limits on to it, so
 * the limits can only be set after Awake.
 */
using UnityEngine;

public class UnitControllerBossSculptorWandaDash : UnitController
{
    private UnitPawnBossSculptorWandaDash _pawnWanda;

    public void SetJumpHorizontalLimits(Vector2 horizontalLimits)
    {
        _pawnWanda.SetJumpHorizontalLimits(horizontalLimits);
    }

    protected override void Awake()
    {
        base.Awake();
        _pawnWanda = _unitPawn as UnitPawnBossSculptorWandaDash;
    }
}
