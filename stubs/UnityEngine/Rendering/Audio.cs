// Stand-in for Unity's UnityEngine.AudioSource, AudioClip and AudioListener: settings and the playback position kept as data; nothing is heard.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private float _pitch = 1f;
        [SerializeField] private bool _loop;

        // The playback position belongs to this object only; a copy starts at 0.
        [NonSerialized] private float _time;

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        /// <summary>
        /// 0 to 1, as the engine clamps it.
        /// </summary>
        public float volume
        {
            get { return _volume; }
            set { _volume = Math.Max(0f, Math.Min(1f, value)); }
        }

        public float pitch
        {
            get { return _pitch; }
            set { _pitch = value; }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        /// <summary>
        /// The playback position in seconds as last set (time does not run on its own here).
        /// </summary>
        public float time
        {
            get { return _time; }
            set { _time = value; }
        }

        /// <summary>
        /// Starts from the beginning.
        /// </summary>
        public void Play()
        {
            _time = 0f;
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
