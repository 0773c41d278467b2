/*
 * Drives the main menu as a stack of views. The main buttons view sits at the bottom, and each
 * choice pushes a submenu that hides the view beneath it. The controller listens only to OnHidden
 * of the top view; when that view hides itself, the stack pops and the view below is shown and
 * listened to again. It also plays the menu music from Start until the object is disabled, opens
 * the yes/no popups on request, and can open the credits at once when a static flag was set before
 * the menu loaded.
 */
using System.Collections.Generic;
using ClockStone;
using UnityEngine;

namespace MoonscarsUI
{
    namespace MainMenu
    {
        /// <summary>
        /// Facility that controls all the submenus flow.
        /// </summary>
        public class MainMenuController : Singleton<MainMenuController>
        {
            /// <summary>
            /// In-game popup with yes/no option.
            /// </summary>
            public enum EPopupType
            {
                None,
                NewGame,
                DeleteSave,
            }


            [SerializeField] private MainButtonsView _mainButtonsView;
            [SerializeField] private SaveSlotsView _saveSlotsView;
            [SerializeField] private OptionsView _optionsView;
            [SerializeField] private CreditsView _creditsView;

            [Space]
            [SerializeField] private GenericPopupWindow _popupNewGame;
            [SerializeField] private GenericPopupWindow _popupDeleteSave;

            [Space]
            [SerializeField] private string _musicID;

            /// <summary>
            /// The top of the stack is the view currently on screen, and it is the only one whose
            /// OnHidden is subscribed.
            /// </summary>
            private Stack<UIView> _screenStack = new Stack<UIView>();

            private AudioObject _musicObject;

            /// <summary>
            /// This is needed for a click on main menu option (from the pause menu) that leads
            /// back to the main menu AND causes it to show Credits...
            /// </summary>
            private static bool _showCreditsOnAwake;


            public static void SetShowCreditsOnAwake()
            {
                _showCreditsOnAwake = true;
            }

            public void ShowPopup(EPopupType popupType, System.Action onSubmit, System.Action onCancel)
            {
                GenericPopupWindow popup = null;
                // Types without a case here, such as None, leave popup null, so nothing is shown
                // and neither callback runs.
                switch(popupType)
                {
                    case EPopupType.NewGame:
                        popup = _popupNewGame;
                        break;
                    case EPopupType.DeleteSave:
                        popup = _popupDeleteSave;
                        break;
                }
                if (popup != null)
                {
                    popup.ShowYesNo(null, null, onSubmit, onCancel);
                }
            }

            private void PushScreen(UIView view)
            {
                if (_screenStack.Count > 0)
                {
                    UIView previous = _screenStack.Peek();
                    // Unsubscribed before Hide; otherwise hiding the previous view would fire
                    // OnActiveViewHidden while it is still on top and pop it from the stack
                    // instead of just covering it.
                    previous.OnHidden -= OnActiveViewHidden;
                    previous.Hide();
                }

                _screenStack.Push(view);

                view.OnHidden += OnActiveViewHidden;
                // Example: from the main buttons, Play pushes the save slots view, so the stack
                // holds main buttons under save slots, and only the save slots view is listened
                // to.
                view.Show();
            }

            private void PopScreen()
            {
                if (_screenStack.Count == 0)
                {
                    Debug.LogError("Error: screen stack == 0");
                    return;
                }

                // Removes the view that just hid; the view now on top is shown again and becomes
                // the one whose hiding pops the stack next.
                _screenStack.Pop();

                UIView view = _screenStack.Peek();
                view.OnHidden += OnActiveViewHidden;
                view.Show();
            }

            private void OnActiveViewHidden(UIView view)
            {
                // Only the top view may pop the stack; a hidden report from any other view is
                // logged and ignored.
                if (view != _screenStack.Peek())
                {
                    Debug.LogError("Error: not the latest view sent hidden action");
                    return;
                }

                // Unsubscribed before popping because PopScreen subscribes the next view, and this
                // one must not pop again if it is hidden later.
                view.OnHidden -= OnActiveViewHidden;
                PopScreen();
            }

            private void OnMainButtonsUserAction(MainButtonsView.EActionType action)
            {
                switch(action)
                {
                    case MainButtonsView.EActionType.Play:
                        PushScreen(_saveSlotsView);
                        break;
                    case MainButtonsView.EActionType.Options:
                        PushScreen(_optionsView);
                        break;
                    case MainButtonsView.EActionType.Credits:
                        PushScreen(_creditsView);
                        break;
                    case MainButtonsView.EActionType.Quit:
                        // Quit needs no screen change, so nothing is pushed.
                        Application.Quit();
                        break;
                }
            }

            private void Awake()
            {
                RegisterSingleton(this);

                _mainButtonsView.OnUserAction += OnMainButtonsUserAction;

                Cursor.visible = false;
            }

            private void Start()
            {
                // The main buttons go on first so they form the stack bottom that the credits,
                // when requested, return to.
                PushScreen(_mainButtonsView);

                // The returned audio object is kept so OnDisable can stop the music.
                _musicObject = AudioController.Play(_musicID);

                if (_showCreditsOnAwake)
                {
                    _showCreditsOnAwake = false;
                    PushScreen(_creditsView);
                }
            }

            private void OnDisable()
            {
                if (_musicObject != null)
                {
                    _musicObject.Stop();
                    _musicObject = null;
                }
            }

            private void OnDestroy()
            {
                _mainButtonsView.OnUserAction -= OnMainButtonsUserAction;

                ResetInstance();
            }
        }
    }
}
