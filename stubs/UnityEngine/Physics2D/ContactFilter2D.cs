// Stand-in for Unity's UnityEngine.ContactFilter2D: which colliders a 2D query or contact list keeps (by layer mask, and whether triggers count).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        // Whether a collider passes this filter.
        internal bool Keeps(Collider2D collider)
        {
            if (!useTriggers && collider.isTrigger)
            {
                return false;
            }
            if (useLayerMask && (layerMask.value & (1 << collider.gameObject.layer)) == 0)
            {
                return false;
            }
            return true;
        }
    }
}
