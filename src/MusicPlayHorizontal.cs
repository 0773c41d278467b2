/*
 * Plays a sequence of music loops, advancing one step per transition. StartMusic plays the first
 * loop. TransitionToNext runs the transition at the current index: an optional transition sound, a
 * fade-out of the current loop and its extra layers, a wait, and then the next loop with its
 * additional layers started. ApplyAdditionalLayer then brings those layers in one at a time.
 * EndMusic jumps straight to the last transition entry.
 */
using ClockStone;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicPlayHorizontal : MonoBehaviour
{    
    [SerializeField] string _firstLayerID;
    [SerializeField] string _firstLayerOptionalIntro;
    [SerializeField] float _additionalLayersFadeTime = 2f;
    [Space]
    [SerializeField] TransitionProperties[] _transitions;


    public int CurrentLayer => _currentLayer;

    int _currentLayer;
    int _currentAdditionalLayer;
    AudioObject _loopObject;
    AudioObject _transitionObject;
    List<AudioObject> _additionalLayerObjects = new List<AudioObject>();
    Coroutine _transitionCoroutine;

    /// <summary>
    /// Describes one step between loops; its delays are measured in unscaled time, so changes to
    /// the time scale do not stretch them.
    /// </summary>
    [Serializable]
    public struct TransitionProperties
    {
        public string TransitionID;
        public string NextLoopID;
        /// <summary>
        /// Measured from the start of the transition, separately from the fade-out delay and
        /// duration.
        /// </summary>
        public float NextLoopStartDelayTime;
        public float PreviousLoopFadeoutDuration;
        public float PreviousLoopFadeoutDelay;
        public string[] AdditionalLayers;
    }


    public void StartMusic()
    {
        _currentLayer = 0;
        _loopObject = AudioController.Play(_firstLayerID, transform);
        if (!string.IsNullOrEmpty(_firstLayerOptionalIntro))
        {
            AudioController.Play(_firstLayerOptionalIntro, transform);
        }
    }

    public void EndMusic()
    {
        // Jumps to the final entry whatever the current index is.
        _currentLayer = _transitions.Length - 1;
        if (_transitionCoroutine != null)
        {
            Debug.LogWarning("MusicPlayHorizontal::EndMusic() - previous transition didn't end yet!");
        }
        _transitionCoroutine = StartCoroutine(CTransition(_transitions[_currentLayer]));
    }

    public void TransitionToNext()
    {
        // The earlier coroutine is not stopped and keeps running alongside the new one.
        if (_transitionCoroutine != null)
        {
            Debug.LogWarning("MusicPlayHorizontal::TransitionToNext() - previous transition didn't end yet!");
        }
        _transitionCoroutine = StartCoroutine(CTransition(_transitions[_currentLayer]));
        // Incremented after the coroutine starts, so call n uses entry n. The first call plays
        // entry 0 and leaves _currentLayer at 1.
        _currentLayer++;
    }


    public void ApplyAdditionalLayer()
    {
        // Each call takes the next layer in AdditionalLayers order and fades it in from that
        // item's configured volume.
        AudioObject audioObject = _additionalLayerObjects[_currentAdditionalLayer++];
        audioObject.volume = audioObject.audioItem.Volume;
        audioObject.FadeIn(_additionalLayersFadeTime);
    }



    IEnumerator CTransition(TransitionProperties properties)
    {
        float nextLoopPlayTime = Time.unscaledTime + properties.NextLoopStartDelayTime;
        Debug.Log("transition; time now: " + Time.unscaledTime + " -> " + nextLoopPlayTime);
        if (!string.IsNullOrEmpty(properties.TransitionID))
        {
            _transitionObject = AudioController.Play(properties.TransitionID, this.transform);
        }
        // The old loop fades while the transition sound plays.
        _loopObject.FadeOut(properties.PreviousLoopFadeoutDuration, properties.PreviousLoopFadeoutDelay);
        for (int i = 0; i < _additionalLayerObjects.Count; i++)
        {
            _additionalLayerObjects[i].FadeOut(_additionalLayersFadeTime);
        }
        // The list is cleared at once; the removed objects keep fading out on their own.
        _additionalLayerObjects.Clear();
        while (Time.unscaledTime < nextLoopPlayTime) { yield return null; }
        // With an empty NextLoopID, _loopObject still points to the faded loop.
        if (!string.IsNullOrEmpty(properties.NextLoopID))
        {
            _loopObject = AudioController.Play(properties.NextLoopID, this.transform);
        }
        for (int i = 0; i < properties.AdditionalLayers.Length; i++)
        {
            // Each layer starts now so it stays in step with the loop; ApplyAdditionalLayer later
            // sets its volume.
            AudioObject audioObject = AudioController.Play(properties.AdditionalLayers[i], this.transform, 0f, 0f, 0f);
            _additionalLayerObjects.Add(audioObject);
        }
        // Restarts ApplyAdditionalLayer at the new layer list.
        _currentAdditionalLayer = 0;
        _transitionCoroutine = null;
    }
}
