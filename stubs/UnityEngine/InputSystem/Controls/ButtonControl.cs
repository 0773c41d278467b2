// Stand-in for the Input System's UnityEngine.InputSystem.Controls.ButtonControl and KeyControl: a pressable control fed from the host's keys.
using System;

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        internal bool m_Pressed;
        internal int m_ReleaseFrame = -1;

        public bool isPressed => m_Pressed;

        public bool wasReleasedThisFrame => m_ReleaseFrame == InputSystem.s_Frame;

        internal void SetPressed(bool pressed)
        {
            if (pressed == m_Pressed)
            {
                return;
            }
            m_Pressed = pressed;
            if (!pressed)
            {
                m_ReleaseFrame = InputSystem.s_Frame;
            }
        }
    }

    public class KeyControl : ButtonControl
    {
    }
}
