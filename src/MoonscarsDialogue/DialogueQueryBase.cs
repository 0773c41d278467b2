/*
 * Base dialogue condition: it passes unless _negate is set, and subclasses XOR their own result
 * with _negate.
 */
using UnityEngine;

namespace MoonscarsDialogue
{
    public class DialogueQueryBase : ScriptableObjectNestable
    {
        [SerializeField] protected bool _negate;


        public virtual bool Validate(object payload = null)
        {
            return !_negate;
        }
    }

}
