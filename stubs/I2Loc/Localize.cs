// Stand-in for I2 Localization's Localize component (as modified by the game, with LocalizeEventOver): puts its term's text on the text component beside it.
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;

        /// <summary>
        /// Raised after the translated text has been written.
        /// </summary>
        public UnityEvent LocalizeEventOver = new UnityEvent();

        public string Term
        {
            get { return mTerm; }
            set { SetTerm(value); }
        }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize(true);
        }

        /// <summary>
        /// Writes the term's text in the current language to the TMP_Text (or UI Text) on this
        /// GameObject and raises LocalizeEventOver. Unless forced, a disabled component is left
        /// alone; a term without text leaves the text as it is.
        /// </summary>
        public void OnLocalize(bool Force = false)
        {
            if (!Force && !isActiveAndEnabled)
            {
                return;
            }
            if (string.IsNullOrEmpty(mTerm))
            {
                return;
            }
            string translation = LocalizationManager.GetTermTranslation(mTerm);
            if (translation == null)
            {
                return;
            }
            TMP_Text tmpText = GetComponent<TMP_Text>();
            if (tmpText != null)
            {
                tmpText.text = translation;
            }
            else
            {
                UnityEngine.UI.Text uiText = GetComponent<UnityEngine.UI.Text>();
                if (uiText != null)
                {
                    uiText.text = translation;
                }
            }
            if (LocalizeEventOver != null)
            {
                LocalizeEventOver.Invoke();
            }
        }

        private void OnEnable()
        {
            LocalizationManager.StandInRegister(this);
            OnLocalize();
        }

        private void OnDisable()
        {
            LocalizationManager.StandInUnregister(this);
        }

        private void OnDestroy()
        {
            LocalizationManager.StandInUnregister(this);
        }
    }
}
