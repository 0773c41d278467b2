// Stand-in for the Input System's UnityEngine.InputSystem.InputAction: an action that reads its bindings' controls and raises started/performed/canceled.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public sealed class InputAction
    {
        /// <summary>How far a button must be actuated to count as pressed.</summary>
        private const float PressPoint = 0.5f;

        internal string m_Name;
        internal Guid m_Id;
        internal InputActionType m_Type;
        internal string m_ExpectedControlType;
        internal bool m_InitialStateCheck;
        internal InputActionMap m_ActionMap;

        /// <summary>Indices of this action's bindings in its map's binding array, in order.</summary>
        internal readonly List<int> m_BindingIndices = new List<int>();

        internal bool m_Enabled;
        internal InputActionPhase m_Phase = InputActionPhase.Disabled;
        private Vector2 m_Value;
        private bool m_ValueIsVector;
        private bool m_WasActuated;
        private InputControl m_ActiveControl;
        private int m_LastPerformedFrame = -1;

        internal InputAction(string name, InputActionType type, Guid id, string expectedControlType, bool initialStateCheck)
        {
            m_Name = name;
            m_Type = type;
            m_Id = id;
            m_ExpectedControlType = expectedControlType;
            m_InitialStateCheck = initialStateCheck;
        }

        public event Action<CallbackContext> started;

        public event Action<CallbackContext> performed;

        public event Action<CallbackContext> canceled;

        public string name => m_Name;

        public InputActionType type => m_Type;

        public Guid id => m_Id;

        public string expectedControlType => m_ExpectedControlType;

        public InputActionMap actionMap => m_ActionMap;

        public bool enabled => m_Enabled;

        public InputActionPhase phase => m_Phase;

        /// <summary>True during the frame in which the action was performed.</summary>
        public bool triggered => m_Enabled && m_LastPerformedFrame == InputSystem.s_Frame;

        public ReadOnlyArray<InputBinding> bindings
        {
            get
            {
                if (m_ActionMap == null || m_BindingIndices.Count == 0)
                {
                    return new ReadOnlyArray<InputBinding>(new InputBinding[0]);
                }
                var first = m_BindingIndices[0];
                var contiguous = true;
                for (var i = 1; i < m_BindingIndices.Count; i++)
                {
                    if (m_BindingIndices[i] != first + i)
                    {
                        contiguous = false;
                        break;
                    }
                }
                if (contiguous)
                {
                    // A window onto the map's own array, so later overrides show through.
                    return new ReadOnlyArray<InputBinding>(m_ActionMap.m_Bindings, first, m_BindingIndices.Count);
                }
                var copy = new InputBinding[m_BindingIndices.Count];
                for (var i = 0; i < copy.Length; i++)
                {
                    copy[i] = m_ActionMap.m_Bindings[m_BindingIndices[i]];
                }
                return new ReadOnlyArray<InputBinding>(copy);
            }
        }

        public void Enable()
        {
            if (m_Enabled)
            {
                return;
            }
            m_Enabled = true;
            m_Phase = InputActionPhase.Waiting;
            m_Value = default;
            m_ActiveControl = null;
            InputSystem.s_EnabledActions.Add(this);
            if (m_Type == InputActionType.Value || m_InitialStateCheck)
            {
                // Controls already actuated are picked up at the next input update.
                m_WasActuated = false;
                InputSystem.s_PendingInitialCheck.Add(this);
            }
            else
            {
                // A button already held when the action is enabled must be let go and pressed again.
                ComputeValue(out var value, out var isVector, out _);
                m_WasActuated = Magnitude(value, isVector) >= PressPoint;
            }
        }

        public void Disable()
        {
            if (!m_Enabled)
            {
                return;
            }
            InputSystem.s_EnabledActions.Remove(this);
            InputSystem.s_PendingInitialCheck.Remove(this);
            if (m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed)
            {
                var control = m_ActiveControl;
                m_Value = default;
                Fire(InputActionPhase.Canceled, control);
            }
            m_Enabled = false;
            m_Phase = InputActionPhase.Disabled;
            m_Value = default;
            m_ActiveControl = null;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!m_Enabled)
            {
                return default;
            }
            return ConvertValue<TValue>(m_Value, m_ValueIsVector, this, m_ActiveControl);
        }

        public override string ToString()
        {
            return m_ActionMap != null ? m_ActionMap.name + "/" + m_Name : m_Name;
        }

        /// <summary>Engine reset: the action forgets it was enabled, without callbacks.</summary>
        internal void ResetToDisabled()
        {
            m_Enabled = false;
            m_Phase = InputActionPhase.Disabled;
            m_Value = default;
            m_ActiveControl = null;
        }

        /// <summary>Reads the bindings again after a control changed and raises the callbacks the change calls for.</summary>
        internal void Reevaluate(InputControl changedControl)
        {
            ComputeValue(out var value, out var isVector, out var control);
            var magnitude = Magnitude(value, isVector);
            control = control ?? changedControl;
            switch (m_Type)
            {
                case InputActionType.Button:
                {
                    var actuated = magnitude >= PressPoint;
                    if (actuated && !m_WasActuated && m_Phase == InputActionPhase.Waiting)
                    {
                        SetValue(value, isVector, control);
                        Fire(InputActionPhase.Started, control);
                        if (m_Enabled && m_Phase == InputActionPhase.Started)
                        {
                            Fire(InputActionPhase.Performed, control);
                        }
                    }
                    else if (!actuated && (m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed))
                    {
                        SetValue(default, isVector, null);
                        Fire(InputActionPhase.Canceled, control);
                        if (m_Enabled)
                        {
                            m_Phase = InputActionPhase.Waiting;
                        }
                    }
                    else if (actuated && m_Phase == InputActionPhase.Performed)
                    {
                        SetValue(value, isVector, control);
                    }
                    m_WasActuated = actuated;
                    break;
                }
                case InputActionType.Value:
                {
                    if (magnitude <= 0f)
                    {
                        if (m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed)
                        {
                            SetValue(default, isVector, null);
                            Fire(InputActionPhase.Canceled, control);
                            if (m_Enabled)
                            {
                                m_Phase = InputActionPhase.Waiting;
                            }
                        }
                    }
                    else if (m_Phase == InputActionPhase.Waiting)
                    {
                        SetValue(value, isVector, control);
                        Fire(InputActionPhase.Started, control);
                        if (m_Enabled && m_Phase == InputActionPhase.Started)
                        {
                            Fire(InputActionPhase.Performed, control);
                        }
                    }
                    else if (value.x != m_Value.x || value.y != m_Value.y)
                    {
                        SetValue(value, isVector, control);
                        Fire(InputActionPhase.Performed, control);
                    }
                    break;
                }
                default:
                {
                    if (value.x != m_Value.x || value.y != m_Value.y)
                    {
                        SetValue(value, isVector, control);
                        Fire(InputActionPhase.Performed, control);
                    }
                    break;
                }
            }
        }

        private void SetValue(Vector2 value, bool isVector, InputControl control)
        {
            m_Value = value;
            m_ValueIsVector = isVector;
            m_ActiveControl = control;
        }

        private void Fire(InputActionPhase phase, InputControl control)
        {
            m_Phase = phase;
            Action<CallbackContext> handlers;
            string kind;
            switch (phase)
            {
                case InputActionPhase.Started:
                    handlers = started;
                    kind = "started";
                    break;
                case InputActionPhase.Performed:
                    handlers = performed;
                    kind = "performed";
                    m_LastPerformedFrame = InputSystem.s_Frame;
                    break;
                default:
                    handlers = canceled;
                    kind = "canceled";
                    break;
            }
            if (handlers == null)
            {
                return;
            }
            var context = new CallbackContext(this, phase, control, m_Value, m_ValueIsVector);
            foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
            {
                // As in the Input System, an exception in one callback is logged and the others still run.
                try
                {
                    handler(context);
                }
                catch (Exception exception)
                {
                    Debug.LogError(exception.GetType().Name + " while executing '" + kind + "' callbacks of '" + this + "'\n" + exception);
                }
            }
        }

        private static float Magnitude(Vector2 value, bool isVector)
        {
            return isVector ? (float)Math.Sqrt(value.x * value.x + value.y * value.y) : Math.Abs(value.x);
        }

        /// <summary>
        /// The action's value from its (override-aware) bindings: each binding or composite is read,
        /// and the most actuated one wins.
        /// </summary>
        internal void ComputeValue(out Vector2 value, out bool isVector, out InputControl control)
        {
            value = default;
            isVector = string.Equals(m_ExpectedControlType, "Vector2", StringComparison.OrdinalIgnoreCase)
                || string.Equals(m_ExpectedControlType, "Stick", StringComparison.OrdinalIgnoreCase)
                || string.Equals(m_ExpectedControlType, "Dpad", StringComparison.OrdinalIgnoreCase);
            control = null;
            if (m_ActionMap == null)
            {
                return;
            }
            var bindings = m_ActionMap.m_Bindings;
            var best = 0f;
            foreach (var index in m_BindingIndices)
            {
                var binding = bindings[index];
                if (binding.isPartOfComposite)
                {
                    continue;
                }
                float magnitude;
                Vector2 candidate;
                bool candidateIsVector;
                InputControl candidateControl;
                if (binding.isComposite)
                {
                    magnitude = ReadComposite(index, out candidate, out candidateIsVector, out candidateControl);
                }
                else
                {
                    magnitude = ReadPath(binding.effectivePath, out candidate, out candidateIsVector, out candidateControl);
                }
                if (candidateIsVector)
                {
                    isVector = true;
                }
                if (magnitude > best)
                {
                    best = magnitude;
                    value = candidate;
                    isVector = candidateIsVector;
                    control = candidateControl;
                }
            }
        }

        /// <summary>Reads one control path over every enabled device whose layout it names.</summary>
        internal static float ReadPath(string path, out Vector2 value, out bool isVector, out InputControl control)
        {
            value = default;
            isVector = false;
            control = null;
            if (!InputControlPath.TryParse(path, out var layout, out var relativePath) || relativePath.Length == 0)
            {
                return 0f;
            }
            var best = 0f;
            foreach (var device in InputSystem.DeviceList)
            {
                if (!device.m_Enabled || !device.MatchesLayout(layout))
                {
                    continue;
                }
                var canonical = InputControlPath.CanonicalControlPath(relativePath, device is Keyboard);
                var magnitude = device.ReadValue(canonical, out var deviceValue, out var deviceIsVector, out var deviceControl);
                isVector = deviceIsVector;
                if (magnitude > best)
                {
                    best = magnitude;
                    value = deviceValue;
                    control = deviceControl;
                }
            }
            return best;
        }

        /// <summary>Reads a composite (1DAxis: positive minus negative; 2DVector/Dpad: up, down, left, right) from the parts after its head.</summary>
        private float ReadComposite(int headIndex, out Vector2 value, out bool isVector, out InputControl control)
        {
            value = default;
            isVector = false;
            control = null;
            var bindings = m_ActionMap.m_Bindings;
            var kind = bindings[headIndex].effectivePath ?? string.Empty;
            var parenthesis = kind.IndexOf('(');
            if (parenthesis >= 0)
            {
                kind = kind.Substring(0, parenthesis);
            }
            var parts = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
            var partMagnitude = 0f;
            for (var i = headIndex + 1; i < bindings.Length && bindings[i].isPartOfComposite; i++)
            {
                var magnitude = ReadPath(bindings[i].effectivePath, out var partValue, out var partIsVector, out var partControl);
                var amount = partIsVector ? magnitude : Math.Abs(partValue.x);
                var partName = bindings[i].name ?? string.Empty;
                parts.TryGetValue(partName, out var previous);
                if (amount > previous)
                {
                    parts[partName] = amount;
                }
                if (amount > partMagnitude)
                {
                    partMagnitude = amount;
                    control = partControl;
                }
            }
            if (string.Equals(kind, "1DAxis", StringComparison.OrdinalIgnoreCase) || string.Equals(kind, "Axis", StringComparison.OrdinalIgnoreCase))
            {
                parts.TryGetValue("positive", out var positive);
                parts.TryGetValue("negative", out var negative);
                var axis = positive - negative;
                value = new Vector2(axis, 0f);
                return Math.Abs(axis);
            }
            if (string.Equals(kind, "2DVector", StringComparison.OrdinalIgnoreCase) || string.Equals(kind, "Dpad", StringComparison.OrdinalIgnoreCase))
            {
                parts.TryGetValue("up", out var up);
                parts.TryGetValue("down", out var down);
                parts.TryGetValue("left", out var left);
                parts.TryGetValue("right", out var right);
                // Each part's actuation is used as read before normalizing, unlike the Input
                // System's default digital-normalized mode, which counts a part only as pressed or
                // not. Up at 0.3 with right at 0.9 gives about (0.95, 0.32) here and (1, 0) there.
                var x = right - left;
                var y = up - down;
                var length = (float)Math.Sqrt(x * x + y * y);
                if (length > 0f)
                {
                    // Digital input is normalized, so a diagonal has length 1.
                    x /= length;
                    y /= length;
                }
                value = new Vector2(x, y);
                isVector = true;
                return length > 0f ? 1f : 0f;
            }
            // Any other composite gives 0 here, unlike the Input System, where composites such as
            // ButtonWithOneModifier also produce values.
            return 0f;
        }

        internal static TValue ConvertValue<TValue>(Vector2 value, bool isVector, InputAction action, InputControl control) where TValue : struct
        {
            if (value.x == 0f && value.y == 0f)
            {
                return default;
            }
            if (typeof(TValue) == typeof(float))
            {
                if (isVector)
                {
                    throw new InvalidOperationException("Cannot read value of type 'Single' from control '" + control + "' bound to action '" + action + "' (control is a Vector2 control)");
                }
                return (TValue)(object)value.x;
            }
            if (typeof(TValue) == typeof(Vector2))
            {
                if (!isVector)
                {
                    throw new InvalidOperationException("Cannot read value of type 'Vector2' from control '" + control + "' bound to action '" + action + "' (control is a float control)");
                }
                return (TValue)(object)value;
            }
            if (typeof(TValue) == typeof(bool))
            {
                return (TValue)(object)(Magnitude(value, isVector) >= PressPoint);
            }
            throw new InvalidOperationException("Cannot read value of type '" + typeof(TValue).Name + "' from action '" + action + "'");
        }

        public struct CallbackContext
        {
            private readonly InputAction m_Action;
            private readonly InputActionPhase m_Phase;
            private readonly InputControl m_Control;
            private readonly Vector2 m_Value;
            private readonly bool m_IsVector;

            internal CallbackContext(InputAction action, InputActionPhase phase, InputControl control, Vector2 value, bool isVector)
            {
                m_Action = action;
                m_Phase = phase;
                m_Control = control;
                m_Value = value;
                m_IsVector = isVector;
            }

            public InputAction action => m_Action;

            public InputActionPhase phase => m_Phase;

            public InputControl control => m_Control;

            public bool started => m_Phase == InputActionPhase.Started;

            public bool performed => m_Phase == InputActionPhase.Performed;

            public bool canceled => m_Phase == InputActionPhase.Canceled;

            /// <summary>The value at the time of the callback: 0/1 for a button, the axis or vector of a composite; default once canceled.</summary>
            public TValue ReadValue<TValue>() where TValue : struct
            {
                return ConvertValue<TValue>(m_Value, m_IsVector, m_Action, m_Control);
            }

            public override string ToString()
            {
                return "{ action=" + m_Action + " phase=" + m_Phase + " control=" + m_Control + " }";
            }
        }
    }
}
