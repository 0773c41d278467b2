/*
 * Each time TimedUpdate runs, orders the unit to attack the player target's current position. The
 * action counts as complete only after one of those attack commands raises OnSuccess. Each command
 * uses either animation index -1 or the configured custom index, together with a freshly rolled
 * no-flip decision. Reset clears the success flag so the action can run again.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionAttack : StateActionInterval
    {
        [SerializeField]
        private float _chanceToFlip = 1f;
        [SerializeField]
        private bool _customAttackAnimation = false;
        [SerializeField]
        private int _customAttackIndex = 0;
        [SerializeField]
        private bool _doNotFlip;

        private bool _commandSuccedeed = false;

        protected override void TimedUpdate(State parentState)
        {
            base.TimedUpdate(parentState);

            // With no target, no command is issued and the success flag stays unchanged, so the
            // action remains incomplete.
            if (parentState.ParentBehaviour.PlayerTargetUnit == null)
            {
                return;
            }

            Vector2 playerPos = parentState.ParentBehaviour.PlayerTargetUnit.transform.position;

            UnitCommandAttack unitComamnd = null;
            if (!_customAttackAnimation)
            {
                unitComamnd = new UnitCommandAttack(parentState.Unit, playerPos, -1, CalculateShouldNotFlip());
            }
            else
            {
                unitComamnd = new UnitCommandAttack(parentState.Unit, playerPos, _customAttackIndex, CalculateShouldNotFlip());
            }
            unitComamnd.OnSuccess += OnCommandSuccess;
            parentState.Unit.SetCommand(unitComamnd);
        }

        protected override void ValidateIsCompleted()
        {
            _isCompleted = _commandSuccedeed;
        }

        public override void Reset()
        {
            base.Reset();
            _commandSuccedeed = false;
        }

        void OnCommandSuccess()
        {
            _commandSuccedeed = true;
        }

        bool CalculateShouldNotFlip()
        {
            // Random.Range over floats includes both ends. With _chanceToFlip 1, only a roll of
            // exactly 1 forbids flipping. With 0.3, about 70% of rolls reach 0.3 or more and
            // forbid it. _doNotFlip forbids flipping whatever the roll.
            return _doNotFlip || Random.Range(0f, 1f) >= _chanceToFlip;
        }
    }
}
