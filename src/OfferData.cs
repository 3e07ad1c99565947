/// <summary>
/// Bundles a shop with the rent, commission and contract length of one offer.
/// </summary>
public class OfferData
{
    public ShopData ShopData { get; set; }

    public float Rent { get; set; }

    public float Commission { get; set; }

    public int ContractLength { get; set; }
}
