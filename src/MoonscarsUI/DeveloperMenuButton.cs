/*
 * A developer menu entry that takes its label from a function descriptor, runs the descriptor's
 * callback on click, and shows any text the callback returns in place of the label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class DeveloperMenuButton : DeveloperMenuView
    {
        [SerializeField]
        private ButtonExpanded      _button;

        private DeveloperMenuData.DevButtonFunction _func;

        public virtual void InitButton(DeveloperMenuData.DevButtonFunction func)
        {
            Init(func.Label);
            _func = func;
        }

        private void OnButtonClick()
        {
            var result = _func.Call?.Invoke();

            // A null Call or an empty result leaves the label unchanged.
            if (string.IsNullOrEmpty(result) == false)
            {
                _label.text = result;
            }
        }

        private void Awake()
        {
            _button.onClick.AddListener(OnButtonClick);
        }

        private void OnDestroy()
        {
            _button.onClick.RemoveListener(OnButtonClick);
        }
    }
}
