// Stand-in for the ClockStone Audio Toolkit's AudioObject: one playing sound on its own GameObject; nothing is heard, but playing, pausing, fades, volume, pitch and stopping are tracked.
using System;
using UnityEngine;

namespace ClockStone
{
    public class AudioObject : MonoBehaviour
    {
        /// <summary>
        /// There are no clips, so every item's clip lasts this many seconds.
        /// </summary>
        internal const float StandInClipLength = 1f;

        private enum State
        {
            Playing,
            Paused,
            Stopped,
        }

        private enum FadeEnd
        {
            None,
            StopIfWanted,
            Pause,
        }

        /// <summary>
        /// When true, an object faded out with FadeOut stops once the fade ends; when false it
        /// keeps playing, silent.
        /// </summary>
        public bool stopAfterFadeOut = true;

        private AudioItem _audioItem;
        private AudioSource _source;
        private State _state = State.Stopped;
        private float _volume = 1f;
        private float _pitch = 1f;
        private float _delayLeft;

        // The fade factor (0..1) multiplies the volume; a fade moves it over time.
        private float _fade = 1f;
        private bool _fading;
        private float _fadeFrom;
        private float _fadeTo;
        private float _fadeLength;
        private float _fadeElapsed;
        private float _fadeDelayLeft;
        private FadeEnd _fadeEnd;

        public AudioItem audioItem
        {
            get { return _audioItem; }
        }

        public AudioSource primaryAudioSource
        {
            get { return _source; }
        }

        /// <summary>
        /// The object's own volume, without fade, category and global volume.
        /// </summary>
        public float volume
        {
            get { return _volume; }
            set
            {
                _volume = value;
                ApplyVolume();
            }
        }

        /// <summary>
        /// The volume with the global volume applied, but not the fade.
        /// </summary>
        public float volumeTotalWithoutFade
        {
            get { return _volume * AudioController.GetGlobalVolume(); }
        }

        public float pitch
        {
            get { return _pitch; }
            set
            {
                _pitch = value;
                if (_source != null)
                {
                    _source.pitch = value;
                }
            }
        }

        /// <summary>
        /// The pitch factor that shifts a sound by this many semitones.
        /// </summary>
        public static float TransformPitch(float semitones)
        {
            return (float)Math.Pow(2.0, semitones / 12.0);
        }

        public bool IsPlaying()
        {
            return _state == State.Playing;
        }

        /// <summary>
        /// True when paused, or while fading out towards a pause.
        /// </summary>
        public bool IsPaused()
        {
            return _state == State.Paused || (_state == State.Playing && _fading && _fadeEnd == FadeEnd.Pause);
        }

        /// <summary>
        /// Stops at once; the object is then destroyed.
        /// </summary>
        public void Stop()
        {
            if (_state == State.Stopped)
            {
                return;
            }
            _state = State.Stopped;
            _fading = false;
            AudioController.StandInUnregister(this);
            if (this != null)
            {
                Destroy(gameObject);
            }
        }

        public void Pause(float fadeOutTime = 0f)
        {
            if (_state != State.Playing)
            {
                return;
            }
            StartFade(_fade, 0f, fadeOutTime, 0f, FadeEnd.Pause);
        }

        public void Unpause(float fadeInTime = 0f)
        {
            if (_state == State.Stopped)
            {
                return;
            }
            bool wasPausing = _state == State.Playing && _fading && _fadeEnd == FadeEnd.Pause;
            if (_state != State.Paused && !wasPausing)
            {
                return;
            }
            _state = State.Playing;
            _fading = false;
            if (fadeInTime > 0f)
            {
                StartFade(wasPausing ? _fade : 0f, 1f, fadeInTime, 0f, FadeEnd.None);
            }
            else
            {
                _fade = 1f;
                ApplyVolume();
            }
        }

        /// <summary>
        /// Fades from silence to the full volume.
        /// </summary>
        public void FadeIn(float fadeInTime)
        {
            if (_state == State.Stopped)
            {
                return;
            }
            StartFade(0f, 1f, fadeInTime, 0f, FadeEnd.None);
        }

        /// <summary>
        /// After startToFadeTime, fades from the current level to silence; at the end the object
        /// stops if stopAfterFadeOut is set.
        /// </summary>
        public void FadeOut(float fadeOutLength, float startToFadeTime = 0f)
        {
            if (_state == State.Stopped)
            {
                return;
            }
            StartFade(_fade, 0f, fadeOutLength, startToFadeTime, FadeEnd.StopIfWanted);
        }

        /// <summary>
        /// Restarts this object from the beginning with another item.
        /// </summary>
        public void PlayNow(string audioID)
        {
            if (_state == State.Stopped)
            {
                Debug.LogWarning("AudioObject.PlayNow: the object was already stopped");
                return;
            }
            StandInStart(AudioController.GetAudioItem(audioID), 1f, 0f, 0f);
        }

        internal void StandInStart(AudioItem item, float playVolume, float delay, float startTime)
        {
            _audioItem = item;
            if (_source == null)
            {
                _source = GetComponent<AudioSource>();
                if (_source == null)
                {
                    _source = gameObject.AddComponent<AudioSource>();
                }
            }
            gameObject.name = "AudioObject:" + item.Name;
            _state = State.Playing;
            _volume = item.Volume * playVolume;
            _pitch = 1f;
            _source.pitch = 1f;
            _source.loop = item.Loop != AudioItem.LoopMode.DoNotLoop;
            _delayLeft = Math.Max(0f, delay);
            _fade = 1f;
            _fading = false;
            _source.time = Math.Max(0f, startTime);
            ApplyVolume();
            AudioController.StandInRegister(this);
            if (item.Loop == AudioItem.LoopMode.DoNotLoop && _source.time >= StandInClipLength)
            {
                Stop();
            }
        }

        private void StartFade(float from, float to, float length, float delay, FadeEnd end)
        {
            _fadeFrom = from;
            _fadeTo = to;
            _fadeLength = Math.Max(0f, length);
            _fadeElapsed = 0f;
            _fadeDelayLeft = Math.Max(0f, delay);
            _fadeEnd = end;
            _fading = true;
            if (_fadeDelayLeft <= 0f)
            {
                _fade = from;
                if (_fadeLength <= 0f)
                {
                    FinishFade();
                    return;
                }
            }
            ApplyVolume();
        }

        private void UpdateFade(float dt)
        {
            if (!_fading)
            {
                return;
            }
            if (_fadeDelayLeft > 0f)
            {
                _fadeDelayLeft -= dt;
                if (_fadeDelayLeft > 0f)
                {
                    return;
                }
                // The fade starts from the level reached when the delay ends.
                dt = -_fadeDelayLeft;
                _fadeDelayLeft = 0f;
                _fadeFrom = _fade;
            }
            _fadeElapsed += dt;
            if (_fadeLength <= 0f || _fadeElapsed >= _fadeLength)
            {
                FinishFade();
                return;
            }
            _fade = _fadeFrom + (_fadeTo - _fadeFrom) * (_fadeElapsed / _fadeLength);
            ApplyVolume();
        }

        private void FinishFade()
        {
            _fading = false;
            _fade = _fadeTo;
            ApplyVolume();
            switch (_fadeEnd)
            {
                case FadeEnd.StopIfWanted:
                    if (stopAfterFadeOut)
                    {
                        Stop();
                    }
                    break;
                case FadeEnd.Pause:
                    _state = State.Paused;
                    break;
            }
        }

        private void ApplyVolume()
        {
            if (_source != null)
            {
                _source.volume = volumeTotalWithoutFade * _fade;
            }
        }

        private void Update()
        {
            if (_state != State.Playing)
            {
                return;
            }
            float dt = Time.unscaledDeltaTime;
            UpdateFade(dt);
            if (_state != State.Playing)
            {
                return;
            }
            if (_delayLeft > 0f)
            {
                _delayLeft -= dt;
                if (_delayLeft > 0f)
                {
                    return;
                }
                dt = -_delayLeft;
                _delayLeft = 0f;
            }
            ApplyVolume();
            // The playback position lives in the AudioSource, so setting its time seeks.
            float position = Math.Max(0f, _source.time + dt * _pitch);
            if (position >= StandInClipLength)
            {
                if (_audioItem.Loop == AudioItem.LoopMode.DoNotLoop)
                {
                    _source.time = StandInClipLength;
                    Stop();
                    return;
                }
                position %= StandInClipLength;
            }
            _source.time = position;
        }

        private void OnDestroy()
        {
            // Destroyed with its parent, or by the scene that held it.
            _state = State.Stopped;
            _fading = false;
            AudioController.StandInUnregister(this);
        }
    }
}
