/*
 * Turns the interact controller's event-complete notification into this unit's public
 * OnEncounterComplete event. It subscribes in Awake and unsubscribes in OnDestroy.
 */
using System;
using UnityEngine;
public class UnitControllerNPCBossIrma : UnitController {
    #region Fields

    [SerializeField] private UnitInteractController _interactController;

    public event Action OnEncounterComplete;
    #endregion // Fields

    #region Unit
    private void OnEncounterEventComplete() {
        // Null-conditional so completion without listeners is ignored.
        OnEncounterComplete?.Invoke();
    }
    #endregion // Unit

    #region MonoBehaviour
    protected override void Awake() {
        base.Awake();
        _interactController.OnEventComplete += OnEncounterEventComplete;
    }
    protected override void OnDestroy() {
        base.OnDestroy();
        _interactController.OnEventComplete -= OnEncounterEventComplete;
    }
    #endregion // MonoBehaviour
}
