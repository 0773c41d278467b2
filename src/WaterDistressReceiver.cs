using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A water body that reacts to distress: a WaterDistressEvent reaches every enabled receiver whose
/// position lies within the event's range, and each of those raises its OnDistress event.
/// </summary>
public class WaterDistressReceiver : MonoBehaviour
{
    private static readonly List<WaterDistressReceiver> _receivers = new List<WaterDistressReceiver>();

    [SerializeField] private UnityEvent _onDistress = new UnityEvent();

    public static void WaterDistressApply(WaterDistressEvent distressEvent)
    {
        if (distressEvent == null)
        {
            return;
        }

        Vector2 origin = distressEvent.transform.position;
        // A copy, so a handler that disables a receiver does not change the list being walked.
        WaterDistressReceiver[] receivers = _receivers.ToArray();
        for (int i = 0; i < receivers.Length; i++)
        {
            WaterDistressReceiver receiver = receivers[i];
            if (receiver == null)
            {
                continue;
            }

            if (Vector2.Distance(origin, receiver.transform.position) <= distressEvent.Range)
            {
                receiver._onDistress.Invoke();
            }
        }
    }

    private void OnEnable()
    {
        if (!_receivers.Contains(this))
        {
            _receivers.Add(this);
        }
    }

    private void OnDisable()
    {
        _receivers.Remove(this);
    }
}
