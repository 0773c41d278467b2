// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current selection, select/deselect events, and the input module it runs each frame.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// This stub keeps selection and input modules only; it has no raycasting, drag threshold or
    /// focus handling as Unity's EventSystem has.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        /// <summary>
        /// Enabled event systems, the most recently enabled first; the first is current.
        /// </summary>
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        [SerializeField]
        private GameObject m_FirstSelected;

        [SerializeField]
        private bool m_sendNavigationEvents = true;

        private GameObject m_CurrentSelected;

        private BaseInputModule m_CurrentInputModule;

        private bool m_SelectionGuard;

        private BaseEventData m_DummyData;

        static EventSystem()
        {
            UnityEngine.StandIn.Engine.Resetting += () => s_EventSystems.Clear();
        }

        public static EventSystem current
        {
            get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
            set
            {
                int index = s_EventSystems.IndexOf(value);
                if (index > 0)
                {
                    s_EventSystems.RemoveAt(index);
                    s_EventSystems.Insert(0, value);
                }
                else if (index < 0)
                {
                    Debug.LogError("Failed setting EventSystem.current to unknown EventSystem " + value);
                }
            }
        }

        public bool sendNavigationEvents
        {
            get { return m_sendNavigationEvents; }
            set { m_sendNavigationEvents = value; }
        }

        public GameObject firstSelectedGameObject
        {
            get { return m_FirstSelected; }
            set { m_FirstSelected = value; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public BaseInputModule currentInputModule
        {
            get { return m_CurrentInputModule; }
        }

        public bool alreadySelecting
        {
            get { return m_SelectionGuard; }
        }

        private BaseEventData baseEventDataCache
        {
            get
            {
                if (m_DummyData == null)
                {
                    m_DummyData = new BaseEventData(this);
                }
                return m_DummyData;
            }
        }

        /// <summary>
        /// Sends OnDeselect to the handlers on the old selection, then OnSelect to those on the new
        /// one. Selecting the current object again does nothing; a call made from inside a
        /// select or deselect handler is refused.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }

            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                {
                    return;
                }

                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, baseEventDataCache);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Remove(this);
            s_EventSystems.Insert(0, this);
        }

        protected override void OnDisable()
        {
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = null;
            }
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        /// <summary>
        /// Only the current event system works: it runs its first active input module, switching
        /// modules when that changes.
        /// </summary>
        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }

            // A module is picked as soon as IsActive is true; this stub has no
            // ShouldActivateModule or IsModuleSupported check, which Unity's EventSystem makes
            // before switching modules.
            BaseInputModule module = null;
            foreach (BaseInputModule candidate in GetComponents<BaseInputModule>())
            {
                if (candidate != null && candidate.IsActive())
                {
                    module = candidate;
                    break;
                }
            }

            if (module != m_CurrentInputModule)
            {
                if (m_CurrentInputModule != null)
                {
                    m_CurrentInputModule.DeactivateModule();
                }
                m_CurrentInputModule = module;
                if (module != null)
                {
                    module.ActivateModule();
                }
            }

            // Process runs on the same frame the module was just activated, unlike Unity, which
            // skips Process on a frame when it changed modules.
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.Process();
            }
        }
    }
}
