/*
 * Makes the unit roam horizontally around the position it had on its first update. Each trip goes
 * to a random x within _roamRadius of that start. Either trips alternate right and left, or the
 * offset is drawn from the whole range. A new trip starts only after the previous one has ended,
 * by success or abort, and _roamInterval seconds have passed. Nothing happens while the parent
 * behaviour sets OverrideDoNotPatrol. Reset forgets the start point, so the next run patrols
 * around wherever the unit is then.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionPatrol : StateActionInterval
    {
        [SerializeField]
        private float _roamRadius = 1f;
        [SerializeField]
        private float _roamInterval = 3f;
        [SerializeField]
        private bool _forceOpposingSides = true;

        private UnitController _unit;
        private Vector2 _startingPos = Vector2.zero;
        private float _moveStopTimestamp = 0f;
        private bool _moving = false;
        private int _lastDirection = 1;

        protected override void TimedUpdate(State parentState)
        {
            base.TimedUpdate(parentState);

            if (parentState.ParentBehaviour.OverrideDoNotPatrol)
                return;

            // Vector2.zero serves as the "start not yet captured" marker, so the first update
            // records the unit and its position and begins moving at once.
            if (_startingPos == Vector2.zero)
            {
                _unit = parentState.Unit;
                _startingPos = _unit.transform.position;

                Move();
            }
            else
            {
                // For example, a trip ending at time 10 with interval 3 lets the next trip start
                // on the first update after time 13.
                if (_moving == false && Time.time > _moveStopTimestamp + _roamInterval)
                {
                    Move();
                }
            }
        }

        private void Move()
        {
            _moving = true;

            Vector3 targetPos = _startingPos;
            if (_forceOpposingSides)
            {
                // With radius 2, successive targets might sit at +1.4, then -0.6, then +1.9 from
                // the start, because the direction flips after every trip. The y value stays at
                // the start's height.
                targetPos.x += Random.Range(0f, _roamRadius) * _lastDirection;
                _lastDirection *= -1;
            }
            else
            {
                targetPos.x += Random.Range(-_roamRadius, _roamRadius);
            }


            // Draws a yellow arrow at the target in the scene view, lasting one roam interval.
            Debug.DrawRay(targetPos, Vector3.up, Color.yellow, _roamInterval);
            Debug.DrawRay(targetPos, new Vector2(-0.15f, 0.25f), Color.yellow, _roamInterval);
            Debug.DrawRay(targetPos, new Vector2(0.15f, 0.25f), Color.yellow, _roamInterval);

            UnitCommandMoveTo unitComamnd = new UnitCommandMoveTo(_unit, targetPos, UnitPawn.EMovementAvailabilityCheckType.WallAndFalls, true);
            unitComamnd.OnSuccess += OnMoveCompleted;
            // An aborted move also ends the trip and restarts the wait timer, so the next trip can
            // still be scheduled.
            unitComamnd.OnAbort += OnMoveCompleted;
            _unit.SetCommand(unitComamnd);
        }

        void OnMoveCompleted()
        {
            _moving = false;
            _moveStopTimestamp = Time.time;
        }

        public override void Reset()
        {
            base.Reset();
            _startingPos = Vector2.zero;
            _moving = false;
            _moveStopTimestamp = 0f;
        }
    }
}
