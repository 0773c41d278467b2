/*
 * Starts a sound on this object when the audio listener comes within _distanceFromListener and
 * stops it when the listener leaves, checking only about every half second. Range is tested by the
 * virtual GetIsListenerInRange, and _listenerInRange, _audioListener and _sound are protected so
 * subclasses can read them. The sound is started or stopped only when the in-range state changes.
 */
using ClockStone;
using UnityEngine;

public class SoundPlayLoop : MonoBehaviour
{
    [SerializeField]
    string _soundID;

    [SerializeField]
    protected float _distanceFromListener = 6.0f;

    const float k_checkIterval = 0.5f;
    const float k_checkItervalRandom = 0.1f;
    float _checkInterval = k_checkIterval;
    float _nextCheckTime = 0.0f;

    protected bool _listenerInRange;
    protected Transform _audioListener;
    protected AudioObject _sound;

    protected virtual bool GetIsListenerInRange()
    {
        // Vector2 distance ignores z, so only the x-y offset counts.
        return Vector2.Distance(_audioListener.position, transform.position) < _distanceFromListener;
    }

    private void OnEnable()
    {
        // Randomising the interval by up to 0.1 s lets instances enabled together drift apart
        // instead of all checking on the same frames.
        _checkInterval += UnityEngine.Random.Range(-k_checkItervalRandom, k_checkItervalRandom);
    }

    protected virtual void Update()
    {
        if (Time.time > _nextCheckTime)
        {
            _nextCheckTime += _checkInterval;

            bool isListenerInRange = false;

            if (_audioListener == null)
            {
                // The listener is fetched lazily on the first check that finds none cached.
                _audioListener = Singleton<CameraController>.Instance.AudioListener.transform;
            }

            if (_audioListener != null)
            {
                isListenerInRange = GetIsListenerInRange();
            }

            if (isListenerInRange != _listenerInRange)
            {
                _listenerInRange = isListenerInRange;

                if (_listenerInRange)
                {
                    _sound = AudioController.Play(_soundID, transform);
                }
                else
                {
                    if (_sound != null && _sound.IsPlaying())
                    {
                        _sound.Stop();
                    }
                    _sound = null;
                }
            }
        }
    }
}
