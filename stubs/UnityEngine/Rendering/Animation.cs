// Stand-in for Unity's UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController and StateMachineBehaviour: parameters and the current state are kept as data; nothing animates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController()
        {
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly int _shortNameHash;
        private readonly int _fullPathHash;
        private readonly float _normalizedTime;
        private readonly float _length;

        internal AnimatorStateInfo(int shortNameHash, int fullPathHash, float normalizedTime, float length)
        {
            _shortNameHash = shortNameHash;
            _fullPathHash = fullPathHash;
            _normalizedTime = normalizedTime;
            _length = length;
        }

        public int shortNameHash => _shortNameHash;

        public int fullPathHash => _fullPathHash;

        public float normalizedTime => _normalizedTime;

        public float length => _length;

        /// <summary>
        /// Matches the state's own name or its "Layer.State" path.
        /// </summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == _fullPathHash || hash == _shortNameHash;
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        // A state without motion lasts one second.
        private const float StateLength = 1f;

        private struct StateRecord
        {
            public int ShortNameHash;
            public int FullPathHash;
            public float NormalizedTime;
        }

        [SerializeField] private RuntimeAnimatorController _runtimeAnimatorController;

        [NonSerialized] private float _speed = 1f;
        private readonly Dictionary<int, float> _parameters = new Dictionary<int, float>();
        private readonly Dictionary<int, StateRecord> _states = new Dictionary<int, StateRecord>();

        /// <summary>
        /// The CRC-32 of the name, as the engine hashes parameter and state names.
        /// </summary>
        public static int StringToHash(string name)
        {
            return unchecked((int)StandInCrc32.Compute(name));
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _runtimeAnimatorController; }
            set { _runtimeAnimatorController = value; }
        }

        public float speed
        {
            get { return _speed; }
            set { _speed = value; }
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

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            return GetParameter(id) != 0f;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            _parameters[id] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            return GetParameter(id);
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            _parameters[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            return (int)GetParameter(id);
        }

        private float GetParameter(int id)
        {
            float value;
            return _parameters.TryGetValue(id, out value) ? value : 0f;
        }

        /// <summary>
        /// Makes the named state current on the layer (-1: the first layer). A normalizedTime of
        /// negative infinity keeps the time when the state is already current, else starts at 0.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int index = layer < 0 ? 0 : layer;
            SetState(index, StringToHash(stateName), StringToHash(LayerName(index) + "." + stateName), normalizedTime);
        }

        /// <summary>
        /// The hash may be the state's own name hash or its full path hash.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            SetState(layer < 0 ? 0 : layer, stateNameHash, stateNameHash, normalizedTime);
        }

        /// <summary>
        /// Nothing blends here, so the state is switched at once.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateHashName, layer, normalizedTimeOffset);
        }

        /// <summary>
        /// The state last played on the layer; a layer never played gives an empty state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            StateRecord state;
            if (!_states.TryGetValue(layerIndex, out state))
            {
                return new AnimatorStateInfo(0, 0, 0f, 0f);
            }
            return new AnimatorStateInfo(state.ShortNameHash, state.FullPathHash, state.NormalizedTime, StateLength);
        }

        private void SetState(int layer, int shortNameHash, int fullPathHash, float normalizedTime)
        {
            StateRecord previous;
            bool hadState = _states.TryGetValue(layer, out previous);
            bool sameState = hadState && previous.ShortNameHash == shortNameHash;
            float time;
            if (float.IsNegativeInfinity(normalizedTime))
            {
                time = sameState ? previous.NormalizedTime : 0f;
            }
            else
            {
                time = normalizedTime;
            }
            _states[layer] = new StateRecord { ShortNameHash = shortNameHash, FullPathHash = fullPathHash, NormalizedTime = time };
        }

        // Layer names come from the controller asset, which does not exist here: the first layer
        // is "Base Layer", as the engine names it, the others "Layer n".
        private static string LayerName(int layer)
        {
            return layer == 0 ? "Base Layer" : "Layer " + layer;
        }
    }
}
