/*
 * Sets the camera controller's target position and completes immediately. When _unset is on,
 * Vector2.zero is passed instead of _targetPos.
 */
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_SetCameraPos : EventBase
    {
        [SerializeField]
        private Vector2 _targetPos;

        [SerializeField]
        private bool _unset;
        
        public override string WindowLabel => _unset ? "Camera - unlock" : $"Camera - set: {_targetPos.ToString()}"; 

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            // The unset case sends Vector2.zero, which is the same value a target at the origin
            // would send.
            Singleton<CameraController>.Instance.SetCameraTargetPosition(_unset ? Vector2.zero : _targetPos);
            
            CompleteEvent();
        }
    }
}
