/*
 * Turns clicks on the four main-menu buttons into a single OnUserAction event that carries the
 * chosen action, leaving the response to whoever subscribes. Button listeners are added in
 * OnEnable and removed in OnDisable, so repeated show and hide cycles do not stack duplicate
 * listeners. Each enable also resets the localization term of the quit button's label.
 */
using UnityEngine.UI;

namespace MoonscarsUI
{
    namespace MainMenu
    {
        /// <summary>
        /// The view that is first on screen on main memu, this is
        /// where game is started.
        /// </summary>
        public class MainButtonsView : UIView
        {
            /// <summary>
            /// User decided what he wants to do.
            /// </summary>
            public enum EActionType
            {
                Play,
                Options,
                Quit,
                Credits,
            }


            [UnityEngine.SerializeField] private ButtonExpanded _buttonPlay;
            [UnityEngine.SerializeField] private ButtonExpanded _buttonOptions;
            [UnityEngine.SerializeField] private ButtonExpanded _buttonCredits;
            [UnityEngine.SerializeField] private ButtonExpanded _buttonQuit;

            /// <summary>
            /// Raised with the chosen action; because of the null-conditional invoke, a click with
            /// no subscriber does nothing.
            /// </summary>
            public event System.Action<EActionType> OnUserAction;


            private void OnButtonPlay()
            {
                OnUserAction?.Invoke(EActionType.Play);
            }

            private void OnButtonOptions()
            {
                OnUserAction?.Invoke(EActionType.Options);
            }

            private void OnButtonCredits()
            {
                OnUserAction?.Invoke(EActionType.Credits);
            }

            private void OnButtonQuit()
            {
                OnUserAction?.Invoke(EActionType.Quit);
            }

            private void ResetQuitLabel()
            {
                // Finds the Localize component on the quit button or its children and sets it back
                // to the quit term, so whatever term the label had before this view was enabled is
                // replaced. If no such component exists under the button, this line hits a null
                // reference.
                _buttonQuit.GetComponentInChildren<I2.Loc.Localize>().SetTerm("UI/MainMenu/MainButtons/Quit");
            }

            protected override void OnEnable()
            {
                base.OnEnable();

                ResetQuitLabel();

                // Listeners are added here and removed in OnDisable, so each enabled period has
                // exactly one listener per button.
                _buttonPlay.onClick.AddListener(OnButtonPlay);
                _buttonOptions.onClick.AddListener(OnButtonOptions);
                _buttonCredits.onClick.AddListener(OnButtonCredits);
                _buttonQuit.onClick.AddListener(OnButtonQuit);
            }

            protected override void OnDisable()
            {
                base.OnDisable();

                _buttonPlay.onClick.RemoveListener(OnButtonPlay);
                _buttonOptions.onClick.RemoveListener(OnButtonOptions);
                _buttonCredits.onClick.RemoveListener(OnButtonCredits);
                _buttonQuit.onClick.RemoveListener(OnButtonQuit);
            }
        }
    }
}
