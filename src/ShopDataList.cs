/*
 * Shop list variable that, on enable, derives the distinct categories and products across all
 * shops. It also builds, for each shop size, the category names offered at that size. These
 * lookups are built once and returned directly by the getters. The two FindAll queries search the
 * raw shop list on each call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Variables/Lists/Shop Data List")]
public class ShopDataList : BaseVariable<List<ShopData>>
{
    private List<ShopCategoryData> categories;
    private List<ProductData> products;
    private List<List<string>> categorySizes = new List<List<string>>();
    private List<List<ProductData>> productSizes = new List<List<ProductData>>();
    
    private void OnEnable()
    {
        var categoryHashSet = new HashSet<ShopCategoryData>();
        var productHashSet = new HashSet<ProductData>();
        
        // Sizes are indexes 0–15: a shop whose maxSize is above 15, or a query size outside that
        // range, throws an out-of-range exception.
        for (int i = 0; i < 16; i++)
        {
            categorySizes.Add(new List<string>());
            productSizes.Add(new List<ProductData>());
        }


        foreach (var shopData in Value)
        {
            categoryHashSet.Add(shopData.shopCategoryData);
            productHashSet.UnionWith(shopData.products);
            
            // Example: a shop with minSize 2 and maxSize 4 adds its category name to sizes 2, 3
            // and 4, once each.
            for (var i = shopData.minSize; i <= shopData.maxSize; i++)
            {
                if (!categorySizes[i].Contains(shopData.shopCategoryData.name))
                {
                    categorySizes[i].Add(shopData.shopCategoryData.name);
                }
            }
        }

        // The hash sets drop duplicates; the order of the resulting lists follows the set and is
        // not sorted.
        categories = categoryHashSet.ToList();
        products = productHashSet.ToList();
    }

    public List<ShopCategoryData> GetAvailableCategories()
    {
        return categories;
    } 
    
    /// <summary>
    /// Returns the stored list itself, so a change made by the caller alters the lookup.
    /// </summary>
    public List<string> GetAvailableCategories(int shopSize)
    {
        return categorySizes[shopSize];
    }

    public List<ProductData> GetAvailableProducts()
    {
        return products;
    }

    public int CountAvailableCategories()
    {
        return categories.Count;
    }

    public List<ShopData> GetShopsWithCategoryAndRating(string category, int rating, int size)
    {
        // !(maxSize < size) means maxSize >= size, so the size must lie within the shop's
        // inclusive range.
        return Value.FindAll(s => s.shopCategoryData.name == category && s.rating == rating && s.minSize <= size && !(s.maxSize < size));
    }
    
    public List<ShopData> GetShopsWithProduct(string product, int size)
    {
        // A shop matches when any of its products has the given name and the size fits the shop's
        // range; the size test sits inside the product filter but depends only on the shop.
        return Value.FindAll(s => s.products.FindAll(p => p.name == product && s.minSize <= size && !(s.maxSize < size)).Count > 0);
    }
}
