// Stand-in for Unity's UnityEngine.AudioSource, AudioClip and AudioListener: playback state and settings kept as data; nothing is heard.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] private int _samples;
        [SerializeField] private int _channels;
        [SerializeField] private int _frequency;

        private AudioClip()
        {
        }

        /// <summary>
        /// A silent clip of the given length in samples at the given rate.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples < 0)
            {
                throw new ArgumentException("Length of created clip must be at least 0 samples", nameof(lengthSamples));
            }
            if (channels <= 0)
            {
                throw new ArgumentException("Number of channels in created clip must be greater than 0", nameof(channels));
            }
            if (frequency <= 0)
            {
                throw new ArgumentException("Frequency in created clip must be greater than 0", nameof(frequency));
            }
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip._samples = lengthSamples;
            clip._channels = channels;
            clip._frequency = frequency;
            return clip;
        }

        /// <summary>
        /// Seconds: samples over frequency.
        /// </summary>
        public float length => _frequency > 0 ? (float)_samples / _frequency : 0f;

        public int samples => _samples;

        public int channels => _channels;

        public int frequency => _frequency;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private float _pitch = 1f;
        [SerializeField] private bool _loop;

        // Playback state belongs to this object only; a copy starts stopped.
        [NonSerialized] private float _time;
        [NonSerialized] private bool _playing;
        [NonSerialized] private bool _paused;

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
        /// True after Play with a clip, until Stop or Pause.
        /// </summary>
        public bool isPlaying => _playing && !_paused && _clip != null;

        /// <summary>
        /// Starts from the beginning, or resumes where a Pause left off.
        /// </summary>
        public void Play()
        {
            if (!_playing || !_paused)
            {
                _time = 0f;
            }
            _playing = true;
            _paused = false;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _time = 0f;
        }

        public void Pause()
        {
            if (_playing)
            {
                _paused = true;
            }
        }

        /// <summary>
        /// A one-shot plays beside the clip and changes nothing that can be read back.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
            }
        }
    }

    public sealed class AudioListener : Behaviour
    {
        private static float s_volume = 1f;
        private static bool s_pause;

        static AudioListener()
        {
            Engine.Resetting += () =>
            {
                s_volume = 1f;
                s_pause = false;
            };
        }

        public static float volume
        {
            get { return s_volume; }
            set { s_volume = value; }
        }

        public static bool pause
        {
            get { return s_pause; }
            set { s_pause = value; }
        }
    }
}
