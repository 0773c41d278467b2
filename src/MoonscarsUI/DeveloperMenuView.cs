/*
 * The base for developer menu entries: it wraps a text label and a Selectable, exposes the label
 * text, and forwards Select to the Selectable, and subclasses can override Init and Select.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class DeveloperMenuView : MonoBehaviour
    {
        [SerializeField]
        protected Selectable            _selectable;

        [SerializeField]
        protected TextMeshProUGUI       _label;

        public string Label
        {
            get { return _label.text; }
            set { _label.text = value; }
        }

        public virtual void Init(string label)
        {
            _label.text = label;
        }

        public virtual void Select()
        {
            _selectable.Select();
        }
    }
}
