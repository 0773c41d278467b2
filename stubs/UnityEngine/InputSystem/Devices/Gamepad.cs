// Stand-in for the Input System's UnityEngine.InputSystem.Gamepad: a gamepad device; its buttons come from the host's "gamepad/..." keys and its rumble values are kept.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class Gamepad : InputDevice
    {
        internal static Gamepad s_Current;
        internal static readonly List<Gamepad> s_All = new List<Gamepad>();

        internal float m_LowFrequencyMotorSpeed;
        internal float m_HighFrequencyMotorSpeed;

        /// <summary>The gamepad last added or used; null while there is none.</summary>
        public static Gamepad current
        {
            get
            {
                InputSystem.EnsureInitialized();
                return s_Current;
            }
        }

        public static ReadOnlyArray<Gamepad> all
        {
            get
            {
                InputSystem.EnsureInitialized();
                return new ReadOnlyArray<Gamepad>(s_All.ToArray());
            }
        }

        internal override string baseLayout => "Gamepad";

        public virtual void SetMotorSpeeds(float lowFrequency, float highFrequency)
        {
            m_LowFrequencyMotorSpeed = lowFrequency;
            m_HighFrequencyMotorSpeed = highFrequency;
        }

        internal void MakeCurrent()
        {
            s_Current = this;
        }
    }
}

namespace UnityEngine.InputSystem.XInput
{
    /// <summary>An Xbox pad. The host's "gamepad/..." keys come from one of these when no gamepad was added.</summary>
    public class XInputController : Gamepad
    {
    }
}

namespace UnityEngine.InputSystem.DualShock
{
    /// <summary>A PlayStation pad.</summary>
    public class DualShockGamepad : Gamepad
    {
    }
}

namespace UnityEngine.InputSystem.Switch
{
    /// <summary>A Switch Pro controller.</summary>
    public class SwitchProControllerHID : Gamepad
    {
    }
}
