/*
 * Lifts the pawn straight up by the given distance over the given time through the rigidbody
 * mover, with an optional callback when it finishes.
 */
using System;
using UnityEngine;

public class UnitPawnNPCSculptor : UnitPawn
{
    public void StartLevitate(float distance, float duration, Action onComplete = null)
    {
        _rigidbodyMover.StartMove(transform.position, transform.position + Vector3.up * distance, duration, onComplete);
    }
}
