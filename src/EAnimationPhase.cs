/// <summary>
/// Phases of a unit's animation that the animator states report through
/// UnitAnimatorController.OnStatePhaseChange; gameplay and sound code ask whether one is on.
/// NONE is the default of a serialized field and means "no phase".
/// </summary>
public enum EAnimationPhase
{
    NONE,
    Attacking,
    AttackAir,
    Roll,
    PhysicsOverride,
    DoingSpell,
    Healing,
    Stunned,
    WallSliding,
    ScimitarMove,
    Jump,
    JumpFalling,
    Running,
    LongDash,
    GauntletSlide,
}
