using UnityEngine;

namespace BehaviourStateMachine
{
    /// <summary>
    /// Base class for State Actions.
    /// Implement DoAction to define the action to do during the state this action is in.
    /// </summary>
    public class StateActionBase : ScriptableObjectNestable
    {
        [SerializeField] protected bool _oneTime = false;

        protected bool _isCompleted = false;

        public bool IsCompleted
        {
            get => _isCompleted;
        }

        public void OnUpdate(State parentState)
        {
            // With _oneTime set, the action runs once and is then skipped until Reset clears
            // _isCompleted; without it, it runs every update.
            if (!_oneTime || _oneTime && !_isCompleted)
            {
                DoAction(parentState);
                ValidateIsCompleted();
            }
        }

        public virtual void Reset()
        {
            _isCompleted = false;
        }

        protected virtual void DoAction(State parentState)
        {

        }

        /// <summary>
        /// Default treats any single run as completion; override to complete only when the action's
        /// own goal is met.
        /// </summary>
        protected virtual void ValidateIsCompleted()
        {
            _isCompleted = true;
        }
    }
}
