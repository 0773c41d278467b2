using UnityEngine;

/// <summary>
/// each lay colored key tile will have a composite collider 2d. Instead of raising individual unity events like ondestroy on tilebase we can turn off the component
/// </summary>
public class TileLayerCollision : MonoBehaviour
{
    private void OnEnable()
    {
        // Rebuilds the merged shape on each enable so it matches the current tiles.
        GetComponent<CompositeCollider2D>().GenerateGeometry();
    }
}
