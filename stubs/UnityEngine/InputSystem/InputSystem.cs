// Stand-in for the Input System's UnityEngine.InputSystem.InputSystem: the device list, device events, and the flow of the host's key presses into devices, actions and rebinding operations.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.InputSystem.XInput;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange
    {
        Added,
        Removed,
        Disconnected,
        Reconnected,
        Enabled,
        Disabled,
        UsageChanged,
        ConfigurationChanged,
        SoftReset,
        HardReset
    }

    public static class InputSystem
    {
        private static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        private static readonly HashSet<string> s_HeldKeys = new HashSet<string>();
        private static readonly Dictionary<string, int> s_KeyDownFrame = new Dictionary<string, int>();
        private static readonly Dictionary<string, int> s_KeyUpFrame = new Dictionary<string, int>();

        /// <summary>Counts frames; the per-frame pressed/released flags compare against it.</summary>
        internal static int s_Frame;

        /// <summary>Enabled actions, in the order they were enabled.</summary>
        internal static readonly List<InputAction> s_EnabledActions = new List<InputAction>();

        /// <summary>Actions enabled since the last frame end that still want their initial state check.</summary>
        internal static readonly List<InputAction> s_PendingInitialCheck = new List<InputAction>();

        /// <summary>Rebinding operations that are waiting for input.</summary>
        internal static readonly List<InputActionRebindingExtensions.RebindingOperation> s_Rebinds = new List<InputActionRebindingExtensions.RebindingOperation>();

        static InputSystem()
        {
            UnityEngine.StandIn.Engine.Resetting += ResetState;
            ResetState();
        }

        /// <summary>Runs the static constructor (the first keyboard and the reset hook) if it has not run yet.</summary>
        internal static void EnsureInitialized()
        {
        }

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        public static ReadOnlyArray<InputDevice> devices => new ReadOnlyArray<InputDevice>(s_Devices.ToArray());

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice
        {
            var device = (TDevice)Activator.CreateInstance(typeof(TDevice), true);
            AddDeviceInternal(device, name);
            RaiseDeviceChange(device, InputDeviceChange.Added);
            return device;
        }

        public static void EnableDevice(InputDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            if (device.m_Enabled)
            {
                return;
            }
            device.m_Enabled = true;
            RaiseDeviceChange(device, InputDeviceChange.Enabled);
        }

        public static void DisableDevice(InputDevice device, bool keepSendingEvents = false)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            if (!device.m_Enabled)
            {
                return;
            }
            device.m_Enabled = false;
            // A disabled device is reset: whatever was held on it lets go.
            foreach (var control in device.ReleaseAll())
            {
                DispatchToActions(control);
            }
            RaiseDeviceChange(device, InputDeviceChange.Disabled);
        }

        /// <summary>
        /// Called by the engine stand-in when the host presses or releases a key ("enter", "left",
        /// "a", "gamepad/buttonsouth", ...). Updates the key's control, then every enabled action
        /// whose bindings read it, then any rebinding operation that waits for a press.
        /// </summary>
        internal static void StandInKey(string key, bool down)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            key = key.Trim().ToLowerInvariant();
            if (down)
            {
                if (!s_HeldKeys.Add(key))
                {
                    return;
                }
                s_KeyDownFrame[key] = s_Frame;
            }
            else
            {
                if (!s_HeldKeys.Remove(key))
                {
                    return;
                }
                s_KeyUpFrame[key] = s_Frame;
            }

            InputDevice device;
            string relativePath;
            if (key.StartsWith("gamepad/", StringComparison.Ordinal))
            {
                var gamepad = Gamepad.s_Current;
                if (gamepad == null)
                {
                    gamepad = AddDevice<XInputController>();
                }
                gamepad.MakeCurrent();
                device = gamepad;
                relativePath = InputControlPath.CanonicalControlPath(key.Substring("gamepad/".Length), false);
            }
            else
            {
                device = Keyboard.s_Current;
                relativePath = InputControlPath.CanonicalControlPath(key, true);
            }
            if (device == null || !device.m_Enabled)
            {
                return;
            }
            if (!(device.GetOrAddControl(relativePath) is ButtonControl button))
            {
                return;
            }
            // Operations started by a callback of this very press only listen from the next input on.
            var waitingRebinds = down && s_Rebinds.Count > 0 ? s_Rebinds.ToArray() : null;
            button.SetPressed(down);
            DispatchToActions(button);
            if (waitingRebinds != null)
            {
                foreach (var operation in waitingRebinds)
                {
                    operation.OnControlPressed(button);
                }
            }
        }

        /// <summary>Called by the engine stand-in at the end of each frame: a new frame begins for the pressed/released flags, and actions enabled during the frame get their initial state check.</summary>
        internal static void StandInEndFrame()
        {
            s_Frame++;
            if (s_PendingInitialCheck.Count == 0)
            {
                return;
            }
            var pending = s_PendingInitialCheck.ToArray();
            s_PendingInitialCheck.Clear();
            foreach (var action in pending)
            {
                if (action.m_Enabled)
                {
                    action.Reevaluate(null);
                }
            }
        }

        internal static bool WasKeyPressedThisFrame(string key)
        {
            return s_KeyDownFrame.TryGetValue(key, out var frame) && frame == s_Frame;
        }

        internal static bool WasKeyReleasedThisFrame(string key)
        {
            return s_KeyUpFrame.TryGetValue(key, out var frame) && frame == s_Frame;
        }

        internal static List<InputDevice> DeviceList => s_Devices;

        private static void DispatchToActions(InputControl control)
        {
            foreach (var action in s_EnabledActions.ToArray())
            {
                if (action.m_Enabled)
                {
                    action.Reevaluate(control);
                }
            }
        }

        private static void AddDeviceInternal(InputDevice device, string name)
        {
            var baseName = string.IsNullOrEmpty(name) ? device.GetType().Name : name;
            var deviceName = baseName;
            var suffix = 1;
            while (s_Devices.Exists(d => string.Equals(d.name, deviceName, StringComparison.OrdinalIgnoreCase)))
            {
                deviceName = baseName + suffix;
                suffix++;
            }
            device.m_Name = deviceName;
            device.m_RelativePath = string.Empty;
            s_Devices.Add(device);
            if (device is Gamepad gamepad)
            {
                Gamepad.s_All.Add(gamepad);
                Gamepad.s_Current = gamepad;
            }
            else if (device is Keyboard keyboard)
            {
                Keyboard.s_Current = keyboard;
            }
        }

        private static void RaiseDeviceChange(InputDevice device, InputDeviceChange change)
        {
            onDeviceChange?.Invoke(device, change);
        }

        private static void ResetState()
        {
            foreach (var action in s_EnabledActions)
            {
                action.ResetToDisabled();
            }
            s_EnabledActions.Clear();
            s_PendingInitialCheck.Clear();
            foreach (var operation in s_Rebinds.ToArray())
            {
                operation.StopListening();
            }
            s_Rebinds.Clear();
            s_Devices.Clear();
            Gamepad.s_All.Clear();
            Gamepad.s_Current = null;
            Keyboard.s_Current = null;
            s_HeldKeys.Clear();
            s_KeyDownFrame.Clear();
            s_KeyUpFrame.Clear();
            s_Frame = 0;
            onDeviceChange = null;
            Input.s_MousePosition = new Vector3(0f, 0f, 0f);
            // The keyboard is there from the start, as on a desktop.
            AddDeviceInternal(new Keyboard(), null);
        }
    }
}
