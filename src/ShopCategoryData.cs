/*
 * Shop category asset: a name field hiding Object.name, a color, an icon and a floor tile.
 * ShopDataList and RealtorScreen match categories by this name.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(menuName = "Data/Shop Category Data")]
public class ShopCategoryData : ScriptableObject
{
    public new string name;
    public Color color;
    public Sprite icon;
    public TileBase floorTile;
}
