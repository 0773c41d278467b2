/*
 * Maps UI sound kinds to audio IDs through a list filled in the inspector, which is turned into a
 * dictionary on the first lookup. GetSoundID works only in Play mode and reads the cached
 * dictionary; OnDisable drops the cache so the next lookup rebuilds it from the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Constants;

[CreateAssetMenu(fileName = "AudioUIDictionary", menuName = "Global SO/Audio UI Dictionary")]
public class AudioUIDictionarySO : ScriptableObject
{
    [Serializable]
    public enum ESoundType
    {
        None,
        GenericHit,
        ButtonSuccess,
        ButtonFail,
        GenericPopup,
        InventoryOpen,
        InventoryClose,
        CategorySwitch,
        AmuletPick,
        AmuletEquip,
        SpellPick,
        SpellEquip,
        BraveryPick,
        Annon_BraveryLvlSmall,
        Annon_BraveryLvlBig,
        SavePointOpen,
        SavePointTeleport,
        ShopOpen,
        ShopBuyAmulet,
        SpellCastFail,
        SpellReady,
        SpellBuy,
        ItemPickup,
        Annon_Doppel,
        Annon_Generic,
        WeaponSelected,
        CloseWindow,
        UpgadePicked,
        SystemMessage
    }

    [Serializable]
    public struct SoundInfo
    {
        public ESoundType Type;
        public string ID;
    }

    [SerializeField]
    private List<SoundInfo> _soundInfos;

    private Dictionary<ESoundType, string> _dictCached;
    private Dictionary<ESoundType, string> DictCached
    {
        get
        {
            // Built once from _soundInfos. If two entries share a Type, the later one wins:
            // [(ShopOpen,"a"), (ShopOpen,"b")] maps ShopOpen to "b".
            if(_dictCached == null)
            {
                _dictCached = new Dictionary<ESoundType, string>();
                for (int i = 0; i < _soundInfos.Count; i++)
                    _dictCached[_soundInfos[i].Type] = _soundInfos[i].ID;
            }

            return _dictCached;
        }
    }

    public string GetSoundID(ESoundType type)
    {
        if(!Application.isPlaying)
        {
            Debug.LogError("AudioUIDictionarySO::GetID - app not playing!");
            return null;
        }

        // The dictionary indexer throws KeyNotFoundException for any type with no entry in the
        // list, including None unless an entry was added for it.
        return DictCached[type];
    }

    private void OnDisable()
    {
        if(_dictCached != null)
        {
            _dictCached.Clear();
            _dictCached = null;
        }
    }
}
