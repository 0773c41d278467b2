/*
 * Compares a saved global float flag with _value, or with _valueRange, according to _condition,
 * then XORs the result with _negate.
 */
using SaveSystem;
using UnityEngine;

namespace ScriptedEvents
{
    public class EventTreeQueryCheckFlagFloat : EventTreeQueryBase
    {
        [SerializeField] private ECondition _condition;
        [SerializeField, GlobalFlag] private string _globalKey;
        [SerializeField] private float _value;
        [SerializeField] private Vector2 _valueRange;


        public override bool Validate(object payload = null)
        {
            // A _condition outside the four cases leaves the result false before negation.
            bool result = false;

            float flagValue = 0.0f;
            float? flagValueRaw = SavesHandler.ActiveSave.GlobalFlags.GetFlagValue<float>(_globalKey);
            if (flagValueRaw != null)
            {
                flagValue = flagValueRaw.Value;
            }
            else
            {
                // A missing key only warns, and the check goes on with 0.
                Debug.LogWarning($"{nameof(EventTreeQueryCheckFlagFloat)}::{nameof(Validate)}() - could not retrieve float value by " +
                    $"key: <{_globalKey}>. Assuming value 0 (zero).");
            }


            switch (_condition)
            {
                case ECondition.Equals:
                    // Exact float equality: a flag of 0.9999 fails against a _value of 1.
                    result = flagValue == _value;
                    break;

                case ECondition.Greater:
                    result = flagValue > _value;
                    break;

                case ECondition.Lesser:
                    result = flagValue < _value;
                    break;

                case ECondition.InRange:
                    // Half-open range [x, y): with a range of (0, 5), a flag of 0 passes and 5
                    // fails.
                    result = (_valueRange.x <= flagValue) && (flagValue < _valueRange.y);
                    break;
            }

            return result ^ _negate;
        }



        public enum ECondition
        {
            Equals,
            Greater,
            Lesser,
            InRange,
        }
    }

}
