// Stand-in for I2 Localization's TermsPopup attribute: marks a string field as holding a term (an inspector hint only).
using UnityEngine;

namespace I2.Loc
{
    public class TermsPopup : PropertyAttribute
    {
        public string Filter { get; private set; }

        public TermsPopup(string filter = null)
        {
            Filter = filter;
        }
    }
}
