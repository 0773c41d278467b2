/*
 * Passes itself, with its Range, to WaterDistressReceiver.WaterDistressApply. When _onEnable is
 * set, this happens each time the component is enabled.
 */
using UnityEngine;

public class WaterDistressEvent : MonoBehaviour
{
    [SerializeField]
    private float _range = 1f;

    public float Range => _range;

    [SerializeField]
    private bool _onEnable = false;

    private void TriggerThis()
    {
        WaterDistressReceiver.WaterDistressApply(this);
    }

    private void OnEnable()
    {
        if (_onEnable)
        {
            TriggerThis();
        }
    }
}
