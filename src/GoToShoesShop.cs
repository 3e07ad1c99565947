/*
 * A shopping action that picks a random matching shop as its target before it runs and only logs
 * when it completes.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class GoToShoesShop : GAction
{
    [FormerlySerializedAs("category"), FormerlySerializedAs("categoryData")]
    public ShopCategoryData shopCategoryData;
    public int rating;

    public override bool PrePerform()
    {
        // Asks the world for a random shop matching the category and rating.
        var shop = GWorld.Instance.VisitShop(shopCategoryData, rating);
        if (shop)
        {
            target = shop;
            return true;
        }

        // No matching shop means the action cannot start, and target is left unchanged.
        return false;
    }

    public override bool PostPerform()
    {
        Debug.Log("Performed shoe shopping");
        return true;
    }
}
