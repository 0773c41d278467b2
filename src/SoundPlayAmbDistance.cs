/*
 * While the player is inside the linked PlayerTrigger, plays a random sound from _soundIDs at
 * random intervals, placed beside the audio listener. Entering sets the first play time and caches
 * the listener from the CameraController, and exiting only stops further plays.
 */
using ClockStone;
using UnityEngine;

public class SoundPlayAmbDistance : MonoBehaviour
{
    [SerializeField]
    string[]        _soundIDs;
    [SerializeField]
    Vector2         _randomDelay;
    [SerializeField]
    PlayerTrigger   _playerTrigger;

    [SerializeField]
    float _stereoAngle = 45.0f;

    [SerializeField]
    float _distanceFromCamera = 4.0f;

    bool _playerInside = false;
    float _nextSoundPlayTime = 0.0f;
    Transform _audioListener;

    void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        _playerInside = true;
        _nextSoundPlayTime = Time.time + UnityEngine.Random.Range(_randomDelay.x, _randomDelay.y);
        _audioListener = Singleton<CameraController>.Instance.AudioListener.transform;
    }

    void OnPlayerExit(PlayerTrigger trigger, PlayerController player)
    {
        _playerInside = false;
    }

    private void Awake()
    {
        _playerTrigger.OnPlayerEnter += OnPlayerEnter;
        _playerTrigger.OnPlayerExit += OnPlayerExit;
    }

    private void Update()
    {
        if (_playerInside && Time.time > _nextSoundPlayTime)
        {
            // The next time is counted from the previous scheduled time, not from now.
            _nextSoundPlayTime += UnityEngine.Random.Range(_randomDelay.x, _randomDelay.y);
            int soundIndex = UnityEngine.Random.Range(0, _soundIDs.Length);

            // The angle lies within _stereoAngle of pi. With 45 degrees it falls between 135 and
            // 225 degrees, so at the default distance of 4 the sound starts left of the listener,
            // at x between -4 and about -2.83 and y within about ±2.83.
            float angle = UnityEngine.Random.Range(Mathf.PI - _stereoAngle * Mathf.Deg2Rad, Mathf.PI + _stereoAngle * Mathf.Deg2Rad);
            Vector3 soundPos = new Vector3(
                Mathf.Cos(angle) * _distanceFromCamera,
                Mathf.Sin(angle) * _distanceFromCamera,
                0.0f);

            // Half of the time the offset is mirrored to the right side.
            if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f)
            {
                soundPos.x *= -1.0f;
            }
            AudioController.Play(_soundIDs[soundIndex], _audioListener.position + soundPos, _audioListener);
        }
    }
}
