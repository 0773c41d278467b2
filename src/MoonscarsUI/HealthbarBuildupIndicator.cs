/*
 * Keeps a stack counter that StacksIncrease and StacksDecrease step by one, each returning the new
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonscarsUI
{
    public class HealthbarBuildupIndicator : MonoBehaviour
    {
        [SerializeField]
        private Image _highlight;

        [SerializeField]
        private int _stacksToHighlight = 4;

        /// <summary>
        /// No bounds are applied, so decreasing from 0 returns -1.
        /// </summary>
        private int _stacks = 0;
        public int StacksIncrease()
        {
            _stacks++;
            return _stacks;
        }

        public int StacksDecrease()
        {
            _stacks--;
            return _stacks;
        }
    }
}
