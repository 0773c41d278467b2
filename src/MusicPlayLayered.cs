/*
 * Starts every layer together on enable so they share a timeline, muting those not in the default
 * set. Layers are later switched by fading. Each layer's target volume is recorded at start, so
 * EnableLayer and DisableLayer restore that level before fading. Every 30 seconds, Update copies
 * layer 0's playback position to the other layers to correct drift.
 */
using ClockStone;
using UnityEngine;

public class MusicPlayLayered : MonoBehaviour
{
    [SerializeField] string[] _layers;
    // Fade time when enabling layer
    [SerializeField] float[] _fadeInTime;
    // Fade time when disabling layer
    [SerializeField] float[] _fadeOutTime;
    // Layers to mark as default to start
    [SerializeField] int[] _layersDefaultToStart;


    AudioObject[] _layerAudioObjects;
    float[] _targetVolumes;
    float _nextSyncTime;
    const float _syncInterval = 30f;


    /// <summary>
    /// Copies the caller's array. It takes effect only at the next OnEnable, where the layers are
    /// started.
    /// </summary>
    public void SetStartingLayers(int[] layers)
    {
        _layersDefaultToStart = new int[layers.Length];
        for (int i = 0; i < layers.Length; i++)
        {
            _layersDefaultToStart[i] = layers[i];
        }
    }


    public void EnableLayer(int layer)
    {
        // Only the upper bound is checked; _fadeInTime and _fadeOutTime need at least as many
        // entries as _layers.
        if (layer >= _layers.Length)
        {
            return;
        }
        // A layer muted in OnEnable has volume 0, so the recorded volume is restored before
        // FadeIn.
        _layerAudioObjects[layer].volume = _targetVolumes[layer];
        _layerAudioObjects[layer].FadeIn(_fadeInTime[layer]);
    }

    public void DisableLayer(int layer)
    {
        if (layer >= _layers.Length)
        {
            return;
        }
        _layerAudioObjects[layer].volume = _targetVolumes[layer];
        _layerAudioObjects[layer].FadeOut(_fadeOutTime[layer]);
    }


    void OnEnable()
    {
        _nextSyncTime = Time.time + _syncInterval;
        _layerAudioObjects = new AudioObject[_layers.Length];
        _targetVolumes = new float[_layers.Length];
        for (int i = 0; i < _layerAudioObjects.Length; i++)
        {
            bool layerStartsAtBegin = false; // start with volume 0 only if not default to start
            for (int j = 0; j < _layersDefaultToStart.Length && !layerStartsAtBegin; j++)
            {
                if (i == _layersDefaultToStart[j])
                {
                    layerStartsAtBegin = true;
                }
            }
            _layerAudioObjects[i] = AudioController.Play(_layers[i], transform);
            // Keeps faded-out layers alive, so EnableLayer can bring them back.
            _layerAudioObjects[i].stopAfterFadeOut = false;
            // Read before the volume is set to 0 below.
            _targetVolumes[i] = _layerAudioObjects[i].volumeTotalWithoutFade;
            if (!layerStartsAtBegin)
            {
                _layerAudioObjects[i].volume = 0f;
            }
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < _layerAudioObjects.Length; i++)
        {
            _layerAudioObjects[i].Stop();
        }
        _layerAudioObjects = null;
        _targetVolumes = null;
    }

    void Update()
    {
        if (Time.time > _nextSyncTime)
        {
            // Adding the interval, rather than resetting from now, keeps syncs on a fixed 30 s
            // grid.
            _nextSyncTime += _syncInterval;

            // Layer 0 is the reference clock for all the other layers.
            float audioTime = _layerAudioObjects[0].primaryAudioSource.time;

            for (int i = 1; i < _layerAudioObjects.Length; i++)
            {
                _layerAudioObjects[i].primaryAudioSource.time = audioTime;
            }
        }
    }
}
