/*
 * A priced tile that spawns a given prefab on its cell, drawing its sprite with a sprite-shaped
 * collider and no tile flags.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(menuName = "2D/Tiles/Priced GameObject Tile")]
public class PricedGameObjectTile : PricedTile
{
    public GameObject gameObject;

    public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
    {
        tileData.sprite = m_Sprite;
        tileData.gameObject = this.gameObject;
        tileData.flags = TileFlags.None;
        tileData.colliderType = ColliderType.Sprite;
    }
}
