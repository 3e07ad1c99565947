using UnityEngine;

/// <summary>
/// Container holding the values for the data of the marketing panel
/// </summary>
[CreateAssetMenu(menuName = "Variables/Marketing Variable")]
public class MarketingVariable : ScriptableObject
{
    public int CustomersPerMonth;
    public int AdvertisedRating;
    public float CostsPerMonth;
}
