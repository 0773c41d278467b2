// Stand-in for Unity's UnityEngine.Playables.PlayableDirector: a timeline clock that runs in game time while playing and raises stopped when stopped or when it passes its duration.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1,
    }

    public class PlayableDirector : Behaviour
    {
        [SerializeField] private double _duration;

        // Playback state belongs to this object only; a copy starts stopped.
        [NonSerialized] private double _time;
        [NonSerialized] private bool _playing;
        [NonSerialized] private bool _started;

        public event Action<PlayableDirector> stopped;

        /// <summary>
        /// The timeline's length in seconds. There are no timeline assets here, so whoever builds
        /// the director sets it.
        /// </summary>
        public double duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public double time
        {
            get { return _time; }
            set { _time = value; }
        }

        public PlayState state => _playing ? PlayState.Playing : PlayState.Paused;

        public void Play()
        {
            _playing = true;
            _started = true;
        }

        /// <summary>
        /// Ends playback, rewinds to 0 and raises stopped if it had been started.
        /// </summary>
        public void Stop()
        {
            bool wasStarted = _started;
            _playing = false;
            _started = false;
            _time = 0;
            if (wasStarted)
            {
                stopped?.Invoke(this);
            }
        }

        private void Update()
        {
            if (!_playing)
            {
                return;
            }
            _time += Time.deltaTime;
            if (_time >= _duration)
            {
                Stop();
            }
        }
    }
}
