/*
 * Starts an event tree when the player enters, or uses, the PlayerTrigger on the same object.
 * Awake subscribes one handler, chosen by _triggerActionType, and both handlers lead to
 * InvokeEventTree, which runs the tree through EventTreeFacade and keeps the returned instance.
 * With OneTimePerSceneLoaded, both handlers are removed before the first run, so the tree starts
 * once until the object is loaded again.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class EventTreeTrigger : MonoBehaviour
    {
        [SerializeField] private EventTreeSO _eventTree;

        [SerializeField] private ETriggerActionType _triggerActionType;
        [SerializeField] private ETriggerType _triggerType;


        private PlayerTrigger _trigger;
        private EventTreeSO _eventTreeInstance;

        public EventTreeSO EventTree => _eventTree;
        public EventTreeSO EventTreeInstance => _eventTreeInstance;


        protected virtual void InvokeEventTree()
        {
            if (_triggerType == ETriggerType.OneTimePerSceneLoaded)
            {
                // Removing a handler that was never added does nothing for a C# event, so both
                // removals are harmless.
                _trigger.OnPlayerEnter -= OnPlayerEnter;
                _trigger.OnPlayerUseAction -= OnUseAction;
            }

            // With Always, each trigger starts a new run, and the field keeps only the newest
            // instance.
            _eventTreeInstance = EventTreeFacade.Instance.RunEventTree(_eventTree);
        }


        private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
        {
            InvokeEventTree();
        }

        private void OnUseAction(PlayerTrigger trigger, PlayerController player)
        {
            InvokeEventTree();
        }

        private void Awake()
        {
            // A PlayerTrigger must be on the same object; otherwise the subscriptions below throw
            // NullReferenceException.
            _trigger = GetComponent<PlayerTrigger>();

            if (_triggerActionType == ETriggerActionType.OnEnter)
            {
                _trigger.OnPlayerEnter += OnPlayerEnter;
            }

            if (_triggerActionType == ETriggerActionType.OnUse)
            {
                _trigger.OnPlayerUseAction += OnUseAction;
            }
        }


        public enum ETriggerActionType
        {
            OnEnter, OnUse,
        }

        public enum ETriggerType
        {
            Always, OneTimePerSceneLoaded,
        }
    }

}
