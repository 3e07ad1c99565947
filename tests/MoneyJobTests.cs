using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using Xunit;

/// <summary>The money jobs: month end, warnings and bankruptcy, finances, loans, marketing, overview, rating, goals.</summary>
public class MoneyJobTests
{
    internal static T Field<T>(string objectName, string field) where T : class
    {
        var component = GameObject.Find(objectName).GetComponents<MonoBehaviour>().First(c => c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) != null);
        return (T)component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(component);
    }

    [Fact]
    public void MonthEndBooksRentLoanRatesUpkeepAndMarketingAndKeepsTheCashflow()
    {
        var game = new Game();
        game.Run("click FinancesButton", "click LoanButton", "slide MoneySlider 50", "click TakeLoanButton",
            "click MarketingButton", "slide RatingSlider 2", "click CloseButton", "wait 28.5");

        var transactions = Field<TransactionData>("MoneyManager", "transactionData").GetTransactions();
        var booked = transactions.Where(t => t.Type != TransactionType.Commission).Select(t => (t.Type, t.Amount, t.Month));
        var upkeep = Enumerable.Repeat((TransactionType.Upkeep, -500f, 1), 6);
        var rents = new[] { 1500f, 0, 0, 0, 1200, 0 }.Select(rent => (TransactionType.Rent, rent, 1));
        Assert.Equal(rents.Prepend((TransactionType.Loan, 10000f, 1)).Append((TransactionType.Loan, -875f, 1)).Concat(upkeep).Append((TransactionType.Marketing, -4000f, 1)), booked);
        Assert.Equal("€ 54.825", game.Text("moneyText"));

        game.Run("click InformationButton");
        var cashflow = transactions.Sum(t => t.Amount).ToString("C0", System.Globalization.CultureInfo.CreateSpecificCulture("de-AT"));
        Assert.Equal("Cashflow: " + cashflow, game.Text("CashflowLabel"));
        Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void LowAndNoMoneyNoticesComeAndGoAndEightyFourDaysWithoutMoneyEndTheGame()
    {
        var game = new Game();
        game.Run("click InformationButton", "click MarketingButton", "slide CustomersSlider 5", "slide RatingSlider 3", "click CloseButton", "wait 28.5");
        Assert.Equal("€ 4.700", game.Text("moneyText"));
        Assert.Contains("\"Your balance is low!\"", game.Screen());

        game.Run("click FinancesButton", "click LoanButton", "click TakeLoanButton", "click CloseButton");
        Assert.DoesNotContain("\"Your balance is low!\"", game.Screen());

        game.Run("click InformationButton", "click MarketingButton", "slide CustomersSlider 20", "slide RatingSlider 5", "click CloseButton", "wait 29");
        Assert.Contains("\"You have no money!\"", game.Screen());
        game.Run("wait 80");
        Assert.DoesNotContain("#FailureContainer", game.Screen());
        game.Run("wait 5");
        Assert.Contains("#FailureContainer", game.Screen());
        Assert.Contains(".selected", game.Line("PauseButton"));

        game.Run("click RestartButton", "wait 0.1");
        Assert.Equal("€ 50.000", game.Text("moneyText"));
        Assert.Contains("MoneyGuyImage", game.Screen());
    }
}
