using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// A tile that costs money to place.
/// </summary>
[CreateAssetMenu(menuName = "2D/Tiles/Priced Tile")]
public class PricedTile : Tile
{
    [SerializeField] private float price;

    /// <summary>
    /// The price of placing one tile.
    /// </summary>
    public float Price => price;
}
