/*
 * Displays one message and removes itself after a fixed real-time delay, raising OnHidden just
 * before destroying its own game object.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    /// <summary>
    /// Single event text message.
    /// </summary>
    public class SystemMessageElement : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Image _icon;
        [SerializeField] private float _autodestroyTime = 5f;

        private float _hideTime;

        public event Action<SystemMessageElement> OnHidden;


        public void Init(string message, Sprite icon)
        {
            _text.text = message;
            _text.SetLocalizedFont();

            if (icon != null)
            {
                _icon.sprite = icon;
            }
            else
            {
                // With no icon, the whole icon object is deactivated.
                _icon.gameObject.SetActive(false);
            }

            // Uses unscaled time, so messages still expire while the game is paused. Example: Init
            // at 10 s with the default 5 gives 15, and the first frame after 15 s removes the
            // message.
            _hideTime = Time.unscaledTime + _autodestroyTime;
        }

        private void Update()
        {
            if (Time.unscaledTime > _hideTime)
            {
                // Raised before Destroy so listeners still receive a live reference.
                OnHidden?.Invoke(this);
                Destroy(gameObject);
            }
        }
    }
}
