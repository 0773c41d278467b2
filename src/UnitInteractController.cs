using System;
using ScriptedEvents;
using UnityEngine;

/// <summary>
/// Interaction zone of an NPC: when the player enters the PlayerTrigger on this object, the event
/// tree EventOnEnter runs, and OnEventComplete is raised when that run ends. Entering again runs it
/// again, unless the owner has cleared EventOnEnter; entering while it runs does nothing.
/// </summary>
[RequireComponent(typeof(PlayerTrigger))]
public class UnitInteractController : MonoBehaviour
{
    public event Action OnEventComplete;

    public EventTreeSO EventOnEnter;

    private PlayerTrigger _trigger;
    private EventTreeSO _runningEvent;

    private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        if (EventOnEnter == null || _runningEvent != null)
        {
            return;
        }

        _runningEvent = EventTreeFacade.Instance.RunEventTree(EventOnEnter);
        if (_runningEvent != null)
        {
            _runningEvent.OnEventTreeCompleted += OnEventTreeCompleted;
        }
    }

    /// <summary>
    /// Raised also for a tree that could not run, so the owner is never left waiting.
    /// </summary>
    private void OnEventTreeCompleted(EventTreeSO eventTree, bool completed)
    {
        eventTree.OnEventTreeCompleted -= OnEventTreeCompleted;
        _runningEvent = null;

        OnEventComplete?.Invoke();
    }

    private void Awake()
    {
        _trigger = GetComponent<PlayerTrigger>();
        _trigger.OnPlayerEnter += OnPlayerEnter;
    }

    private void OnDestroy()
    {
        if (_trigger != null)
        {
            _trigger.OnPlayerEnter -= OnPlayerEnter;
        }
        if (_runningEvent != null)
        {
            _runningEvent.OnEventTreeCompleted -= OnEventTreeCompleted;
            _runningEvent = null;
        }
    }
}
