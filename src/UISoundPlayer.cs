/*
 * Plays a UI sound looked up by type, returning null for None or when no AudioController instance
 * exists.
 */
using ClockStone;
using UnityEngine;

static class UISoundPlayer
{
    public static AudioObject PlayUISound(AudioUIDictionarySO.ESoundType type)
    {
        if (type == AudioUIDictionarySO.ESoundType.None)
            return null;

        if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
            return AudioController.Play(AssetDatabaseSO.Instance.AudioUIDictionary.GetSoundID(type));
        return null;
    }
}
