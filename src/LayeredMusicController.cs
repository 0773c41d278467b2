/*
 * Plays several music layers in sync on parallel AudioSources: layer 0 is the calm bed, and layers
 * 1 and 2 are combat layers. It listens to how many enemies are engaged with the player and, on
 * steps between 0, 1 and 2, schedules per-layer fades. For each fade, a wait coroutine applies the
 * configured delay and then a fade coroutine ramps the source volume. Each layer has at most one
 * wait and one fade tracked at a time; starting a new one stops the previous.
 */
using System.Collections;
using UnityEngine;

public class LayeredMusicController : MonoBehaviour
{
    [SerializeField] AudioSource[] _audioSources;
    [SerializeField] LayerVolumeChangeSettings[] _layerSettings;

    /// <summary>
    /// Both arrays are sized for three layers, so layer indices must be 0 to 2.
    /// </summary>
    Coroutine[] _waitCoroutines = new Coroutine[3];
    Coroutine[] _fadeCoroutines = new Coroutine[3];

    /// <summary>
    /// The combat layer (1 or 2) used when exactly one enemy is engaged.
    /// </summary>
    int _activeLayerThreatLevelOne = 1;

    int _nrEnemiesEngaged;

	/// <summary>
	/// All clips start together so the layers share one timeline; after this, only their volumes
	/// change.
	/// </summary>
	public void StartMusicOldCastle()
	{
		for(int i = 0; i < _layerSettings.Length; i++)
		{
			_audioSources[i].clip = _layerSettings[i].Clip;
			_audioSources[i].Play();
		}

		FadeInLayer(0); //Layer 0 is peaceful
	}
    
	public void FadeInLayerWait(int layer)
    {
        // Replacing a pending wait cancels it. For example, calling FadeOutLayerWait(1) and then
        // FadeInLayerWait(1) within the delay runs only the fade-in.
        if(_waitCoroutines[layer] != null)
        { 
            StopCoroutine(_waitCoroutines[layer]);
        }

        _waitCoroutines[layer] = StartCoroutine(LayerWaitBeforeFade(layer, _layerSettings[layer].DelayBeforeFadeIn, ()=>
        {
            FadeInLayer(layer);
        }
        ));
    }

    public void FadeOutLayerWait(int layer)
    {
        if (_waitCoroutines[layer] != null)
        {
            StopCoroutine(_waitCoroutines[layer]);
        }

        _waitCoroutines[layer] = StartCoroutine(LayerWaitBeforeFade(layer, _layerSettings[layer].DelayBeforeFadeOut, () =>
        {
            FadeOutLayer(layer);
        }
        ));
    }

    public void FadeInLayer(int layer)
    {
        if (_fadeCoroutines[layer] != null)
        {
            StopCoroutine(_fadeCoroutines[layer]);
        }
        _fadeCoroutines[layer] = StartCoroutine(LayerVolumeFade(layer, 1.0f, _layerSettings[layer].FadeInDuration));
    }

    public void FadeOutLayer(int layer)
    {
        if(_fadeCoroutines[layer] != null)
        {
            StopCoroutine(_fadeCoroutines[layer]);
        }
        _fadeCoroutines[layer] = StartCoroutine(LayerVolumeFade(layer, 0.0f, _layerSettings[layer].FadeOutDuration));
    }

    #region Private Methods
    /// <summary>
    /// A delay of zero or less still waits one frame.
    /// </summary>
    IEnumerator LayerWaitBeforeFade(int layer, float duration, System.Action OnWaitComplete)
    {
        if (duration > 0.0f)
        {
            yield return new WaitForSeconds(duration);
        }
        else
        {
            yield return null;
        }

        // The slot is cleared before the callback runs, so the callback can schedule a new wait
        // for the same layer.
        _waitCoroutines[layer] = null;
        OnWaitComplete?.Invoke();
    }

    /// <summary>
    /// Fades linearly against Time.time, starting from the source's current volume, so an
    /// interrupted fade carries on from wherever it stopped. With a duration of 0 the loop is
    /// skipped and the volume jumps straight to the target.
    /// </summary>
    IEnumerator LayerVolumeFade(int layer, float targetVolume, float duration)
    {
        float startTime = Time.time;
        float endtime = startTime + duration;

        float startValue = _audioSources[layer].volume;

        while (Time.time < endtime)
        {
            // Fading from 0.4 to 1 over 2 s, at 0.5 s t is 0.25 and the volume is 0.55.
            float t = Mathf.InverseLerp(startTime, endtime, Time.time);
            _audioSources[layer].volume = Mathf.Lerp(startValue, targetVolume, t);

            yield return null;
        }

        _audioSources[layer].volume = targetVolume;

        _fadeCoroutines[layer] = null;
    }

    /// <summary>
    /// Only the steps 0→1, 1→0, 1→2 and 2→1 change layers. Any other change, such as 0→2, still
    /// updates the stored count.
    /// </summary>
    void OnUnitCountEngagedWithPlayer(int nr)
    {
        if(_nrEnemiesEngaged == 0 && nr == 1)
        {
            // The integer overload of Random.Range excludes its upper bound, so this picks 1 or 2.
            _activeLayerThreatLevelOne = Random.Range(1, 3);
            FadeInLayerWait(_activeLayerThreatLevelOne);
        }
        else if(_nrEnemiesEngaged == 1 && nr == 0)
        {
            FadeOutLayerWait(_activeLayerThreatLevelOne);
        }
        else if(_nrEnemiesEngaged == 1 && nr == 2)
        {
            // Adds whichever combat layer is not the single-enemy layer.
            FadeInLayerWait(_activeLayerThreatLevelOne == 1 ? 2 : 1);
        }
        else if(_nrEnemiesEngaged == 2 && nr == 1)
        {
            // Rerolls the single-enemy layer and fades out the other one, so the layer left
            // playing matches the new choice.
            _activeLayerThreatLevelOne = Random.Range(1, 3);
            FadeOutLayerWait(_activeLayerThreatLevelOne == 1 ? 2 : 1);
        }

        _nrEnemiesEngaged = nr;
    }
    #endregion //Private Methods

    void Start()
    {
        Singleton<UnitsHandler>.Instance.OnUnitsEngagedWithPlayerCountChanged += OnUnitCountEngagedWithPlayer;
        StartMusicOldCastle();
    }

    void OnDestroy()
    {
        // The coroutines are stopped as well, so no delayed fade fires after destruction.
        Singleton<UnitsHandler>.Instance.OnUnitsEngagedWithPlayerCountChanged -= OnUnitCountEngagedWithPlayer;

        for (int i = 0; i < _fadeCoroutines.Length; i++)
        {
            if(_fadeCoroutines[i]!= null)
            {
                StopCoroutine(_fadeCoroutines[i]);
            }
        }
        for (int i = 0; i < _waitCoroutines.Length; i++)
        {
            if (_waitCoroutines[i] != null)
            {
                StopCoroutine(_waitCoroutines[i]);
            }
        }
    }
}
