/*
 * An action that runs TimedUpdate at most once per interval and counts as completed after its
 * first run.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
	public class StateActionInterval : StateActionBase
	{
		[SerializeField]
		protected float _interval = 0.5f;
        protected float _lastTimestamp;
		protected override void DoAction(State parentState)
		{
			// Example: interval 0.5 and a last run at 12.0 mean the next run happens on the first
			// call at or after 12.5.
			if (Time.time >= _lastTimestamp + _interval)
			{
				_lastTimestamp = Time.time;
				TimedUpdate(parentState);
			}
		}

		public override void Reset()
		{
			base.Reset();
			// Zero lets the next call run as soon as Time.time reaches the interval.
			_lastTimestamp = 0;
		}
		protected virtual void TimedUpdate(State parentState)
		{
		}

		protected override void ValidateIsCompleted()
		{
			// A positive time stamp means TimedUpdate has run since the last reset.
			_isCompleted = _lastTimestamp > 0;
		}
	}
}
