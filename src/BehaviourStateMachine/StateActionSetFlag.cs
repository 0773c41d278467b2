/*
 * Each time TimedUpdate runs, writes a float into the behaviour flag named _key. The value is a
 * fixed number, a random value between the two range ends, the current game time, or the flag's
 * current value plus _valueFixed.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    public class StateActionSetFlag : StateActionInterval
    {
        [SerializeField]
        private string _key;
        [SerializeField]
        private EFlagSetType _setType;
        [SerializeField]
        private float _valueFixed;
        [SerializeField]
        private Vector2 _valueRange;

        protected override void TimedUpdate(State parentState)
        {
            base.TimedUpdate(parentState);

            float value = 0f;
            // Any set type not listed below leaves value at 0.
            switch (_setType)
            {
                case EFlagSetType.FixedValue:
                    value = _valueFixed;
                    break;
                case EFlagSetType.RandomRange:
                    // Both ends of the float range can be returned.
                    value = Random.Range(_valueRange.x, _valueRange.y);
                    break;
                case EFlagSetType.TimeNow:
                    value = Time.time;
                    break;
                // A missing flag is treated as 0. For example, a flag at 3 with _valueFixed 2
                // becomes 5, and a missing flag becomes 2.
                case EFlagSetType.AddDelta:
                    BehaviourFlag flag = parentState.ParentBehaviour.GetFlag(_key);
                    if (flag != null)
                    {
                        value = flag.Value;
                    }
                    value += _valueFixed;
                    break;
            }

            parentState.ParentBehaviour.SetFlag(_key, value);
        }

        [System.Serializable]
        public enum EFlagSetType
        {
            FixedValue, RandomRange, TimeNow, AddDelta
        }
    }
}
