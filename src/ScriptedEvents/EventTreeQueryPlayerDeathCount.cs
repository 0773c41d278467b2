/*
 * Counts player deaths from the world save, taking the clone count, the original count or their
 * sum as _checkSource selects. It compares that number with _comparatorSimple or _comparatorRange
 * according to _checkOperator, then XORs the result with _negate.
 */
using SaveSystem;
using System;
using UnityEngine;

namespace ScriptedEvents
{
    public class EventTreeQueryPlayerDeathCount : EventTreeQueryBase
    {
        [SerializeField] private ECheckSource _checkSource;
        [SerializeField] private ECheckOperator _checkOperator;

        [SerializeField] private int _comparatorSimple;
        [SerializeField] private Vector2Int _comparatorRange;



        public override bool Validate(object payload = null)
        {
            bool isTrue = false;

            // Stays 0 if _checkSource is outside the three cases.
            int targetValue = 0;
            WorldData worldData = SavesHandler.ActiveSave.WorldData;
            switch (_checkSource)
            {
                case ECheckSource.Both:
                    // Both adds the two counts, so 3 clone deaths and 2 original deaths give 5.
                    targetValue = worldData.DeathCountClone + worldData.DeathCountOriginal;
                    break;

                case ECheckSource.Clone:
                    targetValue = worldData.DeathCountClone;
                    break;

                case ECheckSource.Original:
                    targetValue = worldData.DeathCountOriginal;
                    break;
            }


            // An operator outside the four cases leaves the result false before negation.
            switch (_checkOperator)
            {
                case ECheckOperator.Equals:
                    isTrue = targetValue == _comparatorSimple;
                    break;

                case ECheckOperator.Greater:
                    isTrue = targetValue > _comparatorSimple;
                    break;

                case ECheckOperator.Less:
                    isTrue = targetValue < _comparatorSimple;
                    break;

                case ECheckOperator.InRange:
                    // Inclusive at both ends: with a range of (5, 5), only exactly 5 deaths pass.
                    isTrue = (_comparatorRange.x <= targetValue) && 
                             (targetValue <= _comparatorRange.y);
                    break;
            }

            return isTrue ^ _negate;
        }



        /// <summary>
        /// Both enums are stored as ints in serialized assets, so reordering their members changes
        /// existing data.
        /// </summary>
        [Serializable]
        public enum ECheckOperator
        {
            Equals,
            Less,
            Greater,
            InRange,
        }

        [Serializable]
        public enum ECheckSource
        {
            Original,
            Clone,
            Both,
        }
    }

}
