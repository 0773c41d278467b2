/*
 * One-time action that sends the unit a command enabling or disabling flying toward the player,
 * according to _enable.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionSetFlyToPlayer : StateActionBase
    {
        [SerializeField]
        private bool _enable;

        private void Awake()
        {
            // _oneTime is set here rather than in the inspector.
            _oneTime = true;
        }

        protected override void DoAction(State parentState)
        {
            UnitCommandSetFlyToPlayer unitComamnd = new UnitCommandSetFlyToPlayer(parentState.Unit, _enable);
            parentState.Unit.SetCommand(unitComamnd);
        }
    }
}
