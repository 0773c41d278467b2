/*
 * Starts music and an optional ambience sound when the player enters the linked trigger, and stops
 * them on exit or when the object is destroyed. A flag records whether the player is inside, so a
 * repeated enter or exit is logged as an error and does not start duplicate sounds.
 */
using ClockStone;
using UnityEngine;

public class MusicPlayArea : MonoBehaviour
{
    [SerializeField] string _soundID;
    [SerializeField] string _ambienceSoundID;
    [SerializeField] PlayerTrigger _playerTrigger;


    bool _playerInside;
    AudioObject _audioObject;
    AudioObject _ambienceAudioObject;

    private void OnPlayerEnter(PlayerTrigger trigger, PlayerController player)
    {
        if (!_playerInside)
        {
            _playerInside = true;
            // Either ID may be empty, in which case that sound is skipped. Music goes through
            // PlayMusic and ambience through Play.
            if (!string.IsNullOrEmpty(_soundID))
            {
                _audioObject = AudioController.PlayMusic(_soundID);
            }
            if (!string.IsNullOrEmpty(_ambienceSoundID))
            {
                _ambienceAudioObject = AudioController.Play(_ambienceSoundID);
            }

        }
        else
        {
            Debug.LogError("MusicPlayerArea::OnPlayerEnter() -- _playerInside is already true!");
        }
    }

    private void OnPlayerExit(PlayerTrigger trigger, PlayerController player)
    {
        if (_playerInside)
        {
            _playerInside = false;
            // The music handle is stopped and cleared only while it is playing; otherwise the old
            // reference stays until the next enter replaces it. Ambience is stopped whatever its
            // state.
            if (_audioObject != null && _audioObject.IsPlaying())
            {
                _audioObject.Stop();
                _audioObject = null;
            }

            if (_ambienceAudioObject != null)
            {
                _ambienceAudioObject.Stop();
                _ambienceAudioObject = null;
            }
        }
        else
        {
            Debug.LogError("MusicPlayerArea::OnPlayerExit() -- _playerInside is already false!");
        }
    }

    private void Awake()
    {
        // These are C# event subscriptions made in Awake and removed in OnDestroy, so they stay
        // attached while the component is disabled.
        _playerTrigger.OnPlayerEnter += OnPlayerEnter;
        _playerTrigger.OnPlayerExit += OnPlayerExit;
    }

    void OnDestroy()
    {
        // Destroying the area stops any sounds still playing, whether or not the player is inside.
        if (_audioObject != null && _audioObject.IsPlaying())
        {
            _audioObject.Stop();
            _audioObject = null;
        }
        if (_ambienceAudioObject != null && _ambienceAudioObject.IsPlaying())
        {
            _ambienceAudioObject.Stop();
            _ambienceAudioObject = null;
        }

        _playerTrigger.OnPlayerEnter -= OnPlayerEnter;
        _playerTrigger.OnPlayerExit -= OnPlayerExit;
    }
}
