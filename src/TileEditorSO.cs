/*
 * Groups six tile assets in one asset: ground, platform, and left and right ledge and step
 * variants.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(fileName = "TileEditor", menuName = "Global SO/Tile Editor Stuff Container")]
public class TileEditorSO : ScriptableObject
{
    public TileBase TileGround;
    public TileBase TilePlatform;
    public TileBase TileLedgeLeft;
    public TileBase TileLedgeRight;
    public TileBase TileStepLeft;
    public TileBase TileStepRight;
}
