// Stand-in for Unity's legacy UnityEngine.Input: the Input Manager's axes and buttons, read from the keys the host holds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        /// <summary>One Input Manager entry: the keys that push it positive and negative.</summary>
        private sealed class Axis
        {
            public readonly string[] Positive;
            public readonly string[] Negative;

            public Axis(string[] positive, string[] negative = null)
            {
                Positive = positive;
                Negative = negative ?? new string[0];
            }
        }

        /// <summary>
        /// Unity's default entries plus the game's own, on the same keys as the keyboard and gamepad
        /// maps of the player's input actions.
        /// </summary>
        private static readonly Dictionary<string, Axis> s_Axes = new Dictionary<string, Axis>(StringComparer.Ordinal)
        {
            { "Horizontal", new Axis(new[] { "right", "d", "gamepad/leftstick/right", "gamepad/dpad/right" }, new[] { "left", "a", "gamepad/leftstick/left", "gamepad/dpad/left" }) },
            { "Vertical", new Axis(new[] { "up", "w", "gamepad/leftstick/up", "gamepad/dpad/up" }, new[] { "down", "s", "gamepad/leftstick/down", "gamepad/dpad/down" }) },
            { "Fire1", new Axis(new[] { "leftctrl", "gamepad/buttonsouth" }) },
            { "Fire2", new Axis(new[] { "leftalt", "gamepad/buttoneast" }) },
            { "Fire3", new Axis(new[] { "leftshift", "gamepad/buttonwest" }) },
            { "Submit", new Axis(new[] { "enter", "space", "gamepad/buttonsouth" }) },
            { "Cancel", new Axis(new[] { "escape", "gamepad/buttoneast" }) },
            { "Jump", new Axis(new[] { "space", "gamepad/buttonsouth" }) },
            { "Attack1", new Axis(new[] { "j", "gamepad/buttonwest" }) },
            { "Attack2", new Axis(new[] { "k", "gamepad/buttonnorth" }) },
            { "Roll", new Axis(new[] { "leftshift", "gamepad/buttoneast" }) },
            { "Parry", new Axis(new[] { "l", "gamepad/leftshoulder" }) },
            { "UseHeal", new Axis(new[] { "q", "gamepad/rightshoulder" }) },
            { "UseAction", new Axis(new[] { "e" }) },
            { "UseSpell1", new Axis(new[] { "u" }) },
            { "UseSpell2", new Axis(new[] { "i" }) },
            { "AxisLB", new Axis(new[] { "gamepad/lefttrigger" }) },
            { "AxisRB", new Axis(new[] { "gamepad/righttrigger" }) },
            { "Inventory", new Axis(new[] { "tab", "gamepad/start" }) },
            { "OpenMap", new Axis(new[] { "m", "gamepad/select" }) },
            { "CamHorizontal", new Axis(new[] { "c", "gamepad/rightstick/right" }, new[] { "z", "gamepad/rightstick/left" }) },
            { "CamVertical", new Axis(new[] { "f", "gamepad/rightstick/up" }, new[] { "x", "gamepad/rightstick/down" }) }
        };

        internal static Vector3 s_MousePosition;

        /// <summary>The pointer position; the stand-in has no mouse, so it stays where it was put (0,0,0).</summary>
        public static Vector3 mousePosition => s_MousePosition;

        /// <summary>As <see cref="GetAxisRaw"/>: key input is digital here and is not smoothed.</summary>
        public static float GetAxis(string axisName)
        {
            return GetAxisRaw(axisName);
        }

        /// <summary>-1, 0 or 1 from the entry's held negative and positive keys.</summary>
        public static float GetAxisRaw(string axisName)
        {
            var axis = Find(axisName, "Axis");
            return (AnyHeld(axis.Positive) ? 1f : 0f) - (AnyHeld(axis.Negative) ? 1f : 0f);
        }

        public static bool GetButtonDown(string buttonName)
        {
            foreach (var key in Find(buttonName, "Button").Positive)
            {
                if (InputSystem.InputSystem.WasKeyPressedThisFrame(key))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool GetButtonUp(string buttonName)
        {
            foreach (var key in Find(buttonName, "Button").Positive)
            {
                if (InputSystem.InputSystem.WasKeyReleasedThisFrame(key))
                {
                    return true;
                }
            }
            return false;
        }

        private static Axis Find(string name, string kind)
        {
            InputSystem.InputSystem.EnsureInitialized();
            if (name == null || !s_Axes.TryGetValue(name, out var axis))
            {
                throw new ArgumentException("Input " + kind + " " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            }
            return axis;
        }

        private static bool AnyHeld(string[] keys)
        {
            foreach (var key in keys)
            {
                if (StandIn.Engine.IsKeyHeld(key))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
