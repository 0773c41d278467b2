// Stand-in for the ClockStone Audio Toolkit's AudioController: no sound device; plays items as AudioObjects that track their state, and keeps category and global volumes.
using System;
using System.Collections.Generic;
using ClockStone;
using UnityEngine;

public class AudioController : SingletonMonoBehaviour<AudioController>
{
    private static readonly Dictionary<string, AudioItem> _items = new Dictionary<string, AudioItem>();
    private static readonly Dictionary<string, float> _categoryVolumes = new Dictionary<string, float>();
    private static readonly List<AudioObject> _liveObjects = new List<AudioObject>();
    private static float _globalVolume = 1f;
    private static AudioObject _currentMusic;

    static AudioController()
    {
        UnityEngine.StandIn.Engine.Resetting += ResetState;
    }

    private static void ResetState()
    {
        _items.Clear();
        _categoryVolumes.Clear();
        _liveObjects.Clear();
        _globalVolume = 1f;
        _currentMusic = null;
    }

    /// <summary>
    /// Items are known by name. A name met for the first time gets a default item (volume 1, no
    /// loop) that is kept, so later changes to it hold.
    /// </summary>
    public static AudioItem GetAudioItem(string audioID)
    {
        string key = audioID ?? string.Empty;
        AudioItem item;
        if (!_items.TryGetValue(key, out item))
        {
            item = new AudioItem();
            item.Name = key;
            _items[key] = item;
        }
        return item;
    }

    /// <summary>
    /// Plays without a parent, at the AudioController's position (or the origin when there is none).
    /// </summary>
    public static AudioObject Play(string audioID)
    {
        return Spawn(audioID, DefaultPosition(), null, 1f, 0f, 0f);
    }

    /// <summary>
    /// Plays at the parent's position, attached to it so it follows.
    /// </summary>
    public static AudioObject Play(string audioID, Transform parentObj)
    {
        return Play(audioID, parentObj, 1f);
    }

    public static AudioObject Play(string audioID, Transform parentObj, float volume, float delay = 0f, float startTime = 0f)
    {
        Vector3 position = parentObj != null ? parentObj.position : DefaultPosition();
        return Spawn(audioID, position, parentObj, volume, delay, startTime);
    }

    /// <summary>
    /// Plays at a world position, attached to parentObj when one is given (keeping that position).
    /// </summary>
    public static AudioObject Play(string audioID, Vector3 worldPosition, Transform parentObj = null)
    {
        return Spawn(audioID, worldPosition, parentObj, 1f, 0f, 0f);
    }

    /// <summary>
    /// Stops every playing object of that item.
    /// </summary>
    public static void Stop(string audioID)
    {
        string key = audioID ?? string.Empty;
        foreach (AudioObject audioObject in _liveObjects.ToArray())
        {
            if (audioObject.audioItem != null && audioObject.audioItem.Name == key)
            {
                audioObject.Stop();
            }
        }
    }

    /// <summary>
    /// Stops the current music, then plays this item as the music.
    /// </summary>
    public static AudioObject PlayMusic(string audioID)
    {
        StopMusic();
        _currentMusic = Spawn(audioID, DefaultPosition(), null, 1f, 0f, 0f);
        return _currentMusic;
    }

    public static void StopMusic()
    {
        if (_currentMusic != null)
        {
            _currentMusic.Stop();
        }
        _currentMusic = null;
    }

    public static void PauseMusic(float fadeOut = 0f)
    {
        if (_currentMusic != null)
        {
            _currentMusic.Pause(fadeOut);
        }
    }

    public static void UnpauseMusic(float fadeIn = 0f)
    {
        if (_currentMusic != null)
        {
            _currentMusic.Unpause(fadeIn);
        }
    }

    /// <summary>
    /// True while the current music is paused or fading out towards a pause.
    /// </summary>
    public static bool IsMusicPaused()
    {
        return _currentMusic != null && _currentMusic.IsPaused();
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        _categoryVolumes[name ?? string.Empty] = volume;
    }

    public static void SetGlobalVolume(float volume)
    {
        _globalVolume = volume;
    }

    public static float GetGlobalVolume()
    {
        return _globalVolume;
    }

    internal static void StandInRegister(AudioObject audioObject)
    {
        if (!_liveObjects.Contains(audioObject))
        {
            _liveObjects.Add(audioObject);
        }
    }

    internal static void StandInUnregister(AudioObject audioObject)
    {
        _liveObjects.Remove(audioObject);
        if (ReferenceEquals(_currentMusic, audioObject))
        {
            _currentMusic = null;
        }
    }

    private static Vector3 DefaultPosition()
    {
        AudioController controller = Instance;
        return controller != null ? controller.transform.position : Vector3.zero;
    }

    private static AudioObject Spawn(string audioID, Vector3 position, Transform parent, float volume, float delay, float startTime)
    {
        AudioItem item = GetAudioItem(audioID);
        GameObject gameObject = new GameObject("AudioObject:" + item.Name);
        gameObject.transform.position = position;
        if (parent != null)
        {
            gameObject.transform.SetParent(parent, true);
        }
        gameObject.AddComponent<AudioSource>();
        AudioObject audioObject = gameObject.AddComponent<AudioObject>();
        audioObject.StandInStart(item, volume, delay, startTime);
        return audioObject;
    }
}
