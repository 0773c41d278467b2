using System.Collections;
using UnityEngine;


namespace ScriptedEvents
{
    /// <summary>
    /// Runs event trees and hosts the coroutines of their events.
    /// </summary>
    public class EventTreeFacade : Singleton<EventTreeFacade>
    {
        /// <summary>
        /// Runs a deep clone, so the event state and handlers never touch the template asset, and
        /// returns the running clone. A null tree returns null.
        /// </summary>
        public EventTreeSO RunEventTree(EventTreeSO eventTree)
        {
            if (eventTree == null)
            {
                Debug.LogWarning($"{nameof(EventTreeFacade)}::{nameof(RunEventTree)}() - event tree is null");
                return null;
            }

            EventTreeSO eventTreeInstance = EventTreeSO.DeepCloneInstance(eventTree);
            // Subscribe before Run, so the clone is cleaned up however the tree ends.
            eventTreeInstance.OnEventTreeCompleted += OnEventTreeCompleted;
            eventTreeInstance.Run(this);

            return eventTreeInstance;
        }

        /// <summary>
        /// Lets event ScriptableObjects run coroutines, since only a MonoBehaviour can start them.
        /// </summary>
        public Coroutine HostCoroutine(IEnumerator coroutine) => StartCoroutine(coroutine);


        private void OnEventTreeCompleted(EventTreeSO eventTree, bool completed)
        {
            eventTree.OnEventTreeCompleted -= OnEventTreeCompleted;

            // Destroys only the clone made in RunEventTree, not the template. The destroy happens
            // at the end of the frame, after every other handler has seen the instance.
            Destroy(eventTree);
        }

        private void Awake()
        {
            RegisterSingleton(this);
        }
    }
}
