/*
 * Opens and closes a developer menu on each press of the developer menu input. Opening builds one
 * button per registered action under the content parent, shows the view, locks player controls,
 * and selects the middle button a frame later. Closing hides the view, destroys the buttons and
 * releases the lock. The _active flag lets each of Show and Hide run only once per cycle, so every
 * RetainLockControls call is paired with one ReleaseLockControls call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MoonscarsUI
{
    public class DeveloperMenuController : Singleton<DeveloperMenuController>
    {
        [SerializeField]
        private UIView              _view;

        [SerializeField]
        private DeveloperMenuButton _buttonPrefab;

        [SerializeField]
        private RectTransform       _contentParent;

        private bool                _active;

        private List<DeveloperMenuView>    _activeControls = new List<DeveloperMenuView>();

        public void Show()
        {
            // A press while game input is disabled does nothing, and no lock is taken.
            if (_active == false && Singleton<PlayerInputFacade>.Instance.GameInputEnabled)
            {
                _active = true;
                Populate();

                _view.Show(instant: false);
                Singleton<PlayerInputFacade>.Instance.RetainLockControls();

                if (_activeControls.Count > 0)
                {
                    // This picks the middle entry: with 5 buttons, 5/2 = 2 selects the third one.
                    StartCoroutine(CDelayedSelect(_activeControls[_activeControls.Count / 2]));
                }
            }
        }

        public void Hide()
        {
            if (_active)
            {
                _active = false;
                _view.Hide(instant: false);
                Depopulate();
                
                Singleton<PlayerInputFacade>.Instance.ReleaseLockControls();
            }
        }

        /// <summary>
        /// The selection is cleared now, and the target is selected only after one frame, by which
        /// time the newly instantiated buttons have existed for a frame.
        /// </summary>
        private IEnumerator CDelayedSelect(DeveloperMenuView element)
        {
            EventSystem.current.SetSelectedGameObject(null);
            yield return null;

            element.Select();
        }

        private void Populate()
        {
            var funcs = Singleton<DeveloperMenuData>.Instance.Actions;

            for (int i = 0; i < funcs.Count; i++)
            {
                var func = funcs[i];
                var button = Instantiate(_buttonPrefab, _contentParent);
                button.InitButton(func);
                _activeControls.Add(button);
            }
        }

        private void Depopulate()
        {
            // Walking backwards keeps RemoveAt from shifting entries that have not yet been
            // visited, and it leaves the list empty, so the next Populate starts from scratch.
            for (int i = _activeControls.Count - 1; i >= 0; i--)
            {
                Destroy(_activeControls[i].gameObject);
                _activeControls.RemoveAt(i);
            }
        }

        private void OnInput()
        {
            if (_active == false)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
        
        private void Awake()
        {
            RegisterSingleton(this);
        }

        private void Start()
        {
            Singleton<PlayerInputNewUI>.Instance.OnDeveloperMenuPressed += OnInput;
        }

        /// <summary>
        /// This undoes the Start subscription when the instance still exists, then clears the
        /// registration made in Awake.
        /// </summary>
        private void OnDestroy()
        {
            if (Singleton<PlayerInputNewUI>.Instance != null)
            {
                Singleton<PlayerInputNewUI>.Instance.OnDeveloperMenuPressed -= OnInput;
            }
            ResetInstance();
        }
    }
}
