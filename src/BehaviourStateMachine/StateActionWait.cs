/*
 * One-time wait that records its deadline when it first runs. The deadline is either a serialized
 * duration or the value of a behaviour flag, counted from that moment. The action completes on the
 * first validation after the deadline has passed. Reset zeroes both timestamps so the next run
 * starts a new wait.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionWait : StateActionBase
    {
        [SerializeField]
        protected float _duration;
        [SerializeField]
        protected bool _useFlagForDuration;
        [SerializeField]
        protected string _flagKey;

        float _startTime;
        float _endTime;

        private void Awake()
        {
            _oneTime = true;
        }

        protected override void DoAction(State parentState)
        {
            // A zero start time marks "not started", so later calls keep the deadline set on the
            // first call.
            if (_startTime == 0f)
            {
                _startTime = Time.time;
                _endTime = _startTime;
                if (_useFlagForDuration)
                {
                    BehaviourFlag flag = parentState.ParentBehaviour.GetFlag(_flagKey);
                    if (flag != null)
                    {
                        // A missing flag leaves the end time equal to the start time, so the wait
                        // ends on the first later frame. For example, a flag value of 2 read at
                        // time 10 gives an end time of 12.
                        _endTime += flag.Value;
                    }
                }
                else
                {
                    _endTime += _duration;
                }
            }
        }

        protected override void ValidateIsCompleted()
        {
            // Once completed, the action stays completed until Reset, even if _endTime changes.
            _isCompleted = _isCompleted || (Time.time > _endTime);
        }

        public override void Reset()
        {
            base.Reset();
            _startTime = 0;
            _endTime = 0f;
        }
    }
}
