/*
 * Product asset with its own name field hiding Object.name, a base price, an icon and a rating
 * range. The realtor screen compares minRating against the mall rating.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Product Data")]
public class ProductData : ScriptableObject
{
    public new string name;
    public int basePrice;
    public Sprite icon;
    public int minRating = 1;
    public int maxRating = 5;
}
