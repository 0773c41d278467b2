using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// This component clicks the referenced button when a submit event 
    /// (e.g. the enter key) is received, optionally simulating a short 
    /// highlight on the button.
    /// </summary>
    [AddComponentMenu("UI/Extensions/Return Key Trigger")]
    [RequireComponent(typeof(InputField))]
    public class ReturnKeyTriggersButton : MonoBehaviour, ISubmitHandler {

        #region Private Variables

        private EventSystem _system;
        private bool highlight = true; // Should we simulate highlight on the targeted button?

        #endregion

        #region Public Variables

        public Button button; // Button that is clicked on submit
        public float highlightDuration = 0.2f; // How long the target button should be set to its "highlighted" state

        #endregion

        void Start()
        {
            _system = EventSystem.current;
        }

        void RemoveHighlight()
        {
            // The pointer exit ends the highlight started in OnSubmit.
            button.OnPointerExit(new PointerEventData(_system));
        }

        #region ISubmitHandler Members

        public void OnSubmit(BaseEventData eventData)
        {
            // The fake pointer enter, click and delayed exit reproduce a mouse press on the
            // button.
            if (highlight)
                button.OnPointerEnter(new PointerEventData(_system));

            button.OnPointerClick(new PointerEventData(_system));

            if (highlight)
                Invoke("RemoveHighlight", highlightDuration);
        }

        #endregion

    }
}
