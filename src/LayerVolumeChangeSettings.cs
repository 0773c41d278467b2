using UnityEngine;

/// <summary>
/// One music layer of a LayeredMusicController: its clip and how it waits and fades in and out, in
/// seconds.
/// </summary>
[System.Serializable]
public class LayerVolumeChangeSettings
{
    public AudioClip Clip;
    public float DelayBeforeFadeIn;
    public float DelayBeforeFadeOut;
    public float FadeInDuration;
    public float FadeOutDuration;
}
