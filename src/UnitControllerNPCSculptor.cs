/*
 * Passes levitation requests on to the NPC pawn. It also turns the interact controller's
 * event-complete signal into its own OnEncounterComplete event, subscribing in Awake and
 * unsubscribing in OnDestroy.
 */
using System;
using UnityEngine;

public class UnitControllerNPCSculptor : UnitController
{
    [SerializeField]
    private UnitInteractController _interactController;

    private UnitPawnNPCSculptor _unitPawnSculptor;

    public event Action OnEncounterComplete;

    public void StartLevitation(float height, float duration, Action onComplete = null)
    {
        _unitPawnSculptor.StartLevitate(height, duration, onComplete);
    }

    private void OnEncounterEventComplete()
    {
        OnEncounterComplete?.Invoke();
        // Clearing EventOnEnter after raising the event stops the encounter from starting again on
        // a later enter.
        _interactController.EventOnEnter = null;
    }

    protected override void Awake()
    {
        base.Awake();
        _unitPawnSculptor = _unitPawn as UnitPawnNPCSculptor;
        _interactController.OnEventComplete += OnEncounterEventComplete;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _interactController.OnEventComplete -= OnEncounterEventComplete;
    }
}
