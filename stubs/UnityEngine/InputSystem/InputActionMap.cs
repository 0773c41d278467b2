// Stand-in for the Input System's UnityEngine.InputSystem.InputActionMap: a named set of actions and their bindings.
using System;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap
    {
        internal string m_Name;
        internal Guid m_Id;
        internal InputActionAsset m_Asset;
        internal InputAction[] m_Actions = new InputAction[0];
        internal InputBinding[] m_Bindings = new InputBinding[0];

        /// <summary>
        /// Internal here and takes the id from its caller; the Input System's map has a public
        /// constructor that takes only an optional name.
        /// </summary>
        internal InputActionMap(string name, Guid id)
        {
            m_Name = name;
            m_Id = id;
        }

        public string name => m_Name;

        public Guid id => m_Id;

        public InputActionAsset asset => m_Asset;

        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(m_Actions);

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(m_Bindings);

        /// <summary>True while any action of the map is enabled.</summary>
        public bool enabled => Array.Exists(m_Actions, a => a.m_Enabled);

        /// <summary>Finds an action by name (any case) or by id (with or without braces).</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null)
            {
                throw new ArgumentNullException(nameof(actionNameOrId));
            }
            var action = FindActionByNameOrId(actionNameOrId);
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException("No action '" + actionNameOrId + "' in '" + this + "'", nameof(actionNameOrId));
            }
            return action;
        }

        public void Enable()
        {
            foreach (var action in m_Actions)
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (var action in m_Actions)
            {
                action.Disable();
            }
        }

        public override string ToString()
        {
            return m_Asset != null ? m_Asset.name + ":" + m_Name : m_Name;
        }

        internal InputAction FindActionByNameOrId(string nameOrId)
        {
            var isId = TryParseId(nameOrId, out var id);
            foreach (var action in m_Actions)
            {
                if ((isId && action.m_Id == id) || string.Equals(action.m_Name, nameOrId, StringComparison.OrdinalIgnoreCase))
                {
                    return action;
                }
            }
            return null;
        }

        internal static bool TryParseId(string text, out Guid id)
        {
            id = Guid.Empty;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            if (text.StartsWith("{", StringComparison.Ordinal) && text.EndsWith("}", StringComparison.Ordinal))
            {
                text = text.Substring(1, text.Length - 2);
            }
            return Guid.TryParseExact(text, "D", out id);
        }
    }
}
