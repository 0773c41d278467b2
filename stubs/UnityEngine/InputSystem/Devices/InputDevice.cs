// Stand-in for the Input System's UnityEngine.InputSystem.InputDevice: a device holding the state of its controls.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl
    {
        internal bool m_Enabled = true;
        internal readonly Dictionary<string, InputControl> m_Controls = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);

        public InputDevice()
        {
            m_Device = this;
        }

        public bool enabled => m_Enabled;

        /// <summary>The layout that introduced the standard controls (Keyboard, Gamepad, ...), used for generated paths.</summary>
        internal virtual string baseLayout => GetType().Name;

        /// <summary>True when the layout name is this device's layout or one it is based on.</summary>
        internal bool MatchesLayout(string layout)
        {
            if (layout == "*")
            {
                return true;
            }
            for (var type = GetType(); type != null && type != typeof(InputControl); type = type.BaseType)
            {
                if (string.Equals(type.Name, layout, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Names of the controls that are sticks or d-pads (parents of up/down/left/right).</summary>
        internal static bool IsStickName(string controlName)
        {
            return string.Equals(controlName, "leftStick", StringComparison.OrdinalIgnoreCase)
                || string.Equals(controlName, "rightStick", StringComparison.OrdinalIgnoreCase)
                || string.Equals(controlName, "dpad", StringComparison.OrdinalIgnoreCase);
        }

        internal virtual ButtonControl CreateButton()
        {
            return new ButtonControl();
        }

        /// <summary>Finds or creates the control at a path relative to the device, e.g. "leftStick/up".</summary>
        internal InputControl GetOrAddControl(string relativePath)
        {
            if (m_Controls.TryGetValue(relativePath, out var control))
            {
                return control;
            }
            var slash = relativePath.LastIndexOf('/');
            var controlName = slash >= 0 ? relativePath.Substring(slash + 1) : relativePath;
            control = slash < 0 && IsStickName(controlName) ? new InputControl() : CreateButton();
            control.m_Name = controlName;
            control.m_RelativePath = relativePath;
            control.m_Device = this;
            m_Controls[relativePath] = control;
            return control;
        }

        internal bool IsHeld(string relativePath)
        {
            return m_Controls.TryGetValue(relativePath, out var control) && control is ButtonControl button && button.m_Pressed;
        }

        /// <summary>
        /// Reads a control path relative to the device: a button gives 0 or 1 in x, a stick or d-pad
        /// gives a vector, and "stick/x" or "stick/y" gives one axis of it.
        /// </summary>
        internal float ReadValue(string relativePath, out Vector2 vector, out bool isVector, out InputControl control)
        {
            vector = new Vector2(0f, 0f);
            isVector = false;
            control = null;
            var parts = relativePath.Split('/');
            if (parts.Length == 1 && IsStickName(parts[0]))
            {
                var x = (IsHeld(parts[0] + "/right") ? 1f : 0f) - (IsHeld(parts[0] + "/left") ? 1f : 0f);
                var y = (IsHeld(parts[0] + "/up") ? 1f : 0f) - (IsHeld(parts[0] + "/down") ? 1f : 0f);
                var length = (float)Math.Sqrt(x * x + y * y);
                if (length > 1f)
                {
                    x /= length;
                    y /= length;
                }
                vector = new Vector2(x, y);
                isVector = true;
                control = GetOrAddControl(parts[0]);
                return length > 1f ? 1f : length;
            }
            if (parts.Length == 2 && IsStickName(parts[0]) && (parts[1] == "x" || parts[1] == "y"))
            {
                var value = parts[1] == "x"
                    ? (IsHeld(parts[0] + "/right") ? 1f : 0f) - (IsHeld(parts[0] + "/left") ? 1f : 0f)
                    : (IsHeld(parts[0] + "/up") ? 1f : 0f) - (IsHeld(parts[0] + "/down") ? 1f : 0f);
                vector = new Vector2(value, 0f);
                control = GetOrAddControl(parts[0] + "/" + parts[1]);
                return Math.Abs(value);
            }
            var pressed = IsHeld(relativePath);
            vector = new Vector2(pressed ? 1f : 0f, 0f);
            control = pressed ? GetOrAddControl(relativePath) : null;
            return pressed ? 1f : 0f;
        }

        /// <summary>Lets go of every pressed control (used when the device is disabled).</summary>
        internal List<ButtonControl> ReleaseAll()
        {
            var released = new List<ButtonControl>();
            foreach (var control in m_Controls.Values)
            {
                if (control is ButtonControl button && button.m_Pressed)
                {
                    button.SetPressed(false);
                    released.Add(button);
                }
            }
            return released;
        }
    }
}
