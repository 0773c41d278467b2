/*
 * Logs how long this object takes to heal back to full health after the first hit taken at full
 * health.
 */
using UnityEngine;

public class DummyTarget : MonoBehaviour
{
    private HealthEntity _healthEntity;

    /// <summary>
    /// Starts false, so no timestamp is taken on the first hit after spawning. The first recovery
    /// then reports time since game start, because _timestampFirstHit is still 0.
    /// </summary>
    private bool _lastEventWasFullHealth = false;

    private float _timestampFirstHit = 0f;

    private void OnHealthChanged(float current, int max, float delta, HealthEntity.EHealthChangeType changeType, bool isCrit)
    {
        // Full health is detected by exact equality of the float current value with the integer
        // max.
        if (current == max)
        {
            _lastEventWasFullHealth = true;
            Debug.Log("Back to full health. Time passed: " + (Time.time - _timestampFirstHit));
            return;
        }
        else
        {
            if (_lastEventWasFullHealth)
            {
                _timestampFirstHit = Time.time;
                Debug.Log("first hit");
            }
        }

        _lastEventWasFullHealth = false;
    }
    
    private void Awake()
    {
        _healthEntity = GetComponent<HealthEntity>();
        _healthEntity.OnHealthChanged += OnHealthChanged;
    }
}
