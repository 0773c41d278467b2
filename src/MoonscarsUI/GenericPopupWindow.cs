/*
 * Runs a modal popup with a localized header and body, offering either a single OK action or an
 * OK/Cancel pair. ShowSimple and ShowYesNo store the callbacks and the mode, call Show, then fill
 * the texts. When passed null, they fall back to the texts captured from the prefab in Awake.
 * Enabling the view locks player controls, hooks Cancel for two-choice popups, moves selection to
 * the OK button and raises a count shared by every instance; disabling undoes these steps and
 * drops the callbacks. OK fires on click or on hold completion, as set in the inspector.
 */
using System;
using System.Collections;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class GenericPopupWindow : UIView
    {
        [System.Serializable]
        public enum EPlayerTriggerListenType
        {
            /// <summary>
            /// OK fires when the button raises OnHoldCompleted.
            /// </summary>
            OnHoldPerformed,
            /// <summary>
            /// OK fires on the button's ordinary onClick.
            /// </summary>
            OnAction
        }

        [Header("SFX")]
        [SerializeField] private AudioUIDictionarySO.ESoundType _openSound = AudioUIDictionarySO.ESoundType.GenericPopup;
        [SerializeField] private AudioUIDictionarySO.ESoundType _okSound = AudioUIDictionarySO.ESoundType.ButtonSuccess;
        [SerializeField] private AudioUIDictionarySO.ESoundType _returnSound = AudioUIDictionarySO.ESoundType.CloseWindow;

        [Header("Generic Popup Window")]
        [SerializeField] private TextMeshProUGUI _headerText = null;
        [SerializeField] private TextMeshProUGUI _bodyText = null;
        [SerializeField] private ButtonExpanded _okButton = null;
        [SerializeField] private GameObject _backHint = null;
        /// <summary>
        /// Read once in Awake, and OnDestroy unhooks by the same value, so it must not change while
        /// the object lives.
        /// </summary>
        [SerializeField] private EPlayerTriggerListenType _triggerListenType;

        /// <summary>
        /// Both callbacks are cleared on every disable, so each showing needs its callbacks passed
        /// in again.
        /// </summary>
        private Action _onOkCallback;
        private Action _onNoCallback;

        /// <summary>
        /// OnEnable and OnDisable read this to decide whether to hook OnNoButton to the cancel
        /// input, which is why the Show methods set it before calling Show.
        /// </summary>
        private bool _doubleChoice;

        /// <summary>
        /// Static, so the count spans every popup instance, subclasses included: +1 in OnEnable, -1
        /// in OnDisable.
        /// </summary>
        private static int _activeCount;

        /// <summary>
        /// Captured in Awake and used whenever a Show call passes null for the header or the
        /// content.
        /// </summary>
        private string _defaultHeaderText;
        private string _defaultBodyText;


        public static bool IsAnyActive => _activeCount > 0;
        public string HeaderText => _headerText.text;
        public string BodyText => _bodyText.text;

        /// <summary>
        /// Two-choice popup: OK runs onOkCallback and the cancel input runs onNoCallback, and
        /// either may be null. The back hint is shown because cancel is live; OnDisable turns it
        /// off again.
        /// </summary>
        public void ShowYesNo(string header, string content, Action onOkCallback, Action onNoCallback)
        {
            this._onOkCallback = onOkCallback;
            this._onNoCallback = onNoCallback;
            _doubleChoice = true;
            if (_backHint != null) _backHint.SetActive(true);
            Show();
            
            string bodyContent = content != null
                ? Extensions.ToLocalized(content)
                : Extensions.ToLocalized(_defaultBodyText);

            //Custom hack expand sprite name within body text
            if (bodyContent.Contains("<sprite name="))
            {
                // Wraps each sprite tag in a size tag, so '<sprite name=x>' becomes
                // '<size=13.3><sprite name=x></size>'. The closing tag is inserted first so that
                // index is still valid. The next search starts at the old '>' position, which
                // after the 11-character prefix lies inside the tag just wrapped, so that tag
                // isn't matched again.
                int index = 0;
                index = bodyContent.IndexOf("<sprite name=", index);
                while (index >= 0)
                {
                    int endTag = bodyContent.IndexOf(">", index);
                    bodyContent = bodyContent.Insert(endTag + 1, "</size>");
                    bodyContent = bodyContent.Insert (index, "<size=13.3>");

                    index = bodyContent.IndexOf("<sprite name=", endTag);
                }
            }

            string headerContent = header != null
                ? Extensions.ToLocalized(header)
                : Extensions.ToLocalized(_defaultHeaderText);

            // A header driven by an I2 Localize component is left untouched.
            if (_headerText.GetComponent<Localize>() == null)
            {
                _headerText.text = headerContent;
                _headerText.SetLocalizedFont();
            }

            _bodyText.text = bodyContent;
            _bodyText.SetLocalizedFont();
        }

        /// <summary>
        /// Single-action popup: the back hint is hidden and cancel isn't hooked. Unlike ShowYesNo,
        /// the header is always overwritten.
        /// </summary>
        public void ShowSimple(string header, string content, Action onOkCallback)
        {
            this._onOkCallback = onOkCallback;
            _doubleChoice = false;

            if (_backHint != null) _backHint.SetActive(false);

            Show();

            string bodyContent = content != null
                ? Extensions.ToLocalized(content)
                : Extensions.ToLocalized(_defaultBodyText);

            //Custom hack expand sprite name within body text
            if (bodyContent.Contains("<sprite name="))
            {
                var index = 0;
                index = bodyContent.IndexOf("<sprite name=", index);
                while (index >= 0)
                {
                    var endTag = bodyContent.IndexOf(">", index);
                    bodyContent = bodyContent.Insert(endTag + 1, "</size>");
                    bodyContent = bodyContent.Insert(index, "<size=13.3>");

                    index = bodyContent.IndexOf("<sprite name=", endTag);
                }
            }

            string headerContent = header != null
                ? Extensions.ToLocalized(header)
                : Extensions.ToLocalized(_defaultHeaderText);

            _headerText.text = headerContent;
            _headerText.SetLocalizedFont();

            _bodyText.text = bodyContent;
            _bodyText.SetLocalizedFont();
        }

        /// <summary>
        /// Runs on disable so that callbacks from one showing never fire during the next.
        /// </summary>
        private void Clean()
        {
            _onOkCallback = null;
            _onNoCallback = null;
        }

        /// <summary>
        /// Clears the selection, waits a frame, then selects OK, so OK's selection arrives as a
        /// fresh change after the popup has enabled.
        /// </summary>
        private IEnumerator CDelayedSelect()
        {
            EventSystem.current.SetSelectedGameObject(null);
            yield return null;

            _okButton.Select();
        }

        /// <summary>
        /// The callback runs before Hide, because disabling clears both callbacks through Clean.
        /// </summary>
        private void OnOkButton()
        {
            if (_onOkCallback != null) _onOkCallback();
            UISoundPlayer.PlayUISound(_okSound);
            Hide();
        }

        /// <summary>
        /// Hooked to cancel only for two-choice popups.
        /// </summary>
        private void OnNoButton()
        {
            if (_onNoCallback != null) _onNoCallback();
            UISoundPlayer.PlayUISound(_returnSound);

            Hide();
        }

        /// <summary>
        /// Captures the default texts before any Show call can overwrite them, then hooks OK to
        /// click or to hold completion according to _triggerListenType.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _defaultHeaderText = _headerText.text;
            _defaultBodyText = _bodyText.text;

            if (_okButton != null)
            {
                if (_triggerListenType == EPlayerTriggerListenType.OnAction)
                    _okButton.onClick.AddListener(OnOkButton);
                else
                    _okButton.OnHoldCompleted += OnOkButton;
            }
        }

        private void OnDestroy()
        {
            if (_okButton != null)
            {
                if (_triggerListenType == EPlayerTriggerListenType.OnAction)
                    _okButton.onClick.RemoveListener(OnOkButton);
                else
                    _okButton.OnHoldCompleted -= OnOkButton;
            }
        }

        /// <summary>
        /// Increments the shared count first, so IsAnyActive is already true during the rest of
        /// enabling. For two-choice popups the PlayerInputNewUI singleton must exist, since it
        /// isn't null-checked.
        /// </summary>
        protected override void OnEnable()
        {
            _activeCount++;
            base.OnEnable();


            // Each retain here is balanced by the delayed release in OnDisable.
            var playerInput = Singleton<PlayerInputFacade>.Instance;
            if (playerInput != null) playerInput.RetainLockControls();

            if (_doubleChoice) Singleton<PlayerInputNewUI>.Instance.OnCancelPressed += OnNoButton;

            if (_okButton != null) StartCoroutine(CDelayedSelect());

            if (Singleton<ScreenUIController>.Instance != null) Singleton<ScreenUIController>.Instance.DisableInputTemporarily(Constants.UI.InputLockTimeGeneric);

            UISoundPlayer.PlayUISound(_openSound);
        }

        /// <summary>
        /// The cancel hook is removed only if _doubleChoice is still set, mirroring OnEnable. The
        /// shared count is lowered last.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            Clean();
            if (_backHint != null) _backHint.SetActive(false);

            if (_doubleChoice) Singleton<PlayerInputNewUI>.Instance.OnCancelPressed -= OnNoButton;

            var playerInput = Singleton<PlayerInputFacade>.Instance;
            if (playerInput != null) playerInput.ReleaseLockControlsDelayed();
            _activeCount--;
        }
    }
}
