/*
 * Tracks hold-to-confirm requests against one SubmitHold input action. RegisterHold returns a
 * HoldInfo and starts a coroutine. The coroutine waits until screen UI input is enabled, then for
 * the button to be up, then for a fresh press. It then counts Progress from 0 to 1 over the
 * duration and marks the hold Performed. Callers poll Status and Progress. The input callbacks set
 * only the shared _held flag, except that a release cancels holds that are mid-countdown.
 * _activeWaits maps each pending hold to its coroutine so it can be stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace MoonscarsUI
{
    public class InputButtonHoldController : Singleton<InputButtonHoldController>
    {
        private UIActionsAsset _uiActionsAsset;
        private InputAction _submitAction;
        
        /// <summary>
        /// Entries leave when a hold is performed, unregistered, or released mid-countdown.
        /// </summary>
        private Dictionary<InputButtonHoldController.HoldInfo, Coroutine> _activeWaits = new();
        private bool _held;

        public class HoldInfo
        {
            public enum EStatus { Preparing, Waiting, Performed, Cancelled }

            public float Duration;
            public float Progress;
            public EStatus Status;
            
            /// <summary>
            /// When true, the hold does not wait for ScreenUIController input to be re-enabled.
            /// </summary>
            public bool PassthroughInputDisabled;
        }

        /// <summary>
        /// The returned object is shared with the coroutine, which updates its Status and Progress.
        /// With a duration of 0, Status becomes Performed one frame after the press is seen.
        /// </summary>
        public HoldInfo RegisterHold(float duration)
        {
            HoldInfo info = new()
            {
                Duration = duration,
                Progress = 0f,
                Status = HoldInfo.EStatus.Preparing
            };

            Coroutine waitForHold = StartCoroutine(CHold(info));
            _activeWaits[info] = waitForHold;
            
            return info;
        }

        /// <summary>
        /// Status is set to Cancelled before the lookup, so a poller sees the cancellation even if
        /// the hold was already performed or released. Unknown infos are accepted, and Remove then
        /// does nothing.
        /// </summary>
        public void UnregisterHold(HoldInfo info)
        {
            info.Status = HoldInfo.EStatus.Cancelled;

            if (_activeWaits.TryGetValue(info, out Coroutine waitForHold))
            {
                if (waitForHold != null)
                {
                    StopCoroutine(waitForHold);
                }
            }
            
            _activeWaits.Remove(info);
        }
        
        private IEnumerator CHold(HoldInfo info)
        {
            // Without a ScreenUIController instance, this wait is skipped.
            while (Singleton<ScreenUIController>.Instance != null && !info.PassthroughInputDisabled && Singleton<ScreenUIController>.Instance.IsInputDisabled)
            {
                yield return null;
            }

            // A button already down when the hold is registered must be released first, so that
            // press never counts.
            while (_held)
            {
                yield return null;
            }

            while (!_held)
            {
                yield return null;
            }

            float startTime = Time.unscaledTime;
            float endTime = startTime + info.Duration;
            info.Status = HoldInfo.EStatus.Waiting;
            // Progress is the elapsed fraction. For a 2 second hold, half a second after the press
            // gives 0.25.
            while (Time.unscaledTime <= endTime)
            {
                info.Progress = Mathf.InverseLerp(startTime, endTime, Time.unscaledTime);
                yield return null;
            }
            info.Status = HoldInfo.EStatus.Performed;
            _activeWaits.Remove(info);
        }

        /// <summary>
        /// Only marks the button as down. The countdown itself runs in CHold.
        /// </summary>
        private void OnHoldPerformed(InputAction.CallbackContext obj)
        {
            if (_activeWaits.Count > 1)
            {
                Debug.LogError($"performed, concurrent: {_activeWaits.Count}");
            }
            _held = true;
        }

        private void OnHoldCancel(InputAction.CallbackContext obj)
        {
            if (_activeWaits.Count > 1)
            {
                Debug.LogError($"cancelled, concurrent: {_activeWaits.Count}");
            }
            // Holds still Preparing are left alone here because their coroutine is still waiting
            // for a press.
            _held = false;
            // Releasing the button cancels every hold that has started at once; holds still
            // waiting for a press stay pending.
            List<HoldInfo> released = new();
            foreach (var wait in _activeWaits)
            {
                if (wait.Key.Status != HoldInfo.EStatus.Waiting)
                {
                    continue;
                }
                wait.Key.Status = HoldInfo.EStatus.Cancelled;
                StopCoroutine(wait.Value);
                released.Add(wait.Key);
            }
            // Removal happens after the loop because changing a Dictionary while enumerating it
            // throws InvalidOperationException.
            foreach (HoldInfo info in released)
            {
                _activeWaits.Remove(info);
            }
        }

        private void Start()
        {
            RegisterSingleton(this);
        }

        private void OnDestroy()
        {
            ResetInstance();
        }

        private void OnEnable()
        {
            // A new actions asset is created on each enable. OnDisable unsubscribes from it and
            // disables it.
            _uiActionsAsset = new UIActionsAsset();
            _submitAction = _uiActionsAsset.UI.SubmitHold;
            _submitAction.performed += OnHoldPerformed;
            _submitAction.canceled += OnHoldCancel;
            _uiActionsAsset.Enable();
        }

        private void OnDisable()
        {
            _submitAction.performed -= OnHoldPerformed;
            _submitAction.canceled -= OnHoldCancel;
            _uiActionsAsset.Disable();
        }
    }
}
