/*
 * Keeps a TextMeshPro text's sprite asset matched to the current input platform, so inline sprite
 * tags draw that platform's glyphs. The asset is swapped on enable and on every platform change
 * reported while enabled. When a Localize component is on the same object, each finished
 * localization wraps every sprite tag in a size tag.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

namespace MoonscarsUI
{
    public class TextSpritesPlatformSpecific : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _text;

        private Localize _localize;

        private void UpdateAsset()
        {
            Constants.EPlatform platform = Singleton<InputPlatformSpecificController>.Instance.CurrentPlatform;
            var newAsset = AssetDatabaseSO.Instance.KeysUI.GetSpriteAsset(platform);
            _text.spriteAsset = newAsset;
            UpdateKeyNameText(platform);
        }

        private void UpdateKeyNameText(Constants.EPlatform currentPlatform)
        {
            _text.GetComponentInChildren<TMP_SubMeshUI>();
        }

        private void OnPlatformInputChanged(Constants.EPlatform obj)
        {
            UpdateAsset();
        }

        /// <summary>
        /// Wraps each sprite tag in a size tag: "Press &lt;sprite name=a&gt;" becomes "Press
        /// &lt;size=13.3&gt;&lt;sprite name=a&gt;&lt;/size&gt;". The closing tag is inserted first
        /// so Index still points at the tag start. The search then resumes from the pre-insert end.
        /// That position still lies past the shifted tag start, because a sprite tag is longer than
        /// the 11-character opening insert.
        /// </summary>
        private void OnLocalizeEvent()
        {
            string Text = _text.text;
            if (Text.Contains("<sprite name="))
            {
                int Index = 0;
                Index = Text.IndexOf("<sprite name=", Index);
                while (Index >= 0)
                {
                    int end = Text.IndexOf(">", Index);
                    Text = Text.Insert(end + 1, "</size>");
                    Text = Text.Insert(Index, "<size=13.3>");
                    Index = Text.IndexOf("<sprite name=", end);
                }
                _text.text = Text;
            } 
        }

        private void Awake()
        {
            // The listener lives from Awake to OnDestroy, so it also fires while the object is
            // disabled.
            _localize = GetComponent<Localize>();
            if (_localize != null)
            {
                _localize.LocalizeEventOver.AddListener(OnLocalizeEvent);
            }
        }

        private void OnDestroy()
        {
            if (_localize != null)
            {
                _localize.LocalizeEventOver.RemoveListener(OnLocalizeEvent);
            }
        }

        private void OnEnable()
        {
            UpdateAsset();
            Singleton<InputPlatformSpecificController>.Instance.OnInputPlatformChangedAction += OnPlatformInputChanged;
        }

        private void OnDisable()
        {
            Singleton<InputPlatformSpecificController>.Instance.OnInputPlatformChangedAction -= OnPlatformInputChanged;
        }

    }
}
