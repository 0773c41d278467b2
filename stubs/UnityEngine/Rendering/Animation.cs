// Stand-in for Unity's UnityEngine.Animator, AnimatorStateInfo and StateMachineBehaviour: the parameters that are set are kept as data; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> _parameters = new Dictionary<int, float>();

        /// <summary>
        /// The CRC-32 of the name, as the engine hashes parameter and state names.
        /// </summary>
        public static int StringToHash(string name)
        {
            return unchecked((int)StandInCrc32.Compute(name));
        }

        // Parameters have no controller table here: each is created when first set and reads
        // back what was last set to it (false / 0 before that). Triggers stay set until reset.

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            _parameters[id] = 1f;
        }

        public void ResetTrigger(string name)
        {
            ResetTrigger(StringToHash(name));
        }

        public void ResetTrigger(int id)
        {
            _parameters[id] = 0f;
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            _parameters[id] = value ? 1f : 0f;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            _parameters[id] = value;
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            _parameters[id] = value;
        }
    }
}
