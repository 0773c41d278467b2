/*
 * Scrolls the credits on a scrollbar. When the view is enabled it waits two real-time seconds,
 * then lowers the scrollbar value at a fixed rate until it reaches 0. Meanwhile, vertical move
 * input scrolls it by hand every frame, and the first non-zero input stops the automatic scroll.
 * Submit and cancel both close the view unless a popup window is open. Input handlers are bound in
 * OnEnable and unbound in OnDisable, which also stops a running auto-scroll.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    namespace MainMenu
    {
        /// <summary>
        /// Scrolling credits list.
        /// </summary>
        public class CreditsView : UIView
        {
            /// <summary>
            /// Auto-scroll rate in scrollbar units per real-time second; at 0.2 a full run from 1
            /// to 0 takes 5 seconds after the initial delay.
            /// </summary>
            [SerializeField] private float _autoScrollSpeed = 0.2f;
            [SerializeField] private float _manualScrollSpeed = 0.4f;
            [SerializeField] private Scrollbar _scrollbar;

            private Coroutine _autoScrollCoroutine;
            /// <summary>
            /// Latest vertical axis from move input, kept until the next move event and applied by
            /// Update every frame, so holding the stick keeps scrolling.
            /// </summary>
            private float _inputMoveVertical;


            private IEnumerator CAutoScroll()
            {
                // Delay initial scroll...
                yield return new WaitForSecondsRealtime(2f);

                while (_scrollbar.value > 0)
                {
                    // Uses unscaled time so the scroll keeps moving while the game is paused. The
                    // last step may take the value slightly below 0, which ends the loop; Update
                    // clamps it back into 0..1 on the same frame.
                    _scrollbar.value -= _autoScrollSpeed * Time.unscaledDeltaTime;
                    yield return null;
                }

                // Cleared so OnInputMove and OnDisable do not try to stop a coroutine that has
                // already finished.
                _autoScrollCoroutine = null;
            }

            private void OnInputCancel()
            {
                if (GenericPopupWindow.IsAnyActive)
                {
                    return;
                }
                Hide();
            }

            private void OnInputMove(Vector2 axis)
            {
                _inputMoveVertical = axis.y;

                // Instant stop of autoscroll (if still active) to mirror logic of OptionsView and SaveSlotView
                if (axis.y != 0 && _autoScrollCoroutine != null)
                {
                    StopCoroutine(_autoScrollCoroutine);
                    _autoScrollCoroutine = null;
                }
            }

            protected override void OnEnable()
            {
                base.OnEnable();

                Singleton<PlayerInputNewUI>.Instance.OnSubmitPressed += OnInputCancel;
                Singleton<PlayerInputNewUI>.Instance.OnCancelPressed += OnInputCancel;
                Singleton<PlayerInputNewUI>.Instance.OnMoveChanged += OnInputMove;

                _autoScrollCoroutine = StartCoroutine(CAutoScroll());
            }

            protected override void OnDisable()
            {
                base.OnDisable();

                Singleton<PlayerInputNewUI>.Instance.OnSubmitPressed -= OnInputCancel;
                Singleton<PlayerInputNewUI>.Instance.OnCancelPressed -= OnInputCancel;
                Singleton<PlayerInputNewUI>.Instance.OnMoveChanged -= OnInputMove;

                if (_autoScrollCoroutine != null)
                {
                    StopCoroutine(_autoScrollCoroutine);
                    _autoScrollCoroutine = null;
                }
            }

            private void Update()
            {
                // Example: axis.y 1, speed 0.4 and a 0.02 s frame add 0.008 per frame; Clamp01
                // holds the value at 0 or 1 once an end is reached.
                _scrollbar.value = Mathf.Clamp01(_scrollbar.value + _inputMoveVertical * _manualScrollSpeed * Time.unscaledDeltaTime);
            }
        }
    }
}
