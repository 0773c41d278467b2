/*
 * Stacks short messages under a list parent. Each call formats a template from the system messages
 * database, creates an element from the prefab, plays a UI sound and tracks the element until it
 * reports itself hidden. The background image is enabled while at least one message is listed and
 * disabled when the last one goes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Constants;

namespace MoonscarsUI
{
    /// <summary>
    /// In-game HUD where event text messages will be stacked
    /// while those exist.
    /// </summary>
    public class SystemMessageController : UIView
    {
        [SerializeField] private SystemMessageElement _entryPrefab;
        [SerializeField] private RectTransform _listParent;
        [SerializeField] private Image _background;

        [Header("SFX")]
        [SerializeField] private AudioUIDictionarySO.ESoundType _messageSound;

        private List<SystemMessageElement> _activeElements = new();


        /// <summary>
        /// Show the message with given already filled in template as a user info.
        /// </summary>
        public void ShowMessageTemplate(SystemMessagesSO.EMessageTemplate template, Sprite icon = null, params object[] arguments)
        {
            string result = AssetDatabaseSO.Instance.SystemMessages.GetTextFormatted(template, arguments);
            ShowMessage(result, icon);
        }

        private void ShowMessage(string text, Sprite icon)
        {
            // Enabled only on the change from zero to one message; later messages find it already
            // on.
            if (_activeElements.Count == 0)
            {
                _background.enabled = true;
            }

            SystemMessageElement instance = Instantiate(_entryPrefab, _listParent);
            instance.Init(text, icon);
            // The subscription is what lets the list shrink, since elements remove themselves on a
            // timer.
            instance.OnHidden += OnElementHidden;
            _activeElements.Add(instance);

            UISoundPlayer.PlayUISound(_messageSound);
        }

        private void OnElementHidden(SystemMessageElement element)
        {
            // The element destroys itself right after raising OnHidden, so removing it here keeps
            // the list to live elements only.
            _activeElements.Remove(element);

            if (_activeElements.Count == 0)
            {
                _background.enabled = false;
            }
        }
    }
}
