/*
 * Compares the doppelganger creation count from the world save with _comparatorSimple or
 * _comparatorRange as _checkOperator selects, then XORs the result with _negate.
 */
using SaveSystem;
using System;
using UnityEngine;

namespace ScriptedEvents
{
    public class EventTreeQueryDoppelgangerCreationCount : EventTreeQueryBase
    {
        [SerializeField] private ECheckOperator _checkOperator;

        [SerializeField] private int _comparatorSimple;
        [SerializeField] private Vector2Int _comparatorRange;



        public override bool Validate(object payload = null)
        {
            // An operator outside the four cases leaves the result false before negation.
            bool isTrue = false;

            int currentValue = SavesHandler.ActiveSave.WorldData.DoppelgangerCreationCount;
            switch (_checkOperator)
            {
                case ECheckOperator.Equals:
                    isTrue = currentValue == _comparatorSimple;
                    break;

                case ECheckOperator.Greater:
                    isTrue = currentValue > _comparatorSimple;
                    break;

                case ECheckOperator.Less:
                    isTrue = currentValue < _comparatorSimple;
                    break;

                case ECheckOperator.InRange:
                    // Inclusive range: with (1, 3), a count of 1 or 3 passes and 4 fails.
                    isTrue = (_comparatorRange.x <= currentValue) && (currentValue <= _comparatorRange.y);
                    break;
            }

            return isTrue ^ _negate;
        }



        /// <summary>
        /// Stored by int value in serialized assets, so member order must stay fixed.
        /// </summary>
        [Serializable]
        public enum ECheckOperator
        {
            Equals,
            Less,
            Greater,
            InRange,
        }
    }

}
