/*
 * A priced tile that carries decoration data, creatable from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "2D/Tiles/Decoration Tile")]
public class DecorationTile : PricedTile
{
    public DecorationData decorationData;
}
