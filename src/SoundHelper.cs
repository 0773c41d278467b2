/*
 * Plays layered sound collections for a unit, chosen by ESoundType, and ties some of them to
 * animation phases of a UnitAnimatorController. Awake subscribes OnAnimationPhaseChanged, which
 * starts linked collections when a phase begins and stops the sounds stored for that phase when it
 * ends. Collections marked PhaseLinkStopOnly are started only by the PlaySoundLayer methods, but
 * they are still stored under their phase so that the phase's end stops them. The plain PlaySound
 * methods play a single ID with no tracking.
 */
using ClockStone;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundHelper : MonoBehaviour
{
    [Serializable]
    public enum ESoundType
    {
        Attack0,
        Attack1,
        Attack2,
        Hurt,
        Death,
        Footstep,
        StunLoop,

        Custom00, Custom01, Custom02,
        Idle, Running,
        Custom03, Custom04, Custom05, Custom06, Custom07,
        Custom08, Custom09, Custom10, Custom11, Custom12,
        Custom13, Custom14, Custom15, Custom16, Custom17,
        Custom18, Custom19, Custom20, GildedArmorExplode,
    }

    [Serializable]
    public struct SoundCollection
    {
        public ESoundType   SoundType;
        public string[]     LayerIDs;

        /// <summary>
        /// NONE means the collection is not linked to any phase.
        /// </summary>
        public EAnimationPhase AnimationPhaseLink;
        public bool PhaseLinkStopOnly;
    }

    [SerializeField]
    private SoundCollection[] _soundCollection;

    [SerializeField]
    private UnitAnimatorController _animatorController;

    /// <summary>
    /// Holds, per phase, the sounds to stop when that phase ends. A new entry for a phase replaces
    /// the old array, whose sounds are then no longer stopped here.
    /// </summary>
    Dictionary<EAnimationPhase, AudioObject[]> _activeSounds = new Dictionary<EAnimationPhase, AudioObject[]>();

    public void PlaySoundLayerThisPosition(ESoundType SoundType)
    {
        for (int a = 0; a < _soundCollection.Length; a++)
        {
            SoundCollection soundCol = _soundCollection[a];

            // Only the first collection of the requested type is played, because the return below
            // skips any later ones.
            if (soundCol.SoundType != SoundType)
                continue;

            AudioObject[] audioObjects = new AudioObject[soundCol.LayerIDs.Length];
            for (int b = 0; b < soundCol.LayerIDs.Length; b++)
            {
                // Each layer plays at a snapshot of this object's world position.
                audioObjects[b] = AudioController.Play(soundCol.LayerIDs[b], transform.position);
            }

            if (soundCol.PhaseLinkStopOnly && soundCol.AnimationPhaseLink != EAnimationPhase.NONE)
            {
                _activeSounds[soundCol.AnimationPhaseLink] = audioObjects;
            }

            return;
        }
    }

    public void PlaySoundLayerThisTransform(ESoundType SoundType)
    {
        for (int a = 0; a < _soundCollection.Length; a++)
        {
            SoundCollection soundCol = _soundCollection[a];

            if (soundCol.SoundType != SoundType)
                continue;

            AudioObject[] audioObjects = new AudioObject[soundCol.LayerIDs.Length];
            for (int b = 0; b < soundCol.LayerIDs.Length; b++)
            {
                // Passes this transform itself rather than a fixed position.
                audioObjects[b] = AudioController.Play(soundCol.LayerIDs[b], transform);
            }

            if (soundCol.PhaseLinkStopOnly && soundCol.AnimationPhaseLink != EAnimationPhase.NONE)
            {
                _activeSounds[soundCol.AnimationPhaseLink] = audioObjects;
            }

            return;
        }
    }

    public void PlaySound(string soundID)
    {
        AudioController.Play(soundID);
    }

    public void PlaySoundThisPosition(string soundID)
    {
        AudioController.Play(soundID, transform.position);
    }

    public void PlaySoundThisTransform(string soundID)
    {
        AudioController.Play(soundID, transform);
    }

    void OnAnimationPhaseChanged(EAnimationPhase phase, bool newState)
    {
        if (newState)
        {
            for (int a = 0; a < _soundCollection.Length; a++)
            {
                // Stop-only collections are skipped here because only the PlaySoundLayer methods
                // start them.
                if (_soundCollection[a].PhaseLinkStopOnly)
                    continue;

                if (_soundCollection[a].AnimationPhaseLink == EAnimationPhase.NONE)
                    continue;

                if (_soundCollection[a].AnimationPhaseLink != phase)
                    continue;

                SoundCollection soundCol = _soundCollection[a];
                AudioObject[] audioObjects = new AudioObject[soundCol.LayerIDs.Length];
                for (int b = 0; b < soundCol.LayerIDs.Length; b++)
                {
                    audioObjects[b] = AudioController.Play(soundCol.LayerIDs[b], transform);
                }
                // If several collections link to the same phase, each one overwrites this entry,
                // so only the last one's sounds are stopped when the phase ends.
                _activeSounds[phase] = audioObjects;
            }
        }
        else
        {
            AudioObject[] audioObjects = null;
            if (_activeSounds.TryGetValue(phase, out audioObjects))
            {
                for (int a = 0; a < audioObjects.Length; a++)
                {
                    if (audioObjects[a] != null)
                    {
                        audioObjects[a].Stop();
                    }
                }
                // Removing the entry keeps a later phase end from stopping the same sounds again.
                _activeSounds.Remove(phase);
            }
        }
    }

    private void Awake()
    {
        if (_animatorController != null)
        {
            _animatorController.OnPhaseStateChangedAction += OnAnimationPhaseChanged;
        }
    }
}
