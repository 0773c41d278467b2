/*
 * Base for map indicators: Init stores the magnet radius, and GetProximity gives 1 at the
 * element's position, falling linearly to 0 at that radius.
 */
using MoonscarsUI;
using UnityEngine;

namespace MoonscarsUI
{
    public class MapElement : MonoBehaviour
    {
        private float _magnetRadius;

        public virtual void Init(object meta, float magnetRadius)
        {
            _magnetRadius = magnetRadius;
        }

        public float GetProximity(Vector2 start)
        {
            // Distance is measured against localPosition, so start must be in content space; for
            // example, with radius 32, a distance of 8 gives 0.75 and 32 or more gives 0.
            float dist = Vector2.Distance(start, transform.localPosition);
            return Mathf.InverseLerp(_magnetRadius, 0f, dist);
        }
    }
}
