/*
 * Runs the controls page of the options menu. It listens to every rebindable element, and while
 * one of them is rebinding it hides the hint objects and turns UI input off. When the rebind ends,
 * the hints come back at once, but Update only switches UI input on again about 0.1 s later.
 * Elements in the keyboard-only list are shown only on the PC platform, and the first visible
 * element is selected on enable and on platform change. OnDisable removes the subscriptions made
 * in OnEnable and restores UI input if a rebind was still open.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using System.Collections.Generic;
using System;

namespace MoonscarsUI
{
    public class OptionsControlsPanel : MonoBehaviour
    {
        /// <summary>
        /// Every element on the page. The OnEnable and OnDisable subscriptions cover all of them,
        /// and on PC the first entry is the one selected first.
        /// </summary>
        [SerializeField] private OptionsElementRebindable[] _allRebindables;
        /// <summary>
        /// Subset of _allRebindables that is only activated on the PC platform. Membership is
        /// checked with Contains, so entries must be the same instances as in _allRebindables.
        /// </summary>
        [SerializeField] private List<OptionsElementRebindable> _keyboardOnly;
        [SerializeField] private GameObject _hintMove;
        [SerializeField] private GameObject _hintAssign;
        [SerializeField] private GameObject _hintReset;

        private OptionsElementRebindable _lastSelected;
        /// <summary>
        /// Unscaled time after which UI input is switched back on. The value -1 means no deadline
        /// is pending, and Update only acts on values above 0.
        /// </summary>
        private float _rebindingInProgressDisableTime = -1f;

        private PlayerInputNewUniversal _playerInputInstance;
        private PlayerInputNewUI _uiInputInstance;
        /// <summary>
        /// True from OnStartRebinding until UI input is switched back on by Update or OnDisable.
        /// While it is set, the alternate input is ignored.
        /// </summary>
        private bool _rebindingInProgress;

        /// <summary>
        /// On PC every element is visible, so the first one is returned. On other platforms it
        /// returns the first element not in the keyboard-only list, or null when all of them are.
        /// </summary>
        private OptionsElementRebindable GetFirstVisibleElement()
        {
            if (PlayerInputNewUniversal.Instance.CurrentPlatform == Constants.EPlatform.PC)
                return _allRebindables[0];

            for (int i = 0; i < _allRebindables.Length; i++)
            {
                if (!_keyboardOnly.Contains(_allRebindables[i]))
                    return _allRebindables[i];
            }
            return null;
        }

        /// <summary>
        /// Waits one frame, then clears the selection before selecting. Selecting an object that is
        /// already selected does not fire its select events again, so it would not be highlighted.
        /// </summary>
        private System.Collections.IEnumerator CLateSelect()
        {
            yield return null;

            EventSystem.current.SetSelectedGameObject(null);
            GetFirstVisibleElement().Select();
        }

        /// <summary>
        /// Keyboard-only elements are switched on only for PC. Switching one off runs its
        /// OnDisable, which clears its highlight. On other platforms nothing is left selected.
        /// </summary>
        private void RefreshElementListVisibility(Constants.EPlatform currentPlatform)
        {
            for (int i = 0; i < _keyboardOnly.Count; i++)
            {
                _keyboardOnly[i].gameObject.SetActive(currentPlatform == Constants.EPlatform.PC);
            }

            if (_playerInputInstance.CurrentPlatform == Constants.EPlatform.PC)
            {
                GetFirstVisibleElement().Select();
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        private void Rebindable_OnStartRebinding(OptionsElementRebindable obj)
        {
            _hintMove.SetActive(false);
            _hintAssign.SetActive(false);
            _hintReset.SetActive(false);

            // Clears any deadline left from an earlier rebind, so Update can't switch UI input
            // back on while this one runs.
            _rebindingInProgressDisableTime = -1f;
            _rebindingInProgress = true;
            Singleton<PlayerInputNewUI>.Instance.SetEnabled(false);
        }

        private void Rebindable_OnStopRebinding(OptionsElementRebindable obj)
        {
            _hintMove.SetActive(true);
            _hintAssign.SetActive(true);
            _hintReset.SetActive(true);

            // UI input stays off until 0.1 s of unscaled time has passed; unscaled time still
            // advances when the time scale is 0. Update does the re-enable.
            _rebindingInProgressDisableTime = Time.unscaledTime + 0.1f;
        }

        private void Rebindable_OnSelected(OptionsElement element)
        {
            _lastSelected = element as OptionsElementRebindable;
        }

        private void OnPlatformChanged(Constants.EPlatform platform)
        {
            RefreshElementListVisibility(platform);
        }

        private void OnInputAlternate()
        {
            if (_rebindingInProgress)
                return;

            // Ignored during a rebind. Otherwise the file is deleted and every element redraws its
            // image; inactive elements skip this inside UpdateImage.
            PlayerInputNewUniversal.Instance.DeleteFile();

            for (int i = 0; i < _allRebindables.Length; i++)
            {
                _allRebindables[i].UpdateImage();
            }
        }

        private void OnEnable()
        {
            for (int i = 0; i < _allRebindables.Length; i++)
            {
                OptionsElementRebindable rebindable = _allRebindables[i];

                rebindable.OnStartRebinding += Rebindable_OnStartRebinding;
                rebindable.OnStopRebinding += Rebindable_OnStopRebinding;
                rebindable.OnSelected += Rebindable_OnSelected;
            }

            _playerInputInstance = PlayerInputNewUniversal.Instance;
            _playerInputInstance.OnPlatformChanged += OnPlatformChanged;
            _uiInputInstance = Singleton<PlayerInputNewUI>.Instance;
            _uiInputInstance.OnAlternatePressed += OnInputAlternate;

            RefreshElementListVisibility(_playerInputInstance.CurrentPlatform);

            StartCoroutine(CLateSelect());
        }

        private void OnDisable()
        {
            for (int i = 0; i < _allRebindables.Length; i++)
            {
                OptionsElementRebindable rebindable = _allRebindables[i];

                rebindable.OnStartRebinding -= Rebindable_OnStartRebinding;
                rebindable.OnStopRebinding -= Rebindable_OnStopRebinding;
                rebindable.OnSelected -= Rebindable_OnSelected;
            }

            _playerInputInstance.OnPlatformChanged -= OnPlatformChanged;
            _playerInputInstance = null;
            _uiInputInstance.OnAlternatePressed -= OnInputAlternate;
            _uiInputInstance = null;

            // If the panel closes mid-rebind, Update stops running, so UI input is restored here
            // instead of being left off.
            if (_rebindingInProgress)
            {
                _rebindingInProgressDisableTime = -1f;
                _rebindingInProgress = false;
                Singleton<PlayerInputNewUI>.Instance.SetEnabled(true);
            }
        }

        private void Update()
        {
            // All three checks are needed: the flag, a pending deadline (not -1), and unscaled
            // time having passed that deadline.
            if (_rebindingInProgress && _rebindingInProgressDisableTime > 0f && Time.unscaledTime > _rebindingInProgressDisableTime)
            {
                _rebindingInProgressDisableTime = -1f;
                _rebindingInProgress = false;
                Singleton<PlayerInputNewUI>.Instance.SetEnabled(true);
            }
        }
    }
}
