/*
 * Tile asset type that can be created from the Tiles menu and adds no members.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(fileName = "TileWithPrefab", menuName = "Tiles/Tile With Prefab")]
public class TileWithPrefab : Tile
{
}
