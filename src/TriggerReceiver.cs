/*
 * Named trigger endpoints: each enabled receiver sits in a static registry that GetTrigger and
 * GetTriggers search by id, and TriggerSimple raises OnReceivedTriggerSimple for whoever listens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TriggerReceiver : MonoBehaviour
{
    [SerializeField]
    private string _id;

    private bool _acceptingTriggers = true;

    private static List<TriggerReceiver> _triggers = new List<TriggerReceiver>();

    /// <summary>
    /// Returns the first enabled receiver with a matching id, or logs a warning and returns null
    /// when none is registered.
    /// </summary>
    public static TriggerReceiver GetTrigger(string ID)
    {
        for (int i = 0; i < _triggers.Count; ++i)
        {
            if (_triggers[i].ID == ID)
            {
                return _triggers[i];
            }
        }

        Debug.LogWarning("TriggerReceiver::GetTrigger() - Couldn't find trigger: " + ID);
        return null;
    }

    /// <summary>
    /// Returns a new list of all matches, empty when there are none; receivers sharing an id are
    /// all included.
    /// </summary>
    public static List<TriggerReceiver> GetTriggers(string ID)
    {
        List<TriggerReceiver> result = new List<TriggerReceiver>();
        for (int i = 0; i < _triggers.Count; ++i)
        {
            if (_triggers[i].ID == ID)
            {
                result.Add(_triggers[i]);
            }
        }
        return result;
    }

    public event Action OnReceivedTriggerSimple;

    public bool IsAcceptingTriggers => _acceptingTriggers;
    private string ID => _id;

    [ContextMenu("Trigger This")]
    public void TriggerSimple()
    {
        if (OnReceivedTriggerSimple != null)
        {
            OnReceivedTriggerSimple();
        }
    }

    public void SetAcceptingTriggers(bool value)
    {
        _acceptingTriggers = value;
    }

    /// <summary>
    /// Registration follows enabled state, so disabled receivers can't be found by id.
    /// </summary>
    private void OnEnable()
    {
        _triggers.Add(this);
    }

    private void OnDisable()
    {
        _triggers.Remove(this);
    }
}
