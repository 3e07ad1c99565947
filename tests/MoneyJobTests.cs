/*
 * Runs the money side of the scene through Game commands: month-end bookings, low-balance and
 * bankruptcy notices, the finances tabs, loans, marketing, the overview, the mall rating and the
 * goals. Expected amounts are built from transactions read out of private fields, and
 * LotScene.Commission is added because commissions vary from run to run. Euro formats amounts the
 * way the screen shows them, so a text can be compared directly.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

/// <summary>The money jobs: month end, warnings and bankruptcy, finances, loans, marketing, overview, rating, goals.</summary>
public class MoneyJobTests
{
    /// <summary>
    /// Takes the first MonoBehaviour on the named object whose type declares a non-public instance
    /// field with this name, then reads that field through Game.Field. First throws if no component
    /// has it.
    /// </summary>
    internal static T Field<T>(string objectName, string field) where T : class =>
        Game.Field<T>(GameObject.Find(objectName).GetComponents<MonoBehaviour>().First(c => c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) != null), field);

    private static VisualElement Q(string document, string name) => GameObject.Find(document).GetComponent<UIDocument>().rootVisualElement.Q<VisualElement>(name);

    /// <summary>
    /// The de-AT culture with C0 gives, for example, "€ 54.825", and "-€ 3.000" for negatives,
    /// matching the labels.
    /// </summary>
    internal static string Euro(float amount) => amount.ToString("C0", System.Globalization.CultureInfo.CreateSpecificCulture("de-AT"));

    [Fact]
    public void MonthEndBooksRentLoanRatesUpkeepAndMarketingAndKeepsTheCashflow()
    {
        var game = new Game();
        game.Run("click FinancesButton", "click LoanButton", "slide MoneySlider 50", "click TakeLoanButton",
            "click MarketingButton", "slide RatingSlider 2", "click CloseButton", "wait 28.5");

        var transactions = Field<TransactionData>("MoneyManager", "transactionData").GetTransactions();
        // Commissions are left out because the shoppers buy different things from run to run.
        var booked = transactions.Where(t => t.Type != TransactionType.Commission).Select(t => (t.Type, t.Amount, t.Month));
        var upkeep = Enumerable.Repeat((TransactionType.Upkeep, -500f, 1), 6);
        // One rent per lot in order A to F: 1,500 from A, 1,200 from E, nothing from the rest.
        var rents = new[] { 1500f, 0, 0, 0, 1200, 0 }.Select(rent => (TransactionType.Rent, rent, 1));
        // The expected order is the 10,000 loan, then rents, the 875 loan rate, six upkeeps and
        // the marketing cost, all booked in month 1.
        Assert.Equal(rents.Prepend((TransactionType.Loan, 10000f, 1)).Append((TransactionType.Loan, -875f, 1)).Concat(upkeep).Append((TransactionType.Marketing, -4000f, 1)), booked);
        // 50,000 + 10,000 + 2,700 - 875 - 3,000 - 4,000 = 54,825, plus the commissions.
        Assert.Equal(Euro(54825 + LotScene.Commission), game.Text("moneyText"));

        game.Run("click InformationButton");
        // The cashflow label shows the sum of every transaction booked so far, commissions
        // included.
        Assert.Equal("Cashflow: " + Euro(transactions.Sum(t => t.Amount)), game.Text("CashflowLabel"));
        Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void LowAndNoMoneyNoticesComeAndGoAndEightyFourDaysWithoutMoneyEndTheGame()
    {
        var game = new Game();
        game.Run("click InformationButton", "click MarketingButton", "slide CustomersSlider 5", "slide RatingSlider 3", "click CloseButton", "wait 28.5");
        // 50,000 + 2,700 rent - 3,000 upkeep leaves 4,700 plus commissions, so this marketing
        // setting must cost 45,000 a month.
        Assert.Equal(Euro(4700 + LotScene.Commission), game.Text("moneyText"));
        Assert.Contains("\"Your balance is low!\"", game.Screen());

        game.Run("click FinancesButton", "click LoanButton", "click TakeLoanButton", "click CloseButton");
        // Taking a loan lifts the balance enough to clear the low-balance notice.
        Assert.DoesNotContain("\"Your balance is low!\"", game.Screen());

        game.Run("click InformationButton", "click MarketingButton", "slide CustomersSlider 20", "slide RatingSlider 5", "click CloseButton", "wait 29");
        Assert.Contains("\"You have no money!\"", game.Screen());
        game.Run("wait 80");
        // At 80 days with no money there is no failure yet. By 85 days the game has ended and
        // pause is switched on.
        Assert.DoesNotContain("#FailureContainer", game.Screen());
        game.Run("wait 5");
        Assert.Contains("#FailureContainer", game.Screen());
        Assert.Contains(".selected", game.Line("PauseButton"));

        game.Run("click RestartButton", "wait 0.1");
        // Restart reloads the scene with the starting balance.
        Assert.Equal("€ 50.000", game.Text("moneyText"));
        Assert.Contains("MoneyGuyImage", game.Screen());
    }

    [Fact]
    public void FinancesListsThisMonthsSumsPerTypeAndTotalMovingOnEachMonthWithTabs()
    {
        var game = new Game();
        game.Run("wait 28.7", "click FinancesButton");
        // The newest month is listed first, so the second MonthLabel is month 1.
        Assert.Equal("2 M 1 Y", game.Text("MonthLabel"));
        Assert.Equal("1 M 1 Y", game.Text("MonthLabel", 2));
        var transactions = Field<TransactionData>("MoneyManager", "transactionData").GetTransactions();
        Assert.Equal(Euro(transactions.Where(t => t.Month == 1).Sum(t => t.Amount)), game.Text("SumLabel", 2));
        // Index 1 of the scroll view is month 1. Its per-type sums are plain Labels, and positive
        // sums are green while negative ones are red.
        var january = Q("InfoPopup", "TransactionScrollView")[1];
        var sums = january.Q<VisualElement>("TransactionList").Children().Cast<Label>().ToArray();
        Assert.Equal(("€ 2.700", Color.green), (sums[0].text, sums[0].style.color.value));
        // The sixth sum is 6 upkeeps of -500.
        Assert.Equal(("-€ 3.000", Color.red), (sums[5].text, sums[5].style.color.value));
        // Month 1's total is red, so its total is negative.
        Assert.Equal(Color.red, january.Q<Label>("SumLabel").style.color.value);

        game.Run("click LoanButton");
        Assert.Contains("#LoanContainer", game.Screen());
        Assert.DoesNotContain("#TransactionScrollView", game.Screen());
        game.Run("click TransactionsButton");
        Assert.Contains(".selected", game.Line("TransactionsButton"));
        Assert.DoesNotContain("#LoanContainer", game.Screen());
    }

    [Fact]
    public void LoanTakenBySliderIsPaidMonthlyAndRepaidEarly()
    {
        var game = new Game();
        game.Run("click FinancesButton", "click LoanButton", "slide MoneySlider 50");
        // At 50 on the slider the loan is 10,000, repaid at 875 a month.
        Assert.Equal(("€ 10.000", "€ 875"), (game.Text("LoanAmountLabel"), game.Text("MonthlyRate")));

        game.Run("click TakeLoanButton");
        Assert.Equal("€ 60.000", game.Text("moneyText"));
        // Once a loan is taken, the slider is disabled and the button turns into "Repay loan".
        Assert.Contains("(disabled)", game.Line("MoneySlider"));
        Assert.Equal(("Total remaining balance", "Repay loan"), (game.Text("LoanDescription"), game.Text("TakeLoanButton")));

        game.Run("click CloseButton", "wait 28.7", "click FinancesButton", "click LoanButton");
        // 60,000 + 2,700 - 3,000 - 875 - 1,000 of default marketing = 57,825, plus commissions.
        Assert.Equal(Euro(57825 + LotScene.Commission), game.Text("moneyText"));
        // 10,000 - 875 = 9,125 still owed, over 11 months.
        Assert.Equal(("€ 9.125", "per month for 11 months"), (game.Text("LoanAmountLabel"), game.Text("DurationLabel")));

        game.Run("click TakeLoanButton");
        // Repaying takes the remaining 9,125: 57,825 - 9,125 = 48,700.
        Assert.Equal(Euro(48700 + LotScene.Commission), game.Text("moneyText"));
        Assert.Equal(("Total amount", "€ 20.000", "Take loan"), (game.Text("LoanDescription"), game.Text("LoanAmountLabel"), game.Text("TakeLoanButton")));
        Assert.DoesNotContain("(disabled)", game.Line("MoneySlider"));
        Assert.Equal("Active loans: 0", game.Text("GoalStatus", 3));
    }

    [Fact]
    public void MarketingSlidersSetTheMonthlyCostChargedAtMonthEndAndTheCustomersPerMonth()
    {
        var game = new Game();
        var customers = Field<CustomerDataList>("CustomerSpawner", "customers");
        // Arrivals start from the customers already in the list, and each added element counts one
        // more.
        int arrived = customers.Count();
        customers.ElementAdded.AddListener(_ => arrived++);
        game.Run("click InformationButton", "click MarketingButton");
        // The defaults are 1 customer a month at 1,000.
        Assert.Equal(("1", "€ 1.000"), (game.Text("CustomersLabel"), game.Text("CostsLabel")));
        game.Run("slide CustomersSlider 2", "slide RatingSlider 2");
        // Two customers with rating 2 cost 8,000, and two star lines show the chosen rating.
        Assert.Equal(("2", "€ 8.000"), (game.Text("CustomersLabel"), game.Text("CostsLabel")));
        Assert.Equal(2, game.Screen().Split('\n').Count(l => l.EndsWith("bg=UI_Star")));

        game.Run("click CloseButton", "wait 28.7");
        // 50,000 + 2,700 - 3,000 - 8,000 = 41,700, plus commissions.
        Assert.Equal(Euro(41700 + LotScene.Commission), game.Text("moneyText"));
        Assert.Equal(3, arrived);
        game.Run("wait 10");
        // Three customers have arrived by the month end and two more in the next 10 days.
        Assert.Equal(5, arrived);
    }

    [Fact]
    public void OverviewShowsBalanceCashflowShopsChartRatingAndCustomersAndRestarts()
    {
        var game = new Game();
        game.Run("wait 30", "click InformationButton");
        Assert.Equal("Balance: " + game.Text("moneyText"), game.Text("BalanceLabel"));
        // The label shows the private lastMonthsCashflow value, and it is red because that value
        // is negative.
        Assert.Equal("Cashflow: " + Euro(Field<FloatVariable>("MoneyManager", "lastMonthsCashflow").Value), game.Text("CashflowLabel"));
        Assert.Equal(Color.red, Q("InfoPopup", "CashflowLabel").style.color.value);
        Assert.Equal(("Shops: 2", "Customers: 1"), (game.Text("ShopsLabel"), game.Text("NumberOfCustomersLabel")));
        Assert.Equal(("Empty shops: " + (4 / 6f).ToString("P"), "Category variety: 2 / 2"), (game.Text("EmptyShopsLabel"), game.Text("CategoryVarietyLabel")));
        Assert.Equal("Average shop rating: " + 1f.ToString("F"), game.Text("AverageShopRatingLabel"));
        var screen = game.Screen();
        // The chart draws sectors of a 360-degree ring. Each of the two shops takes 60 degrees,
        // and the four empty lots share the remaining 240 in grey.
        Assert.Contains("r80 0..60 fill RGBA(0.000, 0.000, 1.000, 1.000)", screen);
        Assert.Contains("r80 60..120 fill RGBA(1.000, 0.000, 0.000, 1.000)", screen);
        Assert.Contains("r80 120..360 fill RGBA(0.500, 0.500, 0.500, 1.000)", screen);
        Assert.Equal(1, screen.Split('\n').Count(l => l.EndsWith("bg=UI_Star")));
        Assert.StartsWith("Shopping List: ", game.Text("ShoppingListFullfilmentLabel"));

        game.Run("click RestartButton", "wait 0.1");
        Assert.Contains("MoneyGuyImage", game.Screen());
        Assert.Equal("1", game.Text("dayText"));
    }

    [Fact]
    public void MallRatingFollowsTheShopsAndShowsItsTrendWhenAContractIsLost()
    {
        var game = new Game();
        var (rating, trend) = (Field<IntVariable>("RatingManager", "mallRating"), Field<IntVariable>("RatingManager", "mallRatingTrend"));
        Assert.Equal((1, 0), (rating.Value, trend.Value));
        Assert.Equal("1 / 3", game.Text("GoalStatus", 2));

        // After two clicks of SuperButton, each followed by 3 days, rating falls from 1 to 0 with
        // trend -1, and only one shop stays active.
        game.Run("click SuperButton", "wait 3", "click SuperButton", "wait 3", "tap 3 0.5");
        Assert.Equal((0, -1), (rating.Value, trend.Value));
        Assert.Equal("0 / 3", game.Text("GoalStatus", 2));
        Assert.Equal("Active shops: 1 / 6", game.Text("ActiveShopsLabel"));
        // With rating 0 no star line is drawn.
        Assert.DoesNotContain("bg=UI_Star\n", game.Screen());
    }

    [Fact]
    public void GoalRowsShowStatusAndBarAndAllReachedShowTheSuccessScreen()
    {
        var game = new Game();
        // The four goals start as money 50,000 of 100,000, rating 1 of 3, no loans and no burning
        // buildings.
        Assert.Equal(new[] { "€ 50.000 / € 100.000", "1 / 3", "Active loans: 0", "Burning buildings: 0" }, Enumerable.Range(1, 4).Select(i => game.Text("GoalStatus", i)));
        // 50,000 of 100,000 gives a 50% bar, and 1 of 3 rounds to 33%.
        Assert.EndsWith("width=50%", game.Line("GoalBar"));
        Assert.EndsWith("width=33%", game.Line("GoalBar", 2));
        Assert.Equal(Color.red, Q("Goals", "GoalBar").style.backgroundColor.value);

        // Reaching the rating goal alone does not finish the game.
        Field<IntVariable>("RatingManager", "mallRating").Value = 3;
        game.Run("wait 0.1");
        Assert.DoesNotContain("#SuccessContainer", game.Screen());
        // Once money also reaches 100,000, every goal is met: the success screen opens, pause is
        // switched on and the bar turns green.
        Field<FloatVariable>("MoneyManager", "mallMoney").Value = 100000;
        game.Run("wait 0.1");
        Assert.Contains("#SuccessContainer", game.Screen());
        Assert.Contains(".selected", game.Line("PauseButton"));
        Assert.EndsWith("width=100%", game.Line("GoalBar"));
        Assert.Equal(Color.green, Q("Goals", "GoalBar").style.backgroundColor.value);

        game.Run("click RestartButton", "wait 0.1");
        // Restart resets the money goal back to its starting text.
        Assert.Equal("€ 50.000 / € 100.000", game.Text("GoalStatus"));
        Assert.DoesNotContain("#SuccessContainer", game.Screen());
    }
}
