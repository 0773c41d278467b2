/*
 * Looks up an audio ID for each dialogue grunt kind from a list filled in the inspector, cached as
 * a dictionary built on first use. GetSoundID logs and returns null outside Play mode, and returns
 * null for a kind with no entry. OnDisable drops the cache so it is rebuilt on the next lookup.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Global SO/Dialogue Grunts", fileName = "DialogueGrunts")]
public class DialogueGruntsSO : ScriptableObject
{
    public enum EGruntType
    {
        None,
        AdelinkaHappy,
        AdelinkaSad,
        Chokran,
        EtalagHappy,
        EtalagSad,
        Gargoyle,
        Horpyna,
        Ion,
        Karina,
        KindWoman,
        KingDrahan,
        Laios,
        Sculptor,
        StrayClayborn,
        Wanda,
        Yadwiga,
        Doppelganger,
        Vitold,
        TheVoice
    }

    [System.Serializable]
    public class GruntTypeIdPair
    {
        public EGruntType GruntType;
        public string AudioID;
    }

    [SerializeField] private List<GruntTypeIdPair> _gruntInfos;

    private Dictionary<EGruntType, string> _cachedInfo;
    private Dictionary<EGruntType, string> CachedInfo
    {
        get {
            if(_cachedInfo == null) {
                _cachedInfo = new Dictionary<EGruntType, string>();
                // Duplicate GruntType entries overwrite each other, so the last one in _gruntInfos
                // decides the ID.
                for(int i = 0; i < _gruntInfos.Count; ++i)
                    _cachedInfo[_gruntInfos[i].GruntType] = _gruntInfos[i].AudioID;
            }
            return _cachedInfo;
        }
    }

    public string GetSoundID(EGruntType grunt)
    {
        if(!Application.isPlaying)
        {
            Debug.LogError("DialogueGruntsSO::GetSoundID() - app not playing! requested grunt: " + grunt.ToString());
            return null;
        }

        // TryGetValue yields null for an unmapped grunt such as None, instead of throwing.
        if(!CachedInfo.TryGetValue(grunt, out string result))
            return null;

        return result;
    }

    private void OnDisable()
    {
        if(_cachedInfo != null) {
            _cachedInfo.Clear();
            _cachedInfo = null;
        }
    }
}
