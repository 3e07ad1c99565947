/*
 * Pins down the exact rules behind the outdoor features. These are street line shape and
 * affordability, erase order and refunds, and the order in which parking spaces go to cars. They
 * also cover shopping list contents and the visited ratio. Finally they cover how the shopper's
 * planner uses beliefs and world state, and which shops GWorld returns. Several tests reach
 * private members by reflection and change the game's live data directly before reading the
 * result. GWorld is global, so any state a test adds to it is removed again in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static OutdoorJobTests;

public class OutdoorRuleTests
{
    /// <summary>
    /// Counts the dump lines of a tilemap that end with the given tile name.
    /// </summary>
    private static int Count(Game game, string map, string tile) => game.Run("tiles " + map).Split('\n').Count(l => l.EndsWith(" " + tile));

    [Fact]
    public void AStreetLineFollowsTheLongerAxisFromItsStartAndIsLaidOnlyWhenPaidInFull()
    {
        var game = new Game();
        var money = Game.Field<FloatVariable>(Game.Find<BuildCreator>("Build"), "mallMoney");
        // The drag spans 3 cells in x and 1 in y, so the line stays horizontal on the start row
        // and gives four tiles from x = -7 to -4.
        game.Run("click BuildButton", "click StreetBtn", "drag -6.5 -4.5 -3.5 -5.5");
        Assert.Equal("(-7, -5) Street\n(-6, -5) Street\n(-5, -5) Street\n(-4, -5) Street\n", game.Run("tiles Street"));
        // Here y changes more, so the line becomes a column at x = -9. Eight tiles at 30 each cost
        // 240.
        game.Run("drag -8.5 -0.5 -7.5 -3.5");
        Assert.Equal(4, game.Run("tiles Street").Split('\n').Count(l => l.StartsWith("(-9, ")));
        Assert.Equal(50000 - 8 * 30, money.Value);

        // A five-tile line costs 150. With 149 nothing is laid, not even part of the line, and the
        // preview is cleared.
        money.Value = 149;
        game.Run("drag -6.5 -1.5 -2.5 -1.5");
        Assert.Equal(8, Count(game, "Street", "Street"));
        Assert.Equal("", game.Run("tiles BuildPreview"));
        money.Value = 150;
        // With exactly 150 a right-to-left drag lays the line, bringing the total to 13 tiles and
        // the balance to 0.
        game.Run("drag -2.5 -1.5 -6.5 -1.5");
        Assert.Equal(13, Count(game, "Street", "Street"));
        Assert.Equal(0, money.Value);
        Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void TheEraserTakesTheTopTileFirstAndRefundsItsPrice()
    {
        var game = new Game();
        // A 50 grass and a 200 tree on the same cell cost 250 in all.
        game.Run("click BuildButton", "click GrassBtn", "tap -2.5 -2.5", "click TreeBtn", "tap -2.5 -2.5");
        Assert.Equal("€ 49.750", game.Text("moneyText"));

        game.Run("click EraseBtn", "point -1.5 -1.5", "wait 0.1", "point -2.5 -2.5", "wait 0.1");
        Assert.Equal("€ 200", Shown(game, "PricePreview"));
        // The tree on the Deco map sits on top and goes first, refunding 200. The next tap removes
        // the grass for 50, and the third finds nothing, leaving 50.000.
        game.Run("tap -2.5 -2.5");
        Assert.Equal("", game.Run("tiles Deco"));
        Assert.Equal("(-3, -3) Grass\n", game.Run("tiles Environment"));
        Assert.Equal("€ 49.950", game.Text("moneyText"));

        game.Run("tap -2.5 -2.5", "tap -2.5 -2.5");
        Assert.Equal("", game.Run("tiles Environment"));
        Assert.Equal("€ 50.000", game.Text("moneyText"));
        Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void CarsGetSpacesInTheirOrderAndAFreedSpaceGoesToTheCarWaitingLongest()
    {
        var game = new Game();
        var spawner = Game.Find<CustomerSpawner>("CustomerSpawner");
        var create = typeof(CustomerSpawner).GetMethod("CreateCustomer", BindingFlags.Instance | BindingFlags.NonPublic);
        // CreateCustomer is private and is called three times to fill the lot faster than spawning
        // would.
        for (int i = 0; i < 3; i++) create.Invoke(spawner, null);
        game.Run("wait 0.1");
        var manager = Game.Find<ParkingLotManager>("ParkingLotManager");
        var parked = Game.Field<Dictionary<Car, GameObject>>(manager, "parkedCars");
        var waiting = Game.Field<Queue<Car>>(manager, "waitingCars").ToArray();
        // Two cars hold the spaces at x = -5 and -4 and two more queue without a path.
        Assert.Equal(new[] { -5f, -4f }, parked.Values.Select(lot => lot.transform.position.x));
        Assert.Equal(2, waiting.Length);
        Assert.All(waiting, car => Assert.False(car.GetComponent<NavMeshAgent>().hasPath));

        var first = parked.Keys.First();
        // Freeing the first space sends the car at the head of the queue to (-5, -3). The second
        // queued car still has no path and the freed car leaves the dictionary.
        manager.FreeParkingLot(first);
        Assert.Equal(new Vector3(-5, -3), waiting[0].GetComponent<NavMeshAgent>().destination);
        Assert.False(waiting[1].GetComponent<NavMeshAgent>().hasPath);
        Assert.DoesNotContain(first, parked.Keys);
        Assert.Empty(game.Exceptions);
    }

    [Fact]
    public void AShoppingListHoldsTwoToAllProductsOnceWithMustHavesFirst()
    {
        // Each seed gives a different list. Every list must hold two to four distinct products
        // with priorities already in ascending order.
        for (int seed = 1; seed <= 6; seed++)
        {
            var game = new Game(seed: seed);
            game.Run("wait 4.5");
            var customers = Game.Field<CustomerDataList>(Game.Find<CustomerSpawner>("CustomerSpawner"), "customers");
            var list = customers.GetEntries()[0].ShoppingList;
            Assert.InRange(list.Count, 2, 4);
            Assert.Equal(list.Count, list.Select(e => e.ProductData).Distinct().Count());
            Assert.Equal(list.Select(e => e.ShoppingPriority).OrderBy(p => p), list.Select(e => e.ShoppingPriority));
        }
    }

    [Fact]
    public void TheVisitedRatioCountsMustHavesOnlyAndIsOneWithoutThem()
    {
        var game = new Game();
        game.Run("wait 4.5");
        var customer = GameObject.Find("Customer(Clone)").GetComponent<CustomerController>();
        var list = Game.Field<CustomerDataList>(Game.Find<CustomerSpawner>("CustomerSpawner"), "customers").GetEntries()[0].ShoppingList;
        var ratio = typeof(CustomerController).GetMethod("VisitedShoppingListRatio", BindingFlags.Instance | BindingFlags.NonPublic);
        // Edits the first customer's list in place and expects the controller's ratio to reflect
        // the change.
        list.Clear();
        list.Add(new ShoppingListEntry(null, ShoppingPriority.MustHave) { Visited = true });
        list.Add(new ShoppingListEntry(null, ShoppingPriority.MustHave));
        list.Add(new ShoppingListEntry(null, ShoppingPriority.Curious) { Visited = true });
        // One of two must-haves is visited, giving 0.5. The visited curious entry does not count.
        Assert.Equal(0.5f, ratio.Invoke(customer, null));
        list.RemoveRange(0, 2);
        // With only the curious entry left there are no must-haves, and the ratio is 1.
        Assert.Equal(1f, ratio.Invoke(customer, null));
    }

    [Fact]
    public void TheShopperPlansForClothesOnlyOnceItsBeliefsOrTheWorldPutItAtTheMall()
    {
        var game = new Game();
        var shopper = GameObject.Find("Shopper").GetComponent<Customer>();
        var actions = shopper.GetComponents<GAction>().ToList();
        var clothes = new Dictionary<string, int> { ["hasClothes"] = 1 };
        // Plans for the goal hasClothes = 1 from the shopper's own actions and returns their type
        // names, or null when there is no plan.
        string[] Plan(WorldStates beliefs) => new GPlanner().plan(actions, clothes, beliefs)?.Select(a => a.GetType().Name).ToArray();

        Assert.Null(Plan(new WorldStates()));
        // Setting atMall in the global world is enough for a plan. The finally block removes it
        // again so later tests see a clean world.
        GWorld.Instance.GetWorld().SetState("atMall", 1);
        try
        {
            Assert.Equal(new[] { "GoToShop" }, Plan(new WorldStates()));
        }
        finally
        {
            GWorld.Instance.GetWorld().RemoveState("atMall");
        }

        Assert.Contains("Reached mall", game.Run("wait 2.7"));
        // Reaching the mall sets the shopper's own belief to 5, which then yields the same plan
        // without any world state.
        Assert.Equal(5, shopper.beliefs.GetStates()["atMall"]);
        Assert.Equal(new[] { "GoToShop" }, Plan(shopper.beliefs));
    }

    [Fact]
    public void GWorldMatchesRunningShopsOfCategoryAndRatingInTheCurrentSceneOnly()
    {
        var game = new Game();
        var clothes = GameObject.Find("Shopper").GetComponent<GoToShop>().shopCategoryData;
        var shoes = GameObject.Find("Shopper").GetComponent<GoToShoesShop>().shopCategoryData;
        var lots = GameObject.Find("Shops").transform;
        // Child 0 is the clothes shop and child 4 the shoe shop, and no clothes shop has rating 2.
        Assert.Same(lots.GetChild(0).gameObject, GWorld.Instance.VisitShop(clothes, 1));
        Assert.Same(lots.GetChild(4).gameObject, GWorld.Instance.VisitShop(shoes, 1));
        Assert.Null(GWorld.Instance.VisitShop(clothes, 2));

        // Ending the clothes shop's contract leaves no running clothes shop to match.
        game.Run("tap 1.5 2.5", "click TerminateContractButton", "click YesButton");
        Assert.Null(GWorld.Instance.VisitShop(clothes, 1));

        // A fresh Game returns the new scene's child 0, so no object is kept from the previous
        // scene.
        new Game();
        var shop = GWorld.Instance.VisitShop(GameObject.Find("Shopper").GetComponent<GoToShop>().shopCategoryData, 1);
        Assert.Same(GameObject.Find("Shops").transform.GetChild(0).gameObject, shop);
    }
}
