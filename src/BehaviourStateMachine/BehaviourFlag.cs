/*
 * Serializable named float flag, stored as a key and a value that starts at zero.
 */
using UnityEngine;

namespace BehaviourStateMachine
{
    [System.Serializable]
    public class BehaviourFlag
    {
        public string Key;
        public float Value;

        public BehaviourFlag(string key)
        {
            Key = key;
            Value = 0f;
        }
    }
}
