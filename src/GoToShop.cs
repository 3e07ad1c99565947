/*
 * A planner action that targets a random shop of the configured category and rating, and can start
 * only if such a shop exists.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class GoToShop : GAction
{
    [FormerlySerializedAs("category"), FormerlySerializedAs("categoryData")]
    public ShopCategoryData shopCategoryData;
    public int rating;

    public override bool PrePerform()
    {
        // The world picks at random among the shops that match, so repeated runs may target
        // different shops.
        var shop = GWorld.Instance.VisitShop(shopCategoryData, rating);
        if (shop)
        {
            target = shop;
            return true;
        }

        return false;
    }

    public override bool PostPerform()
    {
        Debug.Log("Performed shopping");
        return true;
    }
}
