/*
 * Base node for scripted events. Run marks the node running, and a subclass ends it by calling
 * CompleteEvent, at once or from a callback, which updates the flags and raises OnCompleted.
 */
using NodeTree;
using UnityEngine;

namespace ScriptedEvents
{
    public class EventBase : NodeBase
    {
        public event System.Action<EventBase> OnCompleted;

        [SerializeField]
        private bool _repeatable;

        private bool _running;
        private bool _completed;

        public virtual string WindowLabel => GetType().ToString();
        public bool Repeatable => _repeatable;
        public bool Running => _running;
        public bool Completed => _completed;

        public virtual void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            _running = true;
        }

        /// <summary>
        /// _completed is set and _running cleared before OnCompleted fires, so listeners already
        /// see Completed true and Running false.
        /// </summary>
        protected virtual void CompleteEvent()
        {
            _completed = true;
            _running = false;
            OnCompleted?.Invoke(this);
        }
        
    }
}
