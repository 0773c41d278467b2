/*
 * Shows a popup, waits for the player's answer, and stores it as a bool global flag in the active
 * save before completing. There are three forms: a yes/no window, a single-button window, and a
 * tutorial popup chosen by database index.
 */
using SaveSystem;
using UnityEngine;

namespace ScriptedEvents
{
    public class Event_General_Popup : EventBase
    {
        /// <summary>
        /// The flag name that receives the answer. With an empty name nothing is written, but the
        /// node still completes.
        /// </summary>
        [SerializeField]
        private string _setFlag = "_popupResult";
        
        [SerializeField]
        private string _headerText = "Header";
        
        [SerializeField]
        private string _bodyText = "Body text";

        [SerializeField]
        private bool _oneButtonOk;
        
        /// <summary>
        /// A negative value uses the header and body texts. Zero or above shows the indexed
        /// tutorial popup instead and ignores both texts.
        /// </summary>
        [SerializeField]
        private int _overrideIndexFromDatabase = -1;
        
        /// <summary>
        /// The label shows the localized header, while the popup calls receive the raw _headerText.
        /// </summary>
        public override string WindowLabel => _headerText.ToLocalized();
        public string HeaderText => _headerText;
        public string BodyText => _bodyText;

        public override void Run(EventTreeSO eventTree, EventTreeFacade runner)
        {
            base.Run(eventTree, runner);

            if (_overrideIndexFromDatabase < 0)
            {
                if (_oneButtonOk)
                {
                    Singleton<MoonscarsUI.ScreenUIController>.Instance.ShowGenericPopupWindowSimple(_headerText, _bodyText,
                        OnPopupYes);
                }
                else
                {
                    Singleton<MoonscarsUI.ScreenUIController>.Instance.ShowGenericPopupWindowYesNo(_headerText, _bodyText,
                        OnPopupYes, OnPopupNo);
                }
            }
            else
            {
                // Only the yes callback is passed here, as in the single-button form, so these
                // paths can only set the flag to true.
                Singleton<MoonscarsUI.ScreenUIController>.Instance.TutorialUIController.ShowPopupIndexed(_overrideIndexFromDatabase, OnPopupYes);
            }
        }
        
        private void OnPopupYes()
        {
            if (!string.IsNullOrEmpty(_setFlag))
            {
                SavesHandler.ActiveSave.GlobalFlags.SetFlag(_setFlag, true);
            }
            
            CompleteEvent();
        }

        private void OnPopupNo()
        {
            if (!string.IsNullOrEmpty(_setFlag))
            {
                SavesHandler.ActiveSave.GlobalFlags.SetFlag(_setFlag, false);
            }
            
            
            CompleteEvent();
        }
    }
}
