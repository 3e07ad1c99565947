/*
 * Plays the outdoor features through scripted Game commands and reads the results from the object,
 * tile and screen dumps. The areas covered are tile building and erasing with their prices, cars
 * and parking spaces, customers entering and leaving shops, the customer info panel and the
 * shopper and walker agents. Where and Shown parse the `objects` listing, so several tests find
 * positions by the rounded coordinates printed there. Many tests end by asserting that no
 * exception was logged during the run.
 */
using System;
using System.Linq;
using NavMeshPlus.Components;
using UnityEngine;
using Xunit;

/// <summary>The jobs outdoors and of the people: building outside, customers and cars, customer information, re-planning, the shopper, the walker.</summary>
public class OutdoorJobTests
{
    /// <summary>The positions the `objects` command shows for the active objects with this name.</summary>
    public static string[] Where(Game game, string name) =>
        game.Run("objects").Split('\n').Where(l => l.StartsWith(name + " ")).Select(l => l.Substring(name.Length + 1).Trim()).ToArray();

    /// <summary>The world text the `objects` command shows on the first active object with this name, or null.</summary>
    public static string Shown(Game game, string name) => Where(game, name).FirstOrDefault()?.Split('"') is { Length: 3 } parts ? parts[1] : null;

    /// <summary>
    /// Both cases place on the tile at cell (-3, -3) and take the price off the balance: grass
    /// costs 50 and a tree 200, each from 50.000.
    /// </summary>
    [Theory]
    [InlineData("GrassBtn", "Environment", "(-3, -3) Grass", "-€ 50", "€ 49.950")]
    [InlineData("TreeBtn", "Deco", "(-3, -3) Tree", "-€ 200", "€ 49.800")]
    public void BuildMenuTogglesAndATapPlacesTheChosenTileForItsPrice(string button, string map, string tile, string price, string balance)
    {
        var game = new Game();
        Assert.DoesNotContain("#" + button, game.Screen());
        // Pointing and then waiting a moment lets the preview follow the cursor, so the price
        // shows before anything is placed.
        game.Run("click BuildButton", "click " + button, "point -2.5 -2.5", "wait 0.1");
        Assert.Equal(price, Shown(game, "PricePreview"));

        // World point -2.5 lies in cell -3. Placing also leaves a price tag and triggers exactly
        // one navigation mesh rebuild.
        game.Run("tap -2.5 -2.5");
        Assert.Contains(tile, game.Run("tiles " + map));
        Assert.Equal(balance, game.Text("moneyText"));
        Assert.Equal(price, Shown(game, "PriceTag(Clone)"));
        Assert.Equal(1, Game.Find<NavMeshSurface>("NavMesh").buildCount);

        // After Cancel a tap places nothing and leaves the balance unchanged. BuildButton then
        // closes the menu again, so its tool buttons leave the screen.
        game.Run("key Cancel", "tap 1.5 -1.5", "click BuildButton");
        Assert.Null(Shown(game, "PricePreview"));
        Assert.Equal("", game.Run("tiles BuildPreview"));
        Assert.Equal(balance, game.Text("moneyText"));
        Assert.DoesNotContain("#" + button, game.Screen());
        Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void DraggingAStreetLaysTheWholeLineForItsPrice()
    {
        var game = new Game();
        // The drag covers cells x = -7 to -3 on one row, which is five tiles. The balance falls by
        // 150, or 30 per street tile.
        game.Run("click BuildButton", "click StreetBtn", "drag -6.5 -4.5 -2.5 -4.5");
        Assert.Equal(5, game.Run("tiles Street").Split('\n').Count(l => l.EndsWith("Street")));
        Assert.Equal("€ 49.850", game.Text("moneyText"));
        Assert.Equal("", game.Run("tiles BuildPreview"));
        Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void AParkingTileBecomesASpaceCarsUseAndTheEraserTakesItBackForARefund()
    {
        var game = new Game();
        // The marketing slider sets the customer flow before the parking space is built.
        game.Run("click InformationButton", "click MarketingButton", "slide CustomersSlider 2", "click CloseButton");
        // A parking space costs 500 and appears as an indented ParkingLot clone in the listing.
        game.Run("click BuildButton", "click ParkingBtn", "tap -2.5 -2.5", "key Cancel");
        Assert.Equal("€ 49.500", game.Text("moneyText"));
        Assert.Equal(new[] { "[ParkingLot] (-2.5, -2.5)" }, Where(game, "    ParkingLot(Clone)"));

        game.Run("wait 12");
        Assert.Contains("(-2.5, -2.5)", Where(game, "Car(Clone)"));

        // Pointing elsewhere first makes the eraser preview refresh on the target, where it shows
        // the 500 refund.
        game.Run("click EraseBtn", "point -1.5 -1.5", "wait 0.1", "point -2.5 -2.5", "wait 0.1");
        Assert.Equal("€ 500", Shown(game, "PricePreview"));
        game.Run("tap -2.5 -2.5");
        // The expected balance is the starting 50.000 plus LotScene.Commission, so the full
        // parking price came back. The space's tile is gone from the Street map and the spawner is
        // back to two parking lots.
        Assert.Equal(MoneyJobTests.Euro(50000 + LotScene.Commission), game.Text("moneyText"));
        Assert.Equal("", game.Run("tiles Street"));
        Assert.Equal(2, Game.Field<GameObjectList>(Game.Find<CustomerSpawner>("CustomerSpawner"), "parkingLots").Value.Count);
        Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void ASpaceErasedUnderAParkedCarIsNotHandedOutAgainWhenThatCarLeaves()
    {
        var game = new Game();
        game.Run("click InformationButton", "click MarketingButton", "slide CustomersSlider 10", "click CloseButton");
        // Two spaces are built so that another one is still free after the occupied one is erased.
        game.Run("click BuildButton", "click ParkingBtn", "tap -2.5 -2.5", "tap -1.5 -2.5", "key Cancel", "wait 14");
        Assert.Contains("(-2.5, -2.5)", Where(game, "Car(Clone)"));

        game.Run("click EraseBtn", "tap -2.5 -2.5", "key Cancel");
        // First waits for the parked car to leave the erased space. The second wait is expected to
        // run out its 60-second limit without any car being sent to that space.
        game.WaitUntil(() => !Where(game, "Car(Clone)").Contains("(-2.5, -2.5)"));
        game.WaitUntil(() => Where(game, "Car(Clone)").Contains("(-2.5, -2.5)"), 60);
        Assert.DoesNotContain("(-2.5, -2.5)", Where(game, "Car(Clone)"));
        Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void CarsParkCustomersShopAndLeaveWhileSpacesAndTheMonthsAllowanceLast()
    {
        var game = new Game();
        game.Run("wait 1");
        // The first car takes the space at (-5, -3) and the second takes (-4, -3) within seven
        // seconds.
        Assert.Equal(new[] { "(-5, -3)" }, Where(game, "Car(Clone)"));
        game.Run("wait 6");
        Assert.Equal(new[] { "(-5, -3)", "(-4, -3)" }, Where(game, "Car(Clone)"));
        Assert.Single(Where(game, "Customer(Clone)"));

        // By 27 seconds every car and customer has left. A positive commission shows that the
        // visit ended in a purchase.
        game.Run("wait 20");
        Assert.Empty(Where(game, "Car(Clone)"));
        Assert.Empty(Where(game, "Customer(Clone)"));
        var transactions = Game.Field<TransactionData>(Game.Find<BuildCreator>("Build"), "transactionList").GetTransactions();
        Assert.Contains(transactions, t => t.Type == TransactionType.Commission && t.Amount > 0);
        game.Run("click InformationButton");
        Assert.Equal("Customers: 0", game.Text("NumberOfCustomersLabel"));
        Assert.Equal("Shopping List: 1", game.Text("ShoppingListFullfilmentLabel"));

        // Four more seconds bring a new car, so spawning continues after the first visit.
        game.Run("click CloseButton", "wait 4");
        Assert.Single(Where(game, "Car(Clone)"));
        Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void TappingACustomerShowsNameShoppingListAndSatisfactionAndFollowsTheTrip()
    {
        var game = new Game();
        // Pausing keeps the customer in place so the tap at its listed position hits it.
        game.Run("wait 4.5", "click PauseButton");
        var at = Where(game, "Customer(Clone)").Single().Trim('(', ')').Split(", ");
        game.Run($"tap {at[0]} {at[1]}");
        Assert.Matches(@"^\w+ \w+$", game.Text("Name"));
        // The list shows two to four entries that are still unticked, counted as empty or curious
        // checkmarks, and the bar starts half full.
        Assert.InRange(Regex(game.Screen(), "Checkmark bg=EmptyCheckmark|Checkmark bg=Curious"), 2, 4);
        Assert.Contains("width=50%", game.Line("Bar"));

        // With time running again the panel stays open and one entry becomes ticked, so the panel
        // keeps updating during the trip.
        game.Run("click NormalButton", "wait 7");
        Assert.Contains("#CustomerInfoContainer", game.Screen());
        Assert.Equal(1, Regex(game.Screen(), "FilledCheckmark"));
        Assert.Empty(game.Exceptions);
    }

    /// <summary>
    /// Counts the matches of the pattern in the screen dump.
    /// </summary>
    private static int Regex(string text, string pattern) => System.Text.RegularExpressions.Regex.Matches(text, pattern).Count;

    [Fact]
    public void WhenAContractEndsTheCustomerInsideIsPutBackOnTheStreet()
    {
        var game = new Game();
        // At 8.5 seconds the customer stands inside a shop at y ≈ 2.14.
        game.Run("wait 8.5");
        var customer = GameObject.Find("Customer(Clone)");
        var shop = customer.transform.position;
        Assert.Equal(2.14f, shop.y, 2);

        // Tapping 0.8 to the right at y 2.8 selects that shop's lot. Invariant formatting keeps
        // the decimal point in the command whatever the culture.
        var log = game.Run(FormattableString.Invariant($"tap {shop.x + 0.8f} 2.8"), "click TerminateContractButton", "click YesButton");
        Assert.Contains("Placed on street", log);
        var street = customer.transform.position;
        // Ending the contract moves the customer down to the street at y ≈ 1.5. One second later
        // it has walked three to four units on.
        Assert.Equal(1.5f, street.y, 1);
        game.Run("wait 1");
        Assert.InRange(Vector3.Distance(street, customer.transform.position), 3f, 4f);
        Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void WhenTheShopCatchesFireTheCustomerInsideIsPutBackOnTheStreet()
    {
        var game = new Game();
        game.Run("wait 8.5");
        var customer = GameObject.Find("Customer(Clone)");
        var lot = LotScene.At((int)customer.transform.position.x);
        // Raising maintenance from 99 turns the lot into a disaster, and the customer inside is
        // moved to the street at once.
        lot.GetLotInformation().MaintenanceLevel = 99;
        lot.IncreaseMaintenanceLevel();
        Assert.Equal(LotState.Disaster, lot.GetLotState());
        Assert.Equal(1.5f, customer.transform.position.y, 1);
        game.Run("wait 4.5");
        Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void TheCommissionOfAPurchaseIsPaidIntoTheBalance()
    {
        var game = new Game();
        // Single requires exactly one commission so far, and the balance must differ from 50000 by
        // exactly that amount.
        game.WaitUntil(() => LotScene.Transactions.Any(t => t.Type == TransactionType.Commission));
        var commission = LotScene.Transactions.Single(t => t.Type == TransactionType.Commission).Amount;
        Assert.True(commission > 0);
        Assert.Equal(50000 + commission, LotScene.Money);
    }

    [Fact]
    public void AReplanKeepsTheEntriesStillToBuyAfterOneWasBought()
    {
        var game = new Game();
        game.Run("wait 8.5");
        var customer = Game.Find<CustomerController>("Customer(Clone)");
        var data = (CustomerData)typeof(CustomerController).GetProperty("CustomerData").GetValue(customer);
        // Every entry is made a must-have and the first one is marked bought before the replan.
        foreach (var entry in data.ShoppingList) entry.ShoppingPriority = ShoppingPriority.MustHave;
        data.ShoppingList[0].Visited = true;
        // An expired contract that matches no shop makes the customer plan again. The plan is
        // expected to hold as many entries as the whole list.
        customer.ContractExpired(new ContractData());
        Assert.Equal(data.ShoppingList.Count, data.ShoppingPlan.Count);
    }

    [Fact]
    public void WhenAnotherShopsContractEndsTheCustomerInAShopDoesNotBuyTheSameEntryAgain()
    {
        var game = new Game();
        game.Run("wait 8.5");
        var customer = Game.Find<CustomerController>("Customer(Clone)");
        var data = (CustomerData)typeof(CustomerController).GetProperty("CustomerData").GetValue(customer);
        var entry = data.CurrentEntry;
        // Chooses the shop the customer is not in: a customer left of x = 2.5 means the other shop
        // is tapped at 5.8, otherwise at 0.8.
        var other = customer.transform.position.x < 2.5f ? "5.8" : "0.8";
        game.Run($"tap {other} 2.8", "click TerminateContractButton", "click YesButton", "wait 4.5");
        // The entry the customer was buying is marked visited, and the customer moves to another
        // entry instead of repeating it.
        Assert.True(entry.Visited);
        Assert.NotSame(entry, data.CurrentEntry);
    }

    [Fact]
    public void TheShopperPlansArriveClothesShoesAndWalksToEachTarget()
    {
        var game = new Game();
        var log = game.Run("wait 8");
        // (?s) lets the pattern span lines, so the three log messages must appear in this order.
        Assert.Matches("(?s)Reached mall.*Performed shopping.*Performed shoe shopping", log);
        // Child 4 of Shops is the shoe shop, and the shopper ends standing exactly on it.
        var shoes = GameObject.Find("Shops").transform.GetChild(4).position;
        Assert.Equal(shoes, GameObject.Find("Shopper").transform.position);
        Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void TheWalkerWalksToItsDestination()
    {
        var game = new Game();
        game.Run("wait 1");
        // After one second the walker is 3.5 to 4 units from (-8, -2), and by four seconds it has
        // reached (3, 0.5).
        Assert.InRange(Vector3.Distance(new Vector3(-8, -2), GameObject.Find("Walker").transform.position), 3.5f, 4f);
        game.Run("wait 3");
        Assert.Equal(new[] { "(3, 0.5)" }, Where(game, "Walker"));
    }
}
