/*
 * Base for menu and HUD views. Show and Hide switch the game object on and off, optionally fading
 * a CanvasGroup in or out over real time, and Hide raises OnHidden once the object is off. While
 * enabled, a view can hold the game pause, and on enable it moves input selection to its
 * selectable one frame later. _active tracks the requested state, which can differ from the
 * object's active state during a fade-out.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MoonscarsUI
{
    /// <summary>
    /// Base class for all HUD and menus.
    /// </summary>
    public class UIView : MonoBehaviour
    {
        [SerializeField] private float _hideDuration = 0.25f;
        [SerializeField] private float _showDuration = 0.25f;
        [SerializeField] private bool _pauseGame;
        [SerializeField] private Selectable _selectOnEnable;
        [SerializeField] private bool _hideFadeout;
        [SerializeField] private bool _showFadein;

        /// <summary>
        /// Requested visibility: set by Show and cleared by Hide even while a fade-out still keeps
        /// the object active. Awake starts it as true.
        /// </summary>
        private bool _active;

        protected Selectable _overrideSelectable;

        protected CanvasGroup _canvasGroup;

        public event Action<UIView> OnHidden;

        public bool IsViewActive => _active;

        /// <summary>
        /// Can be optinally used to trick the view what should it consider as a selectable
        /// object for controller input purposes by dynamically setting this property.
        /// </summary>
        public Selectable SelectableOverride
        {
            get
            {
                // Unity's object truth test also treats a destroyed override as missing, which
                // falls back to _selectOnEnable.
                return _overrideSelectable ?  _overrideSelectable : _selectOnEnable;
            }
        }


        public virtual void Show(bool instant = false)
        {
            // A view still fading out is shown again, so its hide is stopped first.
            if (!_active) StopAllCoroutines();
            _active = true;
            gameObject.SetActive(true);

            if (_canvasGroup == null)
            {
                // Without a CanvasGroup there is nothing to fade, so the view simply appears.
                instant = true;
            }

            if (!instant && _showFadein)
            {
                StopAllCoroutines();
                StartCoroutine(CFadedShow());
            }
        }

        public virtual void Hide(bool instant = false)
        {
            _active = false;

            // A coroutine cannot be started on an inactive object, so a view that is already off
            // hides instantly and still raises OnHidden.
            if (!gameObject.activeInHierarchy)
            {
                instant = true;
            }

            if (_canvasGroup == null)
            {
                instant = true;
            }

            if (instant || !_hideFadeout)
            {
                gameObject.SetActive(false);
                // OnHidden comes after SetActive(false), so listeners see the view already off.
                OnHidden?.Invoke(this);
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine(CFadedHide());
            }
        }

        private IEnumerator CDelayedSelect(Selectable selection)
        {
            // Drops the current selection first, then selects one frame later, after the enabling
            // frame has finished.
            EventSystem.current.SetSelectedGameObject(null);
            yield return null;
            selection.Select();
        }

        private IEnumerator CFadedShow()
        {
            float timeStart = Time.unscaledTime;
            float timeEnd = timeStart + _showDuration;

            while (Time.unscaledTime < timeEnd)
            {
                // Alpha rises from 0 to 1; example with 0.25 s: 0.1 s in gives 0.4.
                float alpha = Mathf.InverseLerp(timeStart, timeEnd, Time.unscaledTime);
                _canvasGroup.alpha = alpha;
                yield return null;
            }
            // Set to 1 at the end because the last frame inside the loop stops short of the end
            // time.
            _canvasGroup.alpha = 1;
        }

        private IEnumerator CFadedHide()
        {
            float timeStart = Time.unscaledTime;
            float timeEnd = timeStart + _hideDuration;

            while (Time.unscaledTime < timeEnd)
            {
                // The swapped arguments make alpha fall from 1 to 0; example with 0.25 s: 0.1 s in
                // gives 0.6.
                float alpha = Mathf.InverseLerp(timeEnd, timeStart, Time.unscaledTime);
                _canvasGroup.alpha = alpha;
                yield return null;
            }
            // Restored to fully opaque before deactivating, so a later Show without a fade-in is
            // visible.
            _canvasGroup.alpha = 1;

            gameObject.SetActive(false);

            OnHidden?.Invoke(this);
        }

        protected virtual void Awake()
        {
            _active = true;
            // May be null; Show and Hide then never fade.
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        protected virtual void OnEnable()
        {
            if (_pauseGame)
            {
                // Retain here and release in OnDisable are paired, so each enabled pausing view
                // holds one retain.
                Singleton<SceneController>.Instance.RetainPause();
            }

            if (SelectableOverride != null)
            {
                StartCoroutine(CDelayedSelect(SelectableOverride));
            }
        }

        protected virtual void OnDisable()
        {
            if (_pauseGame)
            {
                Singleton<SceneController>.Instance.ReleasePause();
            }
            // Also stops fades and the delayed selection whenever the object is turned off.
            StopAllCoroutines();
        }
    }
}
