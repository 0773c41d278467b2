/*
 * Turns off the target renderer at whichever of Awake, OnEnable and Start are flagged. Nothing
 * here turns it back on, and with _onEnable set it is hidden again each time this component is
 * enabled.
 */
using UnityEngine;

public class DisableRendererOnPlay : MonoBehaviour
{
    [SerializeField]
    private Renderer _target;
    [SerializeField]
    private bool _onAwake = false;
    [SerializeField]
    private bool _onEnable = false;
    [SerializeField]
    private bool _onStart = false;
    private void Awake()
    {
        if (_onAwake)
        {
            _target.enabled = false;
        }
    }
    private void OnEnable()
    {
        if (_onEnable)
        {
            _target.enabled = false;
        }
    }
    private void Start()
    {
        if (_onStart)
        {
            _target.enabled = false;
        }
    }
}
