using UnityEngine;

namespace ScriptedEvents
{
    /// <summary>
    /// Base query of event tree transitions. With no condition of its own, it passes unless
    /// negated. Subclasses XOR their result with _negate.
    /// </summary>
    public class EventTreeQueryBase : ScriptableObjectNestable
    {
        [SerializeField] protected bool _negate;


        public virtual bool Validate(object payload = null)
        {
            return !_negate;
        }
    }

}
