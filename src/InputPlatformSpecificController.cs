/*
 * Tracks the active input platform reported by PlayerInputNewUniversal and raises an event only
 * when it actually changes. The platform is held in a static field, so it survives when a new
 * instance replaces the registered one in Awake. The platform subscription is active only while
 * the component is enabled.
 */
using MoonscarsUI;
using System;
using UnityEngine;


public class InputPlatformSpecificController : Singleton<InputPlatformSpecificController>
{
    [SerializeField]
    private PlayerInputNewUniversal _inputNewUniversal;

    public event Action<Constants.EPlatform> OnInputPlatformChangedAction;

    /// <summary>
    /// Static, so every instance reads and writes the same value.
    /// </summary>
    private static Constants.EPlatform _currentPlatform = Constants.DefaultPlatform;

    public Constants.EPlatform CurrentPlatform => _currentPlatform;

    private void OnInputPlatformChanged(Constants.EPlatform platform)
    {
        if (platform != _currentPlatform)
        {
            _currentPlatform = platform;
            OnInputPlatformChangedAction?.Invoke(platform);
        }
    }

    private void Awake()
    {
        // The newest instance takes over the singleton slot from any earlier one.
        if (Singleton<InputPlatformSpecificController>.Instance != null)
        {
            ResetInstance();
        }

        RegisterSingleton(this);
    }

    private void OnEnable()
    {
        _inputNewUniversal.OnPlatformChanged += OnInputPlatformChanged;
    }

    private void OnDisable()
    {
        _inputNewUniversal.OnPlatformChanged -= OnInputPlatformChanged;
    }
}
