/*
 * A Unity Button that also raises events on select and deselect and can turn a press-and-hold into
 * OnHoldCompleted or OnHoldCancelled. While a hold button is selected and hold is not disabled,
 * CHoldWait registers a hold with InputButtonHoldController. It shows the hold's progress in an
 * optional fill image and registers again after each result, so another hold can follow.
 * Deselecting, disabling the component or disabling hold stops the wait and unregisters the
 * pending hold.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace MoonscarsUI
{
    public class ButtonExpanded : Button
    {
        public event System.Action OnSelected;
        public event System.Action OnDeselected;
        public event System.Action OnHoldCompleted;
        public event System.Action OnHoldCancelled;

        [SerializeField] private bool _useHold;
        [SerializeField] private float _holdDuration = 1.0f;
        [SerializeField] private Image _progressFillImage;
        [SerializeField] private GameObject _progressBorder;
        
        private Coroutine _holdCoroutine;
        private InputButtonHoldController.HoldInfo _holdInfo;
        private bool _holdDisabled;
        private bool _selected;

        public bool IsUsingHold
        {
            get { return _useHold; }
        }

        public bool IsHoldDisabled
        {
            get { return _holdDisabled; }
        }

        /// <summary>
        /// Disabling hold cancels a running wait at once. Enabling it again does not restart the
        /// wait; a new wait starts on the next select.
        /// </summary>
        public void SetHoldDisabled(bool value)
        {
            if (_useHold && value)
            {
                if (_holdCoroutine != null)
                {
                    StopCoroutine(_holdCoroutine);
                    _holdCoroutine = null;

                    if (_holdInfo != null)
                        Singleton<InputButtonHoldController>.Instance.UnregisterHold(_holdInfo);
                }

                _holdInfo = null;
                SetFillImageProgress(0f);
            }

            _holdDisabled = value;
        }

        private IEnumerator CHoldWait()
        {
            _holdInfo = Singleton<InputButtonHoldController>.Instance.RegisterHold(_holdDuration);

            // Preparing and Waiting are the unresolved states, and any other status ends the wait.
            while (_holdInfo.Status == InputButtonHoldController.HoldInfo.EStatus.Preparing ||
                _holdInfo.Status == InputButtonHoldController.HoldInfo.EStatus.Waiting)
            {
                SetFillImageProgress(_holdInfo.Progress);
                yield return null;
            }

            _holdCoroutine = null;

            var holdResult = _holdInfo.Status;

            // The next wait starts before the events fire, and StartCoroutine runs it up to its
            // first yield, so _holdInfo already points at the new registration. A handler that
            // deselects the button or disables hold therefore stops and unregisters this new wait.
            _holdCoroutine = StartCoroutine(CHoldWait());

            if (holdResult == InputButtonHoldController.HoldInfo.EStatus.Cancelled)
                OnHoldCancelled?.Invoke();
            else if (holdResult == InputButtonHoldController.HoldInfo.EStatus.Performed)
                OnHoldCompleted?.Invoke();
        }

        private void SelectLogic()
        {
            if (_useHold && !_holdDisabled)
            {
                SetFillImageProgress(0f);
                _holdCoroutine = StartCoroutine(CHoldWait());
            }
        }

        private void DeselectLogic()
        {
            // A wait restarts itself after each result, so a registration is pending whenever
            // _holdCoroutine is set. That is the only case that needs UnregisterHold.
            if (_useHold)
            {
                if (_holdCoroutine != null)
                {
                    StopCoroutine(_holdCoroutine);
                    _holdCoroutine = null;
                    Singleton<InputButtonHoldController>.Instance.UnregisterHold(_holdInfo);
                }

                _holdInfo = null;
                SetFillImageProgress(0f);
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);

            _selected = true;
            OnSelected?.Invoke();

            SelectLogic();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);

            _selected = false;
            OnDeselected?.Invoke();

            DeselectLogic();
        }

        private void SetFillImageProgress(float value)
        {
            if (_progressFillImage != null)
                _progressFillImage.fillAmount = value;

            // The border shows only while progress is above zero.
            if (_progressBorder != null)
                _progressBorder.SetActive(value > 0);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (_selected)
                SelectLogic();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (_selected)
                DeselectLogic();

            // Clearing _selected means a re-enabled button starts a hold wait only after it is
            // selected again.
            _selected = false;
            SetFillImageProgress(0f);
        }
    }
}
