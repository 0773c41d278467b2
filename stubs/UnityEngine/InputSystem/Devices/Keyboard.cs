// Stand-in for the Input System's UnityEngine.InputSystem.Keyboard: the keyboard device, its keys fed from the host's key presses.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Keyboard : InputDevice
    {
        internal static Keyboard s_Current;

        public static Keyboard current
        {
            get
            {
                InputSystem.EnsureInitialized();
                return s_Current;
            }
        }

        public KeyControl leftCtrlKey => GetKey("leftCtrl");

        public KeyControl oKey => GetKey("o");

        internal override ButtonControl CreateButton()
        {
            return new KeyControl();
        }

        internal KeyControl GetKey(string controlName)
        {
            return (KeyControl)GetOrAddControl(controlName);
        }
    }
}
