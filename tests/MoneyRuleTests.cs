/*
 * Drives the money and rating rules through a running Game and checks the results. The loan tests
 * read the loan panel's labels as the slider moves and months pass. The failure test follows the
 * balance across a run of days without money. The rating test runs RatingManager against a lot
 * list it builds itself. The money tests write the manager's balance variable directly to hit
 * exact thresholds, then call MonthPassed or DayPassed by hand instead of waiting for game time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static MoneyJobTests;

public class MoneyRuleTests
{
    [Fact]
    public void MonthlyRateCompoundsTheInterestPerFullYearAndDropsTheCents()
    {
        // Opening Finances and then the loan tab shows the default offer, whose monthly rate is
        // expected as € 2.430 on the second MonthlyRate element.
        var game = new Game();
        game.Run("click FinancesButton", "click LoanButton");
        Assert.Equal("€ 2.430", game.Text("MonthlyRate", 2));

        // Slider position 37 is expected to read as a € 7.400 loan with a € 647 rate. Position 0
        // gives a zero rate and disables TakeLoanButton, so a zero loan cannot be taken.
        game.Run("slide MoneySlider 37");
        Assert.Equal(("€ 7.400", "€ 647"), (game.Text("LoanAmountLabel"), game.Text("MonthlyRate")));
        game.Run("slide MoneySlider 0");
        Assert.Equal("€ 0", game.Text("MonthlyRate"));
        Assert.Contains("(disabled)", game.Line("TakeLoanButton"));
    }

    [Fact]
    public void LoanClosesAfterItsLastRateAndRepaymentNeedsTheRemainingBalance()
    {
        var game = new Game();
        var manager = GameObject.Find("MoneyManager").GetComponent<MoneyManager>();
        var money = Field<FloatVariable>("MoneyManager", "mallMoney");
        // Takes a loan, then reaches the second TakeLoanButton element, which the following checks
        // gate by the balance.
        game.Run("click FinancesButton", "click LoanButton", "click TakeLoanButton", "click TakeLoanButton 2");
        // 49999 keeps the second button disabled and 50000 enables it, so the limit is inclusive
        // at exactly 50000.
        money.Value = 49999;
        Assert.Contains("(disabled)", game.Line("TakeLoanButton", 2));
        money.Value = 50000;
        Assert.DoesNotContain("(disabled)", game.Line("TakeLoanButton", 2));

        // After eleven months one rate of € 750 is left. The twelfth month closes the loan and the
        // panel falls back to the offer view with € 20.000 and "Take loan".
        for (int month = 0; month < 11; month++) manager.MonthPassed();
        Assert.Equal(("€ 750", "per month for 1 months"), (game.Text("LoanAmountLabel"), game.Text("DurationLabel")));
        manager.MonthPassed();
        Assert.Equal(("Total amount", "€ 20.000", "Take loan"), (game.Text("LoanDescription"), game.Text("LoanAmountLabel"), game.Text("TakeLoanButton")));
        Assert.Equal("Active loans: 1", game.Text("GoalStatus", 3));
        // Twelve months of a fixed monthly total are deducted: 1750 + 2430 + 300 + 1000 = 5480,
        // and 12 × 5480 = 65760, so the expected balance is -15760.
        Assert.Equal(50000f - 12 * (1750 + 2430 + 300 + 1000), money.Value);
    }

    [Fact]
    public void EightyFourDaysWithoutMoneyFailAndMoneyBackResetsTheCount()
    {
        var game = new Game();
        var manager = GameObject.Find("MoneyManager").GetComponent<MoneyManager>();
        var money = Field<FloatVariable>("MoneyManager", "mallMoney");
        // If the 83 days spent at 0.5 were still counted after money reached 0, failure would come
        // well before 83 more days. It appears only on the 84th day after the balance reaches 0.
        money.Value = 0.5f;
        for (int day = 0; day < 83; day++) manager.DayPassed();
        money.Value = 1;
        Assert.DoesNotContain("You have no money!", game.Screen());
        // The warning appears as soon as the balance is 0, with no day passing first.
        money.Value = 0;
        Assert.Contains("You have no money!", game.Screen());
        for (int day = 0; day < 83; day++) manager.DayPassed();
        Assert.DoesNotContain("#FailureContainer", game.Screen());
        manager.DayPassed();
        Assert.Contains("#FailureContainer", game.Screen());
    }

    /// <summary>
    /// Builds a lot with a contract. A null category leaves ShopData null, which the rating treats
    /// as an empty lot.
    /// </summary>
    private static LotInformation Lot(ShopCategoryData category, int rating)
    {
        var lot = new LotInformation { ContractData = new ContractData() };
        if (category != null)
        {
            lot.ContractData.ShopData = ScriptableObject.CreateInstance<ShopData>();
            (lot.ContractData.ShopData.shopCategoryData, lot.ContractData.ShopData.rating) = (category, rating);
        }
        return lot;
    }

    [Fact]
    public void RatingWeighsShopRatingsByOccupiedShareAddsVarietyAndTrendsAgainstTheLastFour()
    {
        var (clothes, shoes) = (ScriptableObject.CreateInstance<ShopCategoryData>(), ScriptableObject.CreateInstance<ShopCategoryData>());
        var lots = ScriptableObject.CreateInstance<LotInformationList>();
        var (rating, trend) = (ScriptableObject.CreateInstance<IntVariable>(), ScriptableObject.CreateInstance<IntVariable>());
        var figures = ScriptableObject.CreateInstance<RatingVariable>();
        var manager = new GameObject("Rating").AddComponent<RatingManager>();
        // Each pair names a RatingManager field and the value the test gives it. There are two
        // available categories and the rating history starts empty.
        foreach (var (field, value) in new (string, object)[] { ("mallRating", rating), ("mallRatingTrend", trend), ("lotInformationList", lots),
                     ("ratingVariable", figures), ("availableCategories", 2), ("ratingHistory", new List<float>()) })
            Player.Set(manager, field, value);
        var seen = new List<(int, int)>();
        // Records the rating and trend after every calculation so the whole sequence can be
        // compared at the end.
        void Rate() { manager.CalculateShopsRating(); seen.Add((rating.Value, trend.Value)); }

        // Two clothes shops rated 4 and 2 plus two empty lots give an average of (4 + 2) / 2 = 3
        // over occupied lots only, an empty share of 2/4 and one used category.
        foreach (var lot in new[] { Lot(clothes, 4), Lot(clothes, 2), Lot(null, 0), Lot(null, 0) }) lots.Add(lot);
        Rate();
        Assert.Equal((3f, 0.5f, 0f, 1), (figures.AverageShopRating, figures.EmptyShops, figures.CategoryVariety, figures.UsedCategories));
        // Two shoe shops rated 5 make the average (4 + 2 + 5 + 5) / 4 = 4 and the empty share 2/6,
        // and variety rises to 0.5 with both categories used.
        lots.Add(Lot(shoes, 5));
        lots.Add(Lot(shoes, 5));
        Rate();
        Assert.Equal((4f, 1f / 3, 0.5f), (figures.AverageShopRating, figures.EmptyShops, figures.CategoryVariety));
        // Clearing ShopData on every lot empties all six, so every figure drops to zero except the
        // empty share, which becomes 1.
        foreach (var lot in lots.GetEntries()) lot.ContractData.ShopData = null;
        Rate();
        Assert.Equal((0f, 1f, 0f, 0), (figures.AverageShopRating, figures.EmptyShops, figures.CategoryVariety, figures.UsedCategories));
        Rate();
        Rate();
        Rate();
        // Ratings 2, 3, 0 give trends 0, +1, -1. The trend stays -1 for three more zero ratings
        // and reaches 0 only on the sixth call, once the earlier 2 and 3 no longer affect it.
        Assert.Equal(new[] { (2, 0), (3, 1), (0, -1), (0, -1), (0, -1), (0, 0) }, seen);
    }
}
