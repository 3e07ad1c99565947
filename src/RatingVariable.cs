using UnityEngine;

/// <summary>
/// Container holding values for the rating calculation.
/// These hold values for the whole mall if the corresponding values are not per shop
/// </summary>
[CreateAssetMenuAttribute(menuName = "Variables/Rating Variable")]
public class RatingVariable : ScriptableObject
{
    /// <summary>
    /// Average rating of all contracted shops or customers
    /// </summary>
    public float AverageShopRating { get; set; }
    
    /// <summary>
    /// Number of empty shops
    /// </summary>
    public float EmptyShops { get; set; }
    
    /// <summary>
    /// Percentage of variety
    /// </summary>
    public float CategoryVariety { get; set; }
    
    /// <summary>
    /// Number of categories that are available for contracts
    /// </summary>
    public int AvailableCategories { get; set; }
    
    /// <summary>
    /// Number of categories that are used contracted
    /// </summary>
    public int UsedCategories { get; set; }
}
