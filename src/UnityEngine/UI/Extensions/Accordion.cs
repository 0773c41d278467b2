/*
 * Holds inspector-set settings for an accordion group: whether sections switch instantly or tween,
 * and for how long. These are exposed through read-write properties. The component requires a
 * vertical layout group, content size fitter and toggle group on the same object, but has no
 * behaviour of its own.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/Accordion/Accordion Group")]
    [RequireComponent(typeof(VerticalLayoutGroup), typeof(ContentSizeFitter), typeof(ToggleGroup))]
    public class Accordion : MonoBehaviour
    {

        [SerializeField]
        private Transition m_Transition = Transition.Instant;

        public enum Transition
        {
            Instant,
            Tween
        }

        /// <summary>
        /// Only meaningful when transition is Tween; defaults to 0.3.
        /// </summary>
        [SerializeField]
        private float m_TransitionDuration = 0.3f;

        public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
        public float transitionDuration { get { return m_TransitionDuration; } set { m_TransitionDuration = value; } }
    }
}
