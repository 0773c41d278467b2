// Stand-in for the Input System's UnityEngine.InputSystem.InputActionReference: an asset that points at one action of an InputActionAsset.
using System;

namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        [SerializeField] private InputActionAsset m_Asset;
        [SerializeField] private string m_ActionId;
        [NonSerialized] private InputAction m_Action;

        public InputActionAsset asset => m_Asset;

        /// <summary>The action referenced, looked up in the asset by its id.</summary>
        public InputAction action
        {
            get
            {
                if (m_Action == null && m_Asset != null && !string.IsNullOrEmpty(m_ActionId))
                {
                    m_Action = m_Asset.FindAction(m_ActionId);
                }
                return m_Action;
            }
        }

        public void Set(InputAction action)
        {
            if (action == null)
            {
                m_Asset = null;
                m_ActionId = null;
                m_Action = null;
                return;
            }
            var asset = action.actionMap != null ? action.actionMap.asset : null;
            if (asset == null)
            {
                throw new InvalidOperationException("Action '" + action + "' must be part of an InputActionAsset in order to be able to create an InputActionReference for it");
            }
            m_Asset = asset;
            m_ActionId = action.id.ToString();
            m_Action = action;
            name = action.actionMap.name + "/" + action.name;
        }

        /// <summary>
        /// A null action gives an empty reference here; the Input System's Create returns null for
        /// a null action.
        /// </summary>
        public static InputActionReference Create(InputAction action)
        {
            var reference = CreateInstance<InputActionReference>();
            reference.Set(action);
            return reference;
        }

        public override string ToString()
        {
            return m_Asset != null && action != null ? m_Asset.name + ":" + action : base.ToString();
        }
    }
}
