/*
 * Enables or disables every input device whose name contains "DualShock", following the PC native
 * PS input option. The first instance survives scene loads and later instances destroy themselves.
 * Start applies the option to devices already connected and subscribes to device changes, so
 * controllers added later are disabled while the option is off.
 */
using UnityEngine;
using UnityEngine.InputSystem;


public class InputDualShockDisabler : MonoBehaviour
{
    private readonly string[] k_filterNamesDualshock = { "DualShock" };

    private static InputDualShockDisabler _instance;

    /// <summary>
    /// Remembers the last requested state so OnInputDeviceChange can apply it to newly added
    /// devices.
    /// </summary>
    private bool _ps4Enabled;

    public static InputDualShockDisabler Instance => _instance;

    public void SetDevicesEnabledPS(bool newValue)
    {
        _ps4Enabled = newValue;

        Debug.Log("InputDualShockDisabler::SetDevicesEnabledPS() - " + _ps4Enabled);

        SetFilteredInputsEnabled(k_filterNamesDualshock, _ps4Enabled);
    }

    private void SetFilteredInputsEnabled(string[] filters, bool newState)
    {
        var devices = InputSystem.devices;

        for (int i = 0; i < devices.Count; i++)
        {
            var device = devices[i];

            if (GetIsDeviceInFilter(device, filters))
            {
                if (newState)
                {
                    InputSystem.EnableDevice(device);
                }
                else
                {
                    InputSystem.DisableDevice(device);
                }
            }
        }
    }

    /// <summary>
    /// Uses string.Contains, which is an ordinal, case-sensitive substring test on the device name.
    /// </summary>
    private bool GetIsDeviceInFilter(InputDevice device, string[] filters)
    {
        for (int i = 0; i < filters.Length; i++)
        {
            if (device.name.Contains(filters[i]))
            {
                return true;
            }
        }

        return false;
    }

    private void OnInputDeviceChange(InputDevice device, InputDeviceChange change)
    {
        // Acts only on newly added devices and only while PS input is off.
        if (change == InputDeviceChange.Added && !_ps4Enabled)
        {
            if (GetIsDeviceInFilter(device, k_filterNamesDualshock))
            {
                InputSystem.DisableDevice(device);
            }

            return;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            _instance = this;

            return;
        }

        Destroy(this.gameObject);
    }

    private void Start()
    {
        Debug.Log("Windows platform detected; disabling PS controllers");

        bool isPs4InputEnabled = OptionsController.Instance.Options.PC_NativePsInput;

        SetDevicesEnabledPS(isPs4InputEnabled);

        InputSystem.onDeviceChange += OnInputDeviceChange;
    }

    private void OnDestroy()
    {
        InputSystem.onDeviceChange -= OnInputDeviceChange;
    }
}
