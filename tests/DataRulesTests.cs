/*
 * Checks customer satisfaction averaging, monthly transaction sums and shop-list queries on plain
 * ScriptableObject instances built in the test. TransactionData is wired through Player.Set to
 * year, month and day variables, so each transaction takes the date those variables hold when it
 * is added. The shop list is filled inside a registered scene that Player.Load runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataRulesTests
{
    [Fact]
    public void SatisfactionAveragesTheLastTenSurveysOverThoseHeld()
    {
        var satisfaction = ScriptableObject.CreateInstance<CustomersSatisfaction>();
        // ShoppingListSatisfaction follows the first argument and OverallSatisfaction the mean of
        // all three, divided by the surveys held rather than ten: (0 + 1) / 2 = 0.5 and (0 + 0 + 0
        // + 1 + 0.5 + 0) / 6 = 0.25.
        satisfaction.AddCustomerSatisfaction(0, 0, 0);
        satisfaction.AddCustomerSatisfaction(1, 0.5f, 0);
        Assert.Equal(0.5f, satisfaction.ShoppingListSatisfaction, 4);
        Assert.Equal(0.25f, satisfaction.OverallSatisfaction, 4);

        // Twelve surveys are now held, so the first two drop out: (2 + ... + 11) / 10 = 6.5, and
        // survey 1's 0.5 no longer counts in the overall 65 / 30.
        for (int i = 2; i < 12; i++) satisfaction.AddCustomerSatisfaction(i, 0, 0);
        Assert.Equal(6.5f, satisfaction.ShoppingListSatisfaction, 4);
        Assert.Equal(6.5f / 3, satisfaction.OverallSatisfaction, 4);
    }

    private static IntVariable Int(int value)
    {
        var variable = ScriptableObject.CreateInstance<IntVariable>();
        variable.Value = value;
        return variable;
    }

    [Fact]
    public void SumsAndCashflowCountOnlyTheirMonthOfTheirYear()
    {
        var (year, month) = (Int(2024), Int(3));
        var data = ScriptableObject.CreateInstance<TransactionData>();
        // The variables are kept so they can be changed between transactions, which re-dates the
        // ones that follow.
        Player.Set(data, "year", year);
        Player.Set(data, "month", month);
        Player.Set(data, "day", Int(1));

        data.AddTransaction(TransactionType.Rent, 500);
        data.AddTransaction(TransactionType.Rent, 250);
        data.AddTransaction(TransactionType.Upkeep, -100);
        year.Value = 2023;
        data.AddTransaction(TransactionType.Rent, 1000);
        year.Value = 2024;
        month.Value = 4;
        data.AddTransaction(TransactionType.Labor, -40);

        var sums = data.GetSumsPerTypeForMonth(3, 2024);
        // Every TransactionType gets an entry, zero when unused, as Labor shows: its only amount
        // was dated April.
        Assert.Equal(System.Enum.GetValues<TransactionType>().Length, sums.Count);
        Assert.Equal(750f, sums[TransactionType.Rent]);
        Assert.Equal(-100f, sums[TransactionType.Upkeep]);
        Assert.Equal(0f, sums[TransactionType.Labor]);
        // GetCurrentCashflow reads the live month, April 2024, giving -40. Back in March it gives
        // 500 + 250 - 100 = 650, skipping the March 2023 rent.
        Assert.Equal(-40f, data.GetCurrentCashflow());
        month.Value = 3;
        Assert.Equal(650f, data.GetCurrentCashflow());
    }

    private static ShopData Shop(ShopCategoryData category, int rating, int min, int max, params ProductData[] products)
    {
        var shop = ScriptableObject.CreateInstance<ShopData>();
        (shop.shopCategoryData, shop.rating, shop.minSize, shop.maxSize, shop.products) = (category, rating, min, max, products.ToList());
        return shop;
    }

    private static ShopCategoryData Category(string name)
    {
        var category = ScriptableObject.CreateInstance<ShopCategoryData>();
        category.name = name;
        return category;
    }

    private static ShopDataList Shops()
    {
        // Assigned inside the scene callback, so it stays null until Player.Load runs that scene.
        ShopDataList shops = null;
        Player.AddScene("ShopDataListRules", () =>
        {
            var shoe = ScriptableObject.CreateInstance<ProductData>();
            shoe.name = "Shoe";
            var (food, shoes) = (Category("Food"), Category("Shoes"));
            shops = ScriptableObject.CreateInstance<ShopDataList>();
            // Food rated 2 with sizes 1–2, Food rated 2 with sizes 2–3, Food rated 3 with size 2
            // only, and Shoes rated 1 with size 3 holding the Shoe product.
            Player.Set(shops, "_value", new List<ShopData>
            {
                Shop(food, 2, 1, 2), Shop(food, 2, 2, 3), Shop(food, 3, 2, 2), Shop(shoes, 1, 3, 3, shoe)
            });
        });
        Player.Load("ShopDataListRules");
        return shops;
    }

    [Fact]
    public void CategoriesAreAvailableForEachSizeInTheirShopsRange()
    {
        var list = Shops();
        // A category counts for a size when any of its shops' ranges covers it. Size 3 finds the
        // second Food shop and the Shoes shop, and size 4 finds none.
        Assert.Equal(new[] { "Food" }, list.GetAvailableCategories(1));
        Assert.Equal(new[] { "Food" }, list.GetAvailableCategories(2));
        Assert.Equal(new[] { "Food", "Shoes" }, list.GetAvailableCategories(3));
        Assert.Empty(list.GetAvailableCategories(4));
        Assert.Equal(2, list.CountAvailableCategories());
    }

    [Fact]
    public void ShopQueriesMatchCategoryRatingProductAndSizeBounds()
    {
        var list = Shops();
        var all = list.Value;
        // Matches need the category, the exact rating and a size within range, returned in list
        // order. Size 2 gets the first two Food shops but not the third, which is rated 3.
        Assert.Equal(new[] { all[0] }, list.GetShopsWithCategoryAndRating("Food", 2, 1));
        Assert.Equal(new[] { all[0], all[1] }, list.GetShopsWithCategoryAndRating("Food", 2, 2));
        Assert.Equal(new[] { all[1] }, list.GetShopsWithCategoryAndRating("Food", 2, 3));
        Assert.Equal(new[] { all[2] }, list.GetShopsWithCategoryAndRating("Food", 3, 2));
        Assert.Empty(list.GetShopsWithCategoryAndRating("Shoes", 2, 3));

        Assert.Equal(new[] { all[3] }, list.GetShopsWithProduct("Shoe", 3));
        // Size 2 is outside the Shoes shop's 3–3 range even though it holds the product.
        Assert.Empty(list.GetShopsWithProduct("Shoe", 2));
        Assert.Empty(list.GetShopsWithProduct("Hat", 3));
    }
}
