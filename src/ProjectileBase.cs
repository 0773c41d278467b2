/*
 * A base for projectiles whose DestroyThis removes the whole object and can be overridden by
 * subclasses.
 */
using UnityEngine;

public class ProjectileBase : MonoBehaviour
{
    public virtual void DestroyThis()
    {
        Destroy(this.gameObject);
    }
}
