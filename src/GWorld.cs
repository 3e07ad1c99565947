/*
 * A single global world shared by all agents, holding the shared world state and the list of shops
 * shoppers can visit. Each lot registers itself through AddShop and leaves through RemoveShop when
 * destroyed, and VisitShop filters them by category and rating through each shop's LotManager,
 * then picks one at random.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class GWorld
{
    /// <summary>
    /// Static fields are set once in the static constructor, so every caller of Instance shares the
    /// same state and shop list.
    /// </summary>
    private static readonly GWorld instance = new GWorld();
    private static WorldStates world;
    private static List<GameObject> shops;

    static GWorld()
    {
        world = new WorldStates();
        shops = new List<GameObject>();
    }

    private GWorld()
    {
    }

    public void AddShop(GameObject s)
    {
        // There is no duplicate check, so a shop added twice is twice as likely to be chosen.
        shops.Add(s);
    }

    public void RemoveShop(GameObject s)
    {
        shops.Remove(s);
    }

    public GameObject VisitShop(ShopCategoryData shopCategoryData, int rating)
    {
        List<GameObject> matchShops = new List<GameObject>();

        foreach(GameObject shop in shops)
        {
            // Every registered shop is expected to carry a LotManager component.
            var lotManager = shop.GetComponent<LotManager>();
            if(lotManager.IsOfType(shopCategoryData, rating)) {
                matchShops.Add(shop);
            }
        }

        if (matchShops.Count == 0)
        {
            // Null tells the caller that no registered shop matched.
            return null;
        }

        // The integer Random.Range excludes its upper bound, so every index from 0 to Count-1 can
        // be chosen.
        return matchShops[Random.Range(0, matchShops.Count)];

    }

    public static GWorld Instance
    {
        get { return instance; }
    }

    public WorldStates GetWorld()
    {
        return world;
    }
}
