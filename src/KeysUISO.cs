/*
 * Maps abstract input keys to per-platform button sprites, TextMeshPro sprite assets and input
 * actions. Every lookup scans a serialized array or list for the first match. Input-action and
 * sprite-override results are memoized in dictionaries, misses included as null, so a missing
 * entry is not searched again. Actions are resolved by id against the live player actions asset,
 * and cached actions stay until ClearInputActionCache is called.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

[CreateAssetMenu(fileName = "Keys UI", menuName = "Global SO/Keys UI")]
public class KeysUISO : ScriptableObject
{
    /// <summary>
    /// Unity stores enum fields as their integer value, so inserting or reordering members changes
    /// what saved assets point to.
    /// </summary>
    [System.Serializable]
    public enum EKey
    {
        None,
        moveDpad,
        moveStick,
        useUpDpad,
        useUpStick,
        cameraControls,
        atk2,
        atk1,
        dash,
        jump,
        spell1,
        spell2,
        heal,
        parry,
        inventory,
        map,
        uiLB,
        uiLBhighlight,
        uiRB,
        uiRBhighlight,
        uiLT,
        uiLThighlight,
        uiRT,
        uiRThighlight,
        uiSubmit,
        uiCancel,
        uiMove,
        moveDownDpad,
        uiAlternate,
        moveVertical
    }

    [System.Serializable]
    public struct KeyInfo
    {
        public EKey Key;
        public Sprite SpriteXbox;
        public Sprite SpritePC;
        public Sprite SpriteSwitch;
        public Sprite SpritePS4;
        public InputActionReference ActionReferenceKeyboard;
        public InputActionReference ActionReferenceXbox;
        public InputActionReference ActionReferenceSwitch;
        public InputActionReference ActionReferencePS;
    }

    [System.Serializable]
    public struct KeyNameSprite
    {
        public string Name;
        public Sprite Sprite;
    }

    /// <summary>
    /// Used as the action cache key; default struct equality compares both Key and Platform.
    /// </summary>
    [System.Serializable]
    public struct KeyPlatformPair
    {
        public EKey Key;
        public Constants.EPlatform Platform;
    }

    [System.Serializable]
    public struct SpriteAssetInfo
    {
        public Constants.EPlatform Platform;
        public TMP_SpriteAsset SpriteAsset;
    }

    [SerializeField] private List<KeyInfo> _keyInfos;
    /// <summary>
    /// Holds GetSpriteOverride results by name, null for names with no override; nothing in this
    /// class clears it.
    /// </summary>
    private Dictionary<string, Sprite> _spriteOverridesDictionary = new Dictionary<string, Sprite>();
    [SerializeField] private SpriteAssetInfo[] _spriteAssetInfos;
    [SerializeField] private Sprite _keyboardEmpty;
    [SerializeField] private KeyNameSprite[] _spriteOverrides;
    [SerializeField] private Sprite _ps4InventorySprite;
    [SerializeField] private Sprite _ps5InventorySprite;
    /// <summary>
    /// Holds resolved actions per key and platform, null for misses, until ClearInputActionCache
    /// empties it.
    /// </summary>
    private Dictionary<KeyPlatformPair, InputAction> _actionByKeyCache = new Dictionary<KeyPlatformPair, InputAction>();

    public Sprite KeyBoardEmpty { get { return _keyboardEmpty; } }

    /// <summary>
    /// Not cached: scans _keyInfos each call and returns the first entry with this key, or null if
    /// none has it.
    /// </summary>
    public Sprite GetSprite(EKey key, Constants.EPlatform platform)
    {
        for (int i = 0; i < _keyInfos.Count; i++)
        {
            if (key == _keyInfos[i].Key)
            {
                switch (platform)
                {
                    case Constants.EPlatform.xBox:
                        return _keyInfos[i].SpriteXbox;
                    case Constants.EPlatform.PC:
                        return _keyInfos[i].SpritePC;
                    case Constants.EPlatform.Switch:
                        return _keyInfos[i].SpriteSwitch;
                    case Constants.EPlatform.PS4:
                        return _keyInfos[i].SpritePS4;
                    // Any platform without its own sprite field falls back to the Xbox sprite.
                    default:
                        return _keyInfos[i].SpriteXbox;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the sprite asset of the first entry for this platform, or null if the platform is
    /// not listed.
    /// </summary>
    public TMP_SpriteAsset GetSpriteAsset(Constants.EPlatform platform)
    {
        for (int i = 0; i < _spriteAssetInfos.Length; i++)
        {
            if (_spriteAssetInfos[i].Platform == platform)
            {
                return _spriteAssetInfos[i].SpriteAsset;
            }
        }
        return null;
    }

    /// <summary>
    /// Forces the next GetInputActionReference calls to resolve again against the current
    /// PlayerActionsAssetInstance.
    /// </summary>
    public void ClearInputActionCache()
    {
        _actionByKeyCache.Clear();
    }

    public InputAction GetInputActionReference(EKey key, Constants.EPlatform platform)
    {
        KeyPlatformPair keyPlatformPair = new KeyPlatformPair()
        {
            Key = key,
            Platform = platform
        };
        InputAction cachedAction = null;
        // A cached null is returned as well, so a known miss is not resolved again until the cache
        // is cleared.
        if (_actionByKeyCache.TryGetValue(keyPlatformPair, out cachedAction))
        {
            return cachedAction;
        }

        for (int i = 0; i < _keyInfos.Count; i++)
        {
            if (key == _keyInfos[i].Key)
            {
                InputActionReference actionReference = null;

                // PC uses the keyboard reference and PS4 the PS one; any other platform leaves the
                // reference null, which is cached as a miss.
                switch (platform)
                {
                    case Constants.EPlatform.PC:
                        actionReference = _keyInfos[i].ActionReferenceKeyboard;
                        break;
                    case Constants.EPlatform.xBox:
                        actionReference = _keyInfos[i].ActionReferenceXbox;
                        break;
                    case Constants.EPlatform.Switch:
                        actionReference = _keyInfos[i].ActionReferenceSwitch;
                        break;
                    case Constants.EPlatform.PS4:
                        actionReference = _keyInfos[i].ActionReferencePS;
                        break;
                    default:
                        break;
                }

                // An entry with no reference assigned for this platform is cached as null.
                if (actionReference == null)
                {
                    _actionByKeyCache[keyPlatformPair] = null;
                    return null;
                }

                // The reference points at an action in its own asset; looking its id up in the
                // instance asset returns the matching action from that instance, and whatever
                // comes back, null included, is cached.
                PlayerActionsAsset playerInput = PlayerInputNewUniversal.Instance.PlayerActionsAssetInstance;
                InputAction sourceAction = actionReference.action;
                InputAction instanceAction = playerInput.FindAction(sourceAction.id.ToString(), false);

                _actionByKeyCache[keyPlatformPair] = instanceAction;

                return instanceAction;
            }
        }

        // The key has no entry in _keyInfos.
        _actionByKeyCache[keyPlatformPair] = null;
        return null;
    }

    /// <summary>
    /// Name matching is ordinal and case-sensitive; a null keyName makes the dictionary lookup
    /// throw ArgumentNullException.
    /// </summary>
    public Sprite GetSpriteOverride(string keyName)
    {
        Sprite cachedSprite = null;
        if (_spriteOverridesDictionary.TryGetValue(keyName, out cachedSprite))
        {
            return cachedSprite;
        }

        for (int i = 0; i < _spriteOverrides.Length; i++)
        {
            if (_spriteOverrides[i].Name == keyName)
            {
                cachedSprite = _spriteOverrides[i].Sprite;
                _spriteOverridesDictionary[keyName] = cachedSprite;
                return cachedSprite;
            }
        }

        _spriteOverridesDictionary[keyName] = null;
        return null;
    }

    private void Awake()
    {
    }
}
