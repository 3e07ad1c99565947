/*
 * Shop type asset: a category, a 1–5 rating, its visuals, the products it sells, and the inclusive
 * size range it fits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Tilemaps;

[CreateAssetMenu(menuName = "Data/ShopData")]
public class ShopData : ScriptableObject
{
    public new string name;
    [FormerlySerializedAs("categoryData")] [FormerlySerializedAs("category")]
    public ShopCategoryData shopCategoryData;
    [Range(1, 5)] public int rating;
    public Sprite shopTexture;
    public TileBase shopTile;
    public Sprite shopIcon;
    public List<ProductData> products;
    public int minSize;
    public int maxSize;

    public int GetProductPrice(ProductData product)
    {
        // The price grows by a factor of 2.5 per rating step above 1, rounded up. Example:
        // basePrice 10 at rating 3 gives 10 × 6.25 = 62.5, which becomes 63.
        return Mathf.CeilToInt(product.basePrice * Mathf.Pow(2.5f, rating - 1));
    }
}
