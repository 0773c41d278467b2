using UnityEngine;

/// <summary>
/// Visual effect of a timed buff, spawned on the unit it belongs to: it stays for the buff's
/// duration given to Init, then removes itself. It goes earlier along with its unit.
/// </summary>
public class BuffEffectController : MonoBehaviour
{
    private float _endTime = float.MaxValue;

    /// <summary>
    /// Duration in seconds from now, matching the buff's own (scaled) duration.
    /// </summary>
    public void Init(float duration)
    {
        _endTime = Time.time + duration;
    }

    private void Update()
    {
        if (Time.time >= _endTime)
        {
            Destroy(gameObject);
        }
    }
}
