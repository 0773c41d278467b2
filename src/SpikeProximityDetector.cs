/*
 * Counts how many damaging triggers with the spike bit in their mask currently overlap this
 * object.
 */
using UnityEngine;

/// <summary>
/// Helper to detect if mob is overlapping spike collider, for spike spawning
/// </summary>
public class SpikeProximityDetector : MonoBehaviour
{
    /// <summary>
    /// A counter rather than a flag: leaving one of two overlapping spike triggers still reports
    /// overlap.
    /// </summary>
    private int _insideCount;

    private const int _maskSpikes = (int)EDamageReceiverLayer.Spike;

    public bool IsOverlappingSpikes => _insideCount > 0;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        var damagingTrigger = collision.gameObject.GetComponent<DamagingTrigger>();
        if (damagingTrigger == null) return;

        var triggerMask = (int)damagingTrigger.MaskDamageType;
        // Any bit shared with the spike mask counts the trigger.
        if ((_maskSpikes & triggerMask) != 0)
        {
            _insideCount++;
            Debug.Log($"Spike count: {_insideCount}");
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        var damagingTrigger = collision.gameObject.GetComponent<DamagingTrigger>();
        if (damagingTrigger == null) return;

        var triggerMask = (int)damagingTrigger.MaskDamageType;
        if ((_maskSpikes & triggerMask) != 0)
        {
            _insideCount--;
            Debug.Log($"Spike count: {_insideCount}");
        }
    }
}
