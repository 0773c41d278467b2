// Stand-in for the Input System's UnityEngine.InputSystem.InputControlPath: control paths such as "<Keyboard>/space" — their readable form, and how they name the controls of the stand-in devices.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.InputSystem
{
    public static class InputControlPath
    {
        [Flags]
        public enum HumanReadableStringOptions
        {
            None = 0,
            OmitDevice = 1 << 1,
            UseShortNames = 1 << 2
        }

        private static readonly Dictionary<string, string> s_KeyboardNames = BuildNames(
            "space", "enter", "tab", "backquote", "quote", "semicolon", "comma", "period", "slash", "backslash",
            "leftBracket", "rightBracket", "minus", "equals", "leftShift", "rightShift", "leftAlt", "rightAlt",
            "leftCtrl", "rightCtrl", "leftMeta", "rightMeta", "contextMenu", "escape", "leftArrow", "rightArrow",
            "upArrow", "downArrow", "backspace", "pageDown", "pageUp", "home", "end", "insert", "delete",
            "capsLock", "numLock", "printScreen", "scrollLock", "pause", "anyKey", "numpadEnter", "numpadDivide",
            "numpadMultiply", "numpadPlus", "numpadMinus", "numpadPeriod", "numpadEquals");

        private static readonly Dictionary<string, string> s_GamepadNames = BuildNames(
            "buttonSouth", "buttonNorth", "buttonEast", "buttonWest", "start", "select", "leftShoulder",
            "rightShoulder", "leftTrigger", "rightTrigger", "leftStickPress", "rightStickPress", "dpad",
            "leftStick", "rightStick", "up", "down", "left", "right", "x", "y");

        /// <summary>Host key words that differ from the keyboard control names.</summary>
        private static readonly Dictionary<string, string> s_KeyboardAliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "up", "upArrow" },
            { "down", "downArrow" },
            { "left", "leftArrow" },
            { "right", "rightArrow" },
            { "return", "enter" }
        };

        /// <summary>Alternative names of the face buttons (Xbox and PlayStation labels).</summary>
        private static readonly Dictionary<string, string> s_GamepadAliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "a", "buttonSouth" },
            { "cross", "buttonSouth" },
            { "b", "buttonEast" },
            { "circle", "buttonEast" },
            { "x", "buttonWest" },
            { "square", "buttonWest" },
            { "y", "buttonNorth" },
            { "triangle", "buttonNorth" }
        };

        private static readonly Dictionary<string, string> s_LayoutDisplayNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "XInputController", "Xbox Controller" },
            { "DualShockGamepad", "PlayStation Controller" },
            { "SwitchProControllerHID", "Switch Pro Controller" }
        };

        /// <summary>"&lt;Keyboard&gt;/space" → "Space [Keyboard]"; "Space" with OmitDevice.</summary>
        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            // The UseShortNames flag and the control argument are ignored here, so names come only
            // from the path; the Input System uses short display names with that flag and takes
            // names from the given control when there is one.
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            string layout = null;
            var rest = path;
            if (path.StartsWith("<", StringComparison.Ordinal))
            {
                var close = path.IndexOf('>');
                if (close > 0)
                {
                    layout = path.Substring(1, close - 1);
                    rest = path.Substring(close + 1).TrimStart('/');
                }
            }
            else if (path.StartsWith("/", StringComparison.Ordinal))
            {
                rest = path.Substring(1);
                var slash = rest.IndexOf('/');
                layout = slash >= 0 ? rest.Substring(0, slash) : rest;
                rest = slash >= 0 ? rest.Substring(slash + 1) : string.Empty;
            }

            var builder = new StringBuilder();
            foreach (var component in rest.Split('/'))
            {
                if (component.Length == 0)
                {
                    continue;
                }
                if (builder.Length > 0)
                {
                    builder.Append('/');
                }
                builder.Append(ControlDisplayName(component));
            }
            if (layout != null && (options & HumanReadableStringOptions.OmitDevice) == 0)
            {
                if (builder.Length == 0)
                {
                    return LayoutDisplayName(layout);
                }
                builder.Append(" [").Append(LayoutDisplayName(layout)).Append(']');
            }
            return builder.ToString();
        }

        internal static string LayoutDisplayName(string layout)
        {
            if (layout == "*")
            {
                return "Any";
            }
            // Device display names come from this fixed three-entry table or from splitting the
            // layout name into words; the Input System reads the display name registered with the
            // layout instead.
            return s_LayoutDisplayNames.TryGetValue(layout, out var display) ? display : SplitWords(layout);
        }

        private static string ControlDisplayName(string name)
        {
            if (name == "*")
            {
                return "Any";
            }
            return SplitWords(name);
        }

        /// <summary>"leftShift" → "Left Shift", "a" → "A".</summary>
        private static string SplitWords(string name)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < name.Length; i++)
            {
                var c = name[i];
                if (i == 0)
                {
                    builder.Append(char.ToUpperInvariant(c));
                    continue;
                }
                var previous = name[i - 1];
                if ((char.IsUpper(c) && !char.IsUpper(previous)) || (char.IsDigit(c) && !char.IsDigit(previous)))
                {
                    builder.Append(' ');
                }
                builder.Append(c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Turns a key word or a path below a device ("buttonsouth", "leftstick/up", "up") into the
        /// control's own spelling ("buttonSouth", "leftStick/up", "upArrow").
        /// </summary>
        internal static string CanonicalControlPath(string relativePath, bool keyboard)
        {
            var parts = relativePath.Split('/');
            for (var i = 0; i < parts.Length; i++)
            {
                var part = parts[i];
                string canonical;
                if (keyboard)
                {
                    if (i == 0 && s_KeyboardAliases.TryGetValue(part, out canonical))
                    {
                        parts[i] = canonical;
                    }
                    else
                    {
                        parts[i] = s_KeyboardNames.TryGetValue(part, out canonical) ? canonical : part.ToLowerInvariant();
                    }
                }
                else
                {
                    if (i == 0 && parts.Length == 1 && s_GamepadAliases.TryGetValue(part, out canonical))
                    {
                        parts[i] = canonical;
                    }
                    else
                    {
                        parts[i] = s_GamepadNames.TryGetValue(part, out canonical) ? canonical : part;
                    }
                }
            }
            return string.Join("/", parts);
        }

        /// <summary>Splits "&lt;Layout&gt;/a/b" into the layout and the path below the device.</summary>
        internal static bool TryParse(string path, out string layout, out string relativePath)
        {
            layout = null;
            relativePath = null;
            if (string.IsNullOrEmpty(path) || !path.StartsWith("<", StringComparison.Ordinal))
            {
                if (!string.IsNullOrEmpty(path) && path.StartsWith("*/", StringComparison.Ordinal))
                {
                    layout = "*";
                    relativePath = path.Substring(2);
                    return true;
                }
                return false;
            }
            var close = path.IndexOf('>');
            if (close < 0)
            {
                return false;
            }
            layout = path.Substring(1, close - 1);
            relativePath = path.Substring(close + 1).TrimStart('/');
            return true;
        }

        /// <summary>
        /// True when the pattern names the control or one of its parents: "&lt;Keyboard&gt;" and
        /// "&lt;Keyboard&gt;/*" take every key, "*/dpad/*" every d-pad direction.
        /// </summary>
        internal static bool MatchesPrefix(string pattern, InputControl control)
        {
            if (control == null || !TryParse(pattern, out var layout, out var relativePath))
            {
                return false;
            }
            var device = control.device;
            if (device == null || !device.MatchesLayout(layout))
            {
                return false;
            }
            if (relativePath.Length == 0)
            {
                return true;
            }
            var patternParts = CanonicalControlPath(relativePath, device is Keyboard).Split('/');
            var controlParts = control.m_RelativePath.Split('/');
            if (patternParts.Length > controlParts.Length)
            {
                return false;
            }
            for (var i = 0; i < patternParts.Length; i++)
            {
                if (patternParts[i] == "*")
                {
                    continue;
                }
                if (!string.Equals(patternParts[i], controlParts[i], StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        private static Dictionary<string, string> BuildNames(params string[] names)
        {
            var table = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var name in names)
            {
                table[name] = name;
            }
            return table;
        }
    }
}
