/*
 * Instantiates the assigned prefab at a fixed world position with no rotation. It completes in the
 * same call and keeps no reference to the new object.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_SpawnPrefab : EventBase
    {
        [SerializeField]
        private GameObject _prefab;

        [SerializeField]
        private Vector3 _position;

        public override string WindowLabel => "Spawn Prefab";

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            Object.Instantiate(_prefab, _position, Quaternion.identity);
            
            CompleteEvent();
        }
    }
}
