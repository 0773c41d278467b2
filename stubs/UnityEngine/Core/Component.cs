// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour: parts attached to a GameObject, the latter with an enabled switch.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        // Lifecycle state kept by the engine stand-in.
        internal bool m_Awoken;
        internal bool m_OnEnableCalled;
        internal bool m_Started;
        internal bool m_StartQueued;

        public Component()
        {
            // Components are made by AddComponent, which names the GameObject being built.
            m_GameObject = World.s_Constructing;
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            // In this stub transform is null when the component has no GameObject; in Unity every
            // component has a GameObject, so its transform is never null.
            get { return m_GameObject is not null ? m_GameObject.m_Transform : null; }
        }

        /// <summary>
        /// Without a GameObject this stub reads and writes the object's own name; in Unity a
        /// component's name is always its GameObject's name.
        /// </summary>
        public override string name
        {
            get { return m_GameObject is not null ? m_GameObject.name : base.name; }
            set
            {
                if (m_GameObject is not null)
                {
                    m_GameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        // Whether the engine sends enable-dependent messages; a Behaviour adds its enabled switch.
        internal virtual bool IsSwitchedOn
        {
            get { return true; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public bool TryGetComponent<T>(out T component)
        {
            return m_GameObject.TryGetComponent(out component);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>(false);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { World.SetEnabled(this, value); }
        }

        public bool isActiveAndEnabled
        {
            // As the engine: false until OnEnable has been called on the behaviour.
            get { return m_Enabled && m_OnEnableCalled && m_GameObject is not null && m_GameObject.activeInHierarchy; }
        }

        internal override bool IsSwitchedOn
        {
            get { return m_Enabled; }
        }
    }
}
