using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Tilemaps;
#if UNITY_EDITOR
using UnityEditor;

#endif

[RequireComponent(typeof(Tilemap))]
public class TilemapPrefabHelper : MonoBehaviour
{
    [SerializeField]
    private Tilemap[] _collisionMaps;

    private Tilemap _tm;

    public Tilemap TileMap
    {
        get
        {
            if ( _tm == null )
            {
                _tm = GetComponent<Tilemap>();
            }

            return _tm;
        }
    }

    public Tilemap[] CollisionMaps => _collisionMaps;
}
