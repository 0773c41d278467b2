/*
 * Shows the glyph for one configured key on the current input platform and redraws it when the
 * platform changes. UpdateImage picks the normal or highlighted sprite from the KeysUI asset, then
 * asks UpdateKeyNameText whether the bound control should appear as text. If so, the image becomes
 * a sliced blank key, and an added layout group and size fitter stretch it around the label.
 * Otherwise those components are removed and the sprite is shown at native size. AnimateHighlight
 * briefly shows the highlighted sprite, nudged down, then reverts. Awake must run before any
 * UpdateImage call because it caches the rect transform and both positions.
 */
using I2.Loc;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class KeyImagePlatformSpecific : MonoBehaviour
    {
        [SerializeField]
        private Image _image;

        [SerializeField]
        private KeysUISO.EKey _key;

        [SerializeField]
        private KeysUISO.EKey _keyHighlight;

        /// <summary>
        /// When empty, every binding of the action is considered. When set, only composite parts
        /// whose name equals it are considered.
        /// </summary>
        [SerializeField]
        private string _compositeBindingName = string.Empty;

        private Coroutine _highlightCoroutine;
        private RectTransform _rectTransform;
        private Vector2 _initialPos;
        private Vector2 _highlightPos;
        /// <summary>
        /// Added to the y position for the highlight: an initial position of (0, 10) gives a
        /// highlight position of (0, 9).
        /// </summary>
        private const float _highlightPositionDrop = -1f;

        private TextMeshProUGUI _keyNameText = null;

        /// <summary>
        /// Restarts the animation, so calls in quick succession extend the highlight instead of
        /// running two coroutines that would revert each other.
        /// </summary>
        public void AnimateHighlight(float duration = 0.15f)
        {
            if (_highlightCoroutine != null)
            {
                StopCoroutine(_highlightCoroutine);
            }
            _highlightCoroutine = StartCoroutine(CHighlightAnimation(duration));
        }

        public void UpdateImage(bool highlighted = false)
        {
            Constants.EPlatform platform = Singleton<InputPlatformSpecificController>.Instance.CurrentPlatform;
            var newSprite = AssetDatabaseSO.Instance.KeysUI.GetSprite(highlighted ? _keyHighlight : _key, platform);
            // The position is set before the label check, so it follows the highlight in both
            // branches.
            _rectTransform.anchoredPosition = highlighted ? _highlightPos : _initialPos;

            Sprite customSprite = null;

            // True means the key is drawn as text. False leaves customSprite set only when a
            // sprite override was found.
            if (UpdateKeyNameText(platform, out customSprite))
            {
                HorizontalLayoutGroup horizontalLayoutGroup = gameObject.GetComponent<HorizontalLayoutGroup>();
                if (horizontalLayoutGroup == null)
                {
                    horizontalLayoutGroup = gameObject.AddComponent<HorizontalLayoutGroup>();
                }
                // Four units of padding on each side. The fitter then sets the width to the
                // label's preferred width plus 8.
                horizontalLayoutGroup.padding.left = horizontalLayoutGroup.padding.right = 4;

                ContentSizeFitter contentSizeFitter = gameObject.GetComponent<ContentSizeFitter>();
                if (contentSizeFitter == null)
                {
                    contentSizeFitter = gameObject.AddComponent<ContentSizeFitter>();
                }
                contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;

                _image.sprite = AssetDatabaseSO.Instance.KeysUI.KeyBoardEmpty;
                // Native size is applied before switching to Sliced, so the height stays native
                // while the fitter drives the width.
                _image.SetNativeSize();
                _image.type = Image.Type.Sliced;
            }
            else
            {
                // An override replaces the normal and highlighted sprite alike, so with an
                // override a highlight changes only the position.
                if (customSprite != null)
                {
                    newSprite = customSprite;
                }

                HorizontalLayoutGroup horizontalLayoutGroup = gameObject.GetComponent<HorizontalLayoutGroup>();
                if (horizontalLayoutGroup != null)
                {
                    // Destroy takes effect at the end of the frame, so these components still
                    // exist for the rest of this frame.
                    Destroy(horizontalLayoutGroup);
                }

                ContentSizeFitter contentSizeFitter = gameObject.GetComponent<ContentSizeFitter>();
                if (contentSizeFitter != null)
                {
                    Destroy(contentSizeFitter);
                }

                _image.sprite = newSprite;
                _image.type = Image.Type.Simple;
                _image.SetNativeSize();
            }
        }

        /// <summary>
        /// Returns true with the label text filled in. Returns false when the key has no action
        /// reference for the platform or a matching binding has a sprite override. In both false
        /// cases the label object is destroyed, and the next call creates it again.
        /// </summary>
        private bool UpdateKeyNameText(Constants.EPlatform currentPlatform, out Sprite customSprite)
        {
            customSprite = null;

            if (_keyNameText == null)
            {
                _keyNameText = Instantiate(AssetDatabaseSO.Instance.KeyHintNameText, transform);
                (_keyNameText.transform as RectTransform).anchoredPosition = Vector2.zero;
            }

            var action = AssetDatabaseSO.Instance.KeysUI.GetInputActionReference(_key, currentPlatform);
            if (action == null)
            {
                Destroy(_keyNameText.gameObject);
                _keyNameText = null;
                return false;
            }

            var bindings = action.bindings;
            string keyLabel = String.Empty;
            int foundIndex = -1;
            // The loop does not break. The label comes from the last matching binding, but an
            // override on any matching binding returns at once.
            for (int i = 0; i < bindings.Count; i++)
            {
                string currentPath = bindings[i].effectivePath;

                if (string.IsNullOrEmpty(_compositeBindingName))
                {
                    customSprite = AssetDatabaseSO.Instance.KeysUI.GetSpriteOverride(currentPath);
                    if (customSprite != null)
                    {
                        Destroy(_keyNameText.gameObject);
                        _keyNameText = null;
                        return false;
                    }

                    // The label is the last path segment, upper-cased: "<Keyboard>/leftShift"
                    // gives "LEFTSHIFT". If no binding matches, the label stays empty and the
                    // method still returns true.
                    keyLabel = currentPath.Substring(currentPath.LastIndexOf("/") + 1).ToUpper();
                    foundIndex = i;
                }
                else
                {
                    if (bindings[i].isPartOfComposite)
                    {
                        if (bindings[i].name == _compositeBindingName)
                        {
                            customSprite = AssetDatabaseSO.Instance.KeysUI.GetSpriteOverride(currentPath);
                            if (customSprite != null)
                            {
                                Destroy(_keyNameText.gameObject);
                                _keyNameText = null;
                                return false;
                            }
                            // Same rule as above, limited to composite parts with the configured
                            // name.
                            keyLabel = currentPath.Substring(currentPath.LastIndexOf("/") + 1).ToUpper();
                            foundIndex = i;
                        }
                    }
                }
            }

            _keyNameText.text = keyLabel;

            // If no binding matched a composite name, foundIndex stays -1 and nothing is
            // logged.
            if (foundIndex >= 0)
                Debug.Log($"<color=white>(KEY)</color> - {bindings[foundIndex].effectivePath} - {InputControlPath.ToHumanReadableString(bindings[foundIndex].effectivePath)}");
            return true;
        }

        private IEnumerator CHighlightAnimation(float duration)
        {
            UpdateImage(true);
            // Real time is used, so the highlight ends even while the game's time scale is zero.
            yield return new WaitForSecondsRealtime(duration);
            UpdateImage();
            _highlightCoroutine = null;
        }
        private void Instance_OnPlatformInputchanged(Constants.EPlatform obj)
        {
            UpdateImage();
        }

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _highlightPos = _initialPos = _rectTransform.anchoredPosition;
            _highlightPos.y += _highlightPositionDrop;
        }

        private void OnEnable()
        {
            // Redrawing on enable picks up any platform change made while the object was disabled.
            // The subscription lasts until OnDisable.
            UpdateImage();
            Singleton<InputPlatformSpecificController>.Instance.OnInputPlatformChangedAction += Instance_OnPlatformInputchanged;
        }

        private void OnDisable()
        {
            Singleton<InputPlatformSpecificController>.Instance.OnInputPlatformChangedAction -= Instance_OnPlatformInputchanged;
        }
    }
}
