// Stand-in for Unity's UnityEngine.Tilemaps types that the code names (TileBase, Tile, Tilemap, TilemapRenderer): tile assets and the tilemap components, without tile data or drawing.
namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
    }

    public class Tile : TileBase
    {
    }

    public sealed class Tilemap : Component
    {
    }

    public sealed class TilemapRenderer : Renderer
    {
    }
}
