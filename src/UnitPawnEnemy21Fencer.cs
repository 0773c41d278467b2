/*
 * Plays every configured stun sound, attached to the unit, when the Stunned phase begins and stops
 * all of them when it ends. The handler is subscribed in Awake and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitPawnEnemy21Fencer : UnitPawn
{
    [Header("Fencer")]
    [SerializeField] private string[] _stunSoundIDs;

    /// <summary>
    /// Handles for the current stun's sounds. Null entries are skipped when stopping, and the list
    /// is emptied at each stun end.
    /// </summary>
    private List<ClockStone.AudioObject> _stunObjects = new List<ClockStone.AudioObject>();

    private void OnAnimationPhaseChanged(EAnimationPhase phase, bool value)
    {
        if (phase == EAnimationPhase.Stunned)
        {
            if (value)
            {
                for (var i = 0; i < _stunSoundIDs.Length; i++)
                {
                    _stunObjects.Add(AudioController.Play(_stunSoundIDs[i], transform));
                }
            }
            else
            {
                for (var i = 0; i < _stunObjects.Count; i++)
                {
                    if (_stunObjects[i] != null)
                    {
                        _stunObjects[i].Stop();
                    }
                }
                _stunObjects.Clear();
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _unitAnimatorController.OnPhaseStateChangedAction += OnAnimationPhaseChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _unitAnimatorController.OnPhaseStateChangedAction -= OnAnimationPhaseChanged;
    }
}
