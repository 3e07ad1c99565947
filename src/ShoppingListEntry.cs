/// <summary>
/// One product on a shopping list, with its priority and a Visited flag that starts false.
/// </summary>
public class ShoppingListEntry
{
    public ProductData ProductData { get; set; }
    public ShoppingPriority ShoppingPriority { get; set; }
    public bool Visited { get; set; }

    public ShoppingListEntry(ProductData productData, ShoppingPriority priority)
    {
        ProductData = productData;
        ShoppingPriority = priority;
    }
}
