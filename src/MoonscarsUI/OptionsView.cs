/*
 * Lets the options view close itself on cancel input, unless a popup window is open and the cancel
 * belongs to it. Hiding raises OnHidden, which the menu controller uses to return to the previous
 * screen.
 */
namespace MoonscarsUI
{
    namespace MainMenu
    {
        /// <summary>
        /// Options (settings) view on main menu.
        /// </summary>
        public class OptionsView : UIView
        {
            private void OnInputCancel()
            {
                if (GenericPopupWindow.IsAnyActive)
                {
                    return;
                }
                Hide();
            }

            protected override void OnEnable()
            {
                base.OnEnable();

                Singleton<PlayerInputNewUI>.Instance.OnCancelPressed += OnInputCancel;
            }

            protected override void OnDisable()
            {
                base.OnDisable();

                Singleton<PlayerInputNewUI>.Instance.OnCancelPressed -= OnInputCancel;
            }
        }
    }
}
