/*
 * Plays a looping chase sound while the ghoul's Running animation phase is active and stops it
 * when the phase ends. The animator's phase-change event, hooked in Awake, drives this.
 */
using ClockStone;
using UnityEngine;

public class UnitPawnEnemy10Ghoul : UnitPawn
{
    [Space]
    [SerializeField] private string _chaseSoundID;
    private AudioObject _chaseSound;

    void OnAnimStateChanged(EAnimationPhase animPhase, bool newState)
    {
        if (animPhase != EAnimationPhase.Running)
            return;

        if (newState)
        {
            // The null check keeps a repeated Running-on event from starting a second loop.
            if (_chaseSound == null)
                _chaseSound = AudioController.Play(_chaseSoundID, transform);
        }
        else
        {
            if (_chaseSound != null)
            {
                _chaseSound.Stop();
                _chaseSound = null;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        _unitAnimatorController.OnPhaseStateChangedAction += OnAnimStateChanged;
    }
}
