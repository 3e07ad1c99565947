/*
 * Drives the running scene through text commands on a Game (tap, click, hover, wait, key) and
 * checks both the screen dump and the lot scripts behind it. LotScene reaches those scripts by
 * reading private fields off the TileClicker on the main camera: the lot dictionary, the balance
 * and the transaction list. Its extension helpers count elements in the screen dump and step time
 * one day at a time. Each test builds a new Game, so every expectation starts from the scene's own
 * layout, with lots A to F on row y = 2 and a balance of 50,000.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UIElements;
using Xunit;

/// <summary>The lots of the running scene by their cell on row y = 2 (A at 0 and 1, B 2, C 3, D 4, E 5, F 6), and what the scripts hold.</summary>
public static class LotScene
{
    /// <summary>
    /// Every LotScene lookup starts here, so the TileClicker must sit on the object named "Main
    /// Camera".
    /// </summary>
    private static TileClicker Clicker => Game.Find<TileClicker>("Main Camera");

    /// <summary>
    /// The null-conditional lets a cell whose dictionary entry is null return null instead of
    /// throwing. The released-cell tests rely on this when they assert null. Lot A answers for both
    /// x = 0 and x = 1.
    /// </summary>
    public static LotManager At(int x) =>
        Game.Field<Dictionary<Vector3Int, BuildingHandler>>(Clicker, "lots")[new Vector3Int(x, 2, 0)]?.GetComponent<LotManager>();

    /// <summary>
    /// Throws if the cell has no lot, so only call it for cells that still hold one.
    /// </summary>
    public static LotState State(int x) => At(x).GetLotState();

    /// <summary>
    /// Reads the live FloatVariable, so each call sees the balance at that moment, not a snapshot.
    /// </summary>
    public static float Money => Game.Field<FloatVariable>(Clicker, "mallMoney").Value;

    public static List<TransactionDetails> Transactions => Game.Field<TransactionData>(Clicker, "transactionData").GetTransactions();

    /// <summary>The commissions booked so far; the shoppers' lists are shuffled, so what they buy varies.</summary>
    public static float Commission => Transactions.Where(t => t.Type == TransactionType.Commission).Sum(t => t.Amount);

    /// <summary>
    /// The overlay tilemap is a private field of the OverlayManager under the lot's object, read
    /// through Game.Field.
    /// </summary>
    public static Tilemap Overlay(int x) => Game.Field<Tilemap>(At(x).GetComponentInChildren<OverlayManager>(), "overlayTilemap");

    /// <summary>
    /// Gives null where no tile is set, so an assertion can tell a missing overlay from a wrong
    /// one.
    /// </summary>
    public static string Tile(Tilemap map, int x, int y = 2) => map.GetTile(new Vector3Int(x, y, 0))?.name;

    /// <summary>
    /// Carriage returns are stripped so expectations can be written with "\n" alone.
    /// </summary>
    public static string Tiles(this Game game, string map) => game.Run("tiles " + map).Replace("\r", "");

    /// <summary>
    /// The element must be followed by a space or end the line. "#LotInfo " therefore counts, while
    /// "#LotInfoScrollView" does not add to the LotInfo count.
    /// </summary>
    public static int Count(this string screen, string element) =>
        screen.Split('\n').Count(l => l.Contains("#" + element + " ") || l.TrimEnd().EndsWith("#" + element));

    /// <summary>
    /// Advances one "wait 1" at a time, at most `days` times, and stops as soon as the condition
    /// holds. It never fails on its own, so callers assert the state afterwards.
    /// </summary>
    public static void WaitUntil(this Game game, System.Func<bool> done, int days = 90)
    {
        for (int i = 0; i < days && !done(); i++) game.Run("wait 1");
    }
}

/// <summary>The lot jobs through the real scene: shops list, mall information, selection, contracts, realtor, offers,
/// moving in, maintenance, disaster, overlays, notifications, lot building, new lots.</summary>
public class LotJobTests
{
    [Fact]
    public void ShopsListShowsEveryLotAndARowSelectsItsLot()
    {
        var game = new Game();
        game.Run("click InformationButton", "click ShopsButton");
        // There are six rows for seven cells because lot A covers cells 0 and 1. Rows follow lot
        // order A to F, so row 2 is the empty lot B and row 4 is D with 91% wear.
        Assert.Equal(6, game.Screen().Count("LotInfo"));
        Assert.Equal(("Clothes Shop 1", "Clothes", "€ 1.500", "4"), (game.Text("ShopName"), game.Text("ShopCategory"), game.Text("RentLabel"), game.Text("ContractLength")));
        Assert.Equal("This lot is empty!", game.Text("ShopName", 2));
        Assert.Contains("width=91%", game.Line("CurrentMaintenance", 4));

        // Row 2 is lot B at cell 2. Choosing it closes the list, opens B's empty panel and moves
        // the selection highlight onto (2, 2).
        game.Run("click LotInfo 2");
        Assert.DoesNotContain("#LotInfoScrollView", game.Screen());
        Assert.Contains("#EmptyInfoContainer", game.Screen());
        Assert.Equal("(2, 2) selectedLotTile\n", game.Tiles("SelectionHighlight"));
    }

    [Fact]
    public void MallInformationShowsRatingSatisfactionShopsAndTheRatingBreakdownOnHover()
    {
        var game = new Game();
        // Tapping lot A and then a point off the lot row brings up the mall information rather
        // than a lot panel.
        game.Run("tap 0.5 2.5", "tap 3 0.5");
        Assert.Equal("Active shops: 2 / 6", game.Text("ActiveShopsLabel"));
        Assert.Contains("width=100%", game.Line("Bar"));
        Assert.Contains("#RatingTrendIndicator", game.Screen());
        Assert.Equal(1, game.Screen().Count("StarsContainer"));

        game.Run("hover MallRating");
        Assert.Equal("Average shop rating: 1,00", game.Text("AverageShopLabel"));
        Assert.Equal("Category variety: 2 / 2", game.Text("CategoryVarietyLabel"));
        game.Run("unhover MallRating", "tap 2.5 2.5", "tap 3 5");
        Assert.DoesNotContain("#RatingInfoContainer", game.Screen());
        Assert.Contains("#MallInfoContainer", game.Screen());
    }

    [Theory]
    [InlineData("0.5", "ContractInfoContainer", "26%", "(0, 2) selectedLotTile\n(1, 2) selectedLotTile\n")]
    [InlineData("2.5", "EmptyInfoContainer", "16%", "(2, 2) selectedLotTile\n")]
    [InlineData("4.5", "UnplaceableContainer", "91%", "(4, 2) selectedLotTile\n")]
    [InlineData("5.5", "ContractInfoContainer", "94%", "(5, 2) selectedLotTile\n")]
    [InlineData("6.5", "LotDestroyedContainer", "100%", "(6, 2) selectedLotTile\n")]
    public void TappingALotShowsThePanelOfItsStateWithMaintenanceAndUpkeep(string x, string panel, string wear, string highlight)
    {
        var game = new Game();
        game.Run($"tap {x} 2.5");
        Assert.Contains("#" + panel, game.Screen());
        Assert.Contains("width=" + wear, game.Line("CurrentMaintenance"));
        Assert.Equal("Monthly upkeep: € 500", game.Text("UpkeepLabel"));
        Assert.Equal(highlight, game.Tiles("SelectionHighlight"));
    }

    [Fact]
    public void ContractPanelRenewsAutoRenewsAndTerminatesWithCompensation()
    {
        var game = new Game();
        // With auto-renew on, the manual renew button is disabled.
        game.Run("tap 0.5 2.5", "click AutoRenewContractButton");
        Assert.Contains("(disabled)", game.Line("RenewContractButton"));
        Assert.Contains(".selected", game.Line("AutoRenewContractButton"));
        Assert.True(LotScene.At(0).GetContractData().AutoRenew);

        // Auto-renew is switched off again, and waiting 28.6 days makes the renew button usable.
        game.Run("click AutoRenewContractButton", "wait 28.6", "click RenewContractButton");
        Assert.False(LotScene.At(0).GetContractData().AutoRenew);
        Assert.Equal("Do you want to renew\\nthis contract for 12 months?", game.Text("DescriptionLabel"));
        game.Run("click YesButton");
        // The contract started at 4 months, one month end brings it to 3, and the renewal adds 12,
        // which gives 15.
        Assert.Equal("15m left", game.Text("Length"));
        Assert.Contains("(disabled)", game.Line("RenewContractButton"));

        float money = LotScene.Money;
        game.Run("click TerminateContractButton");
        Assert.EndsWith("compensation of € 16.875", game.Text("DescriptionLabel"));
        game.Run("click YesButton");
        // Termination pays the quoted compensation from the balance and books it as one negative
        // transaction of the same amount.
        Assert.Equal(money - 16875, LotScene.Money);
        Assert.Equal(-16875, LotScene.Transactions.Last().Amount);
        Assert.Contains("#EmptyInfoContainer", game.Screen());
        Assert.Equal(LotState.Empty, LotScene.State(0));
    }

    [Fact]
    public void RealtorIsChosenFilteredAndHiredForAnEmptyLot()
    {
        var game = new Game();
        game.Run("tap 2.5 2.5", "click OrderRealtorButton");
        // At the starting balance none of the three realtors is disabled.
        var selects = game.Screen().Split('\n').Where(l => l.Contains("#SelectButton")).ToArray();
        Assert.Equal(3, selects.Length);
        Assert.DoesNotContain(selects, l => l.Contains("(disabled)"));

        game.Run("click SelectButton 1");
        // Realtor 1 shows a promise text and no product toggles.
        Assert.Contains("promised", game.Text("FilterLabel"));
        Assert.DoesNotContain("#ToggleLabel", game.Screen());
        game.Run("click BackButton", "click SelectButton 3");
        // Split('"')[1] takes the first quoted text on each toggle line, which is the label that
        // is shown.
        Assert.Equal(new[] { "Shirt", "Jeans", "Sneakers", "Boots" }, game.Screen().Split('\n').Where(l => l.Contains("#ToggleLabel")).Select(l => l.Split('"')[1]));

        // With toggles 1 and 2 both on, the hire button is disabled. Turning toggle 2 off again
        // leaves only the first, which the order records as "Shoes".
        game.Run("click BackButton", "click SelectButton 2", "click ToggleLabel 1", "click ToggleLabel 2");
        Assert.Contains("(disabled)", game.Line("HireButton"));
        game.Run("click ToggleLabel 2", "click HireButton");
        // 50,000 minus the 2,500 hire leaves 47,500.
        Assert.Equal(47500, LotScene.Money);
        Assert.Equal(LotState.Realtor, LotScene.State(2));
        Assert.Equal(new[] { "Shoes" }, LotScene.At(2).GetRealtorOrder().SelectedFilters);
        Assert.Contains("#NoOffersContainer", game.Screen());
    }

    [Fact]
    public void OffersArriveAfterTheRealtorsDaysAndAreSignedSearchedAgainOrDismissed()
    {
        var game = new Game();
        foreach (var x in new[] { "2.5", "3.5" }) game.Run($"tap {x} 2.5", "click OrderRealtorButton", "click SelectButton 2", "click HireButton");
        // After 6.5 days B is still waiting. By 7.7 days the offers have arrived and a
        // notification says so.
        game.Run("wait 6.5");
        Assert.Equal(LotState.Realtor, LotScene.State(2));
        game.Run("wait 1.2");
        Assert.Equal("The realtor found new offers!", game.Text("NotificationText"));

        game.Run("click SeeOffersButton");
        Assert.Equal(3, game.Screen().Count("Offer"));
        Assert.Equal("Search again (€ 2.500)", game.Text("RenewOffersButton"));
        game.Run("click DismissButton");
        Assert.Equal(LotState.Empty, LotScene.State(3));

        game.Run("tap 2.5 2.5", "click SeeOffersButton", "click RenewOffersButton");
        // Two hires and one "Search again" at 2,500 each take 7,500 from the 50,000.
        Assert.Equal(50000 - 3 * 2500, LotScene.Money);
        Assert.Equal(LotState.Realtor, LotScene.State(2));
        game.Run("wait 7.2", "tap 2.5 2.5", "click SeeOffersButton");
        var shop = game.Text("NameLabel");
        game.Run("click SignButton");
        Assert.Equal(LotState.MovingIn, LotScene.State(2));
        // The signed shop's name becomes the contract's name, and its length reads "Moving in"
        // until it opens.
        Assert.Equal((shop, "Moving in"), (game.Text("Name"), game.Text("Length")));
    }

    [Fact]
    public void SignedShopMovesInRunsCountsDownAndExpiredContractsLeaveTheLotEmpty()
    {
        var game = new Game();
        // The first offer is signed, and a tap off the row closes the panel before time runs.
        game.Run("tap 2.5 2.5", "click OrderRealtorButton", "click SelectButton 1", "click HireButton", "wait 7.2",
                 "click SeeOffersButton", "click SignButton 1", "tap 3 0.5", "wait 27");
        var contract = LotScene.At(2).GetContractData();
        int months = contract.ContractLength;
        Assert.Equal(LotState.MovingIn, LotScene.State(2));
        game.Run("wait 2.2");
        Assert.Equal(LotState.Contract, LotScene.State(2));

        // After 56 more days two month ends have passed, so the length is two months lower.
        game.Run("wait 56");
        Assert.Equal(months - 2, contract.ContractLength);
        Assert.Contains("The contract will end soon!", game.Screen());
        // Lot A, which showed 4 months at the start, is down to 1. Its first child SpriteRenderer
        // now shows the "Expiring" sprite.
        Assert.Equal(1, LotScene.At(0).GetContractData().ContractLength);
        var expiring = LotScene.At(0).GetComponentInChildren<SpriteRenderer>();
        Assert.True(expiring.enabled && expiring.sprite.name == "Expiring");

        // Auto-renew is off by default, so when A's last month ends the lot becomes empty and its
        // shop data is cleared.
        game.Run("wait 29");
        Assert.Equal(LotState.Empty, LotScene.State(0));
        Assert.Null(LotScene.At(0).GetContractData().ShopData);
        Assert.Contains("This lot is empty!", game.Screen());
    }

    [Fact]
    public void RenovationCostsMoneyLowersWearDailyAndReturnsTheLotToItsState()
    {
        var game = new Game();
        game.Run("tap 2.5 2.5");
        // The empty lot B with 16% wear cannot be renovated. Lot D at 91% can.
        Assert.Contains("(disabled)", game.Line("RenovateButton"));
        game.Run("tap 4.5 2.5");
        Assert.Equal("Renovate\\n(€ 14.313)", game.Text("RenovateButton"));

        game.Run("click RenovateButton", "tap 4.5 2.5");
        // 50,000 minus the shown price of 14,313 gives about 35,687. The range allows for the
        // shown price being rounded.
        Assert.InRange(LotScene.Money, 35686, 35688);
        Assert.Equal(TransactionType.Renovation, LotScene.Transactions.Last().Type);
        Assert.Contains("#RenovationContainer", game.Screen());
        Assert.Equal("Renovation in progress...", game.Text("RenovateButton"));
        game.Run("wait 5.5");
        // After 5.5 days D's wear has fallen from 91 by one to four steps of 5.
        Assert.InRange(LotScene.At(4).GetLotInformation().MaintenanceLevel, 91 - 4 * 5, 91 - 5);

        game.Run("tap 3 0.5");
        // WaitUntil stops after 90 days at most. A renovation still running by then fails the
        // assertion on the next line.
        game.WaitUntil(() => LotScene.State(4) != LotState.Renovating);
        Assert.Equal(LotState.Empty, LotScene.State(4));
        // A finished renovation leaves the lot empty with no wear at all.
        Assert.Equal(0, LotScene.At(4).GetLotInformation().MaintenanceLevel);
        Assert.Contains("Renovation completed", game.Screen());
    }

    [Fact]
    public void WornLotCatchesFireLosesItsContractAndIsFixedThenRenovatedToEmpty()
    {
        var game = new Game();
        // After 57 days the worn lot E still runs its contract. By 58.2 days it has caught fire
        // and lost its shop.
        game.Run("wait 57");
        Assert.Equal(LotState.Contract, LotScene.State(5));
        game.Run("wait 1.2");
        Assert.Equal(LotState.Disaster, LotScene.State(5));
        Assert.Null(LotScene.At(5).GetContractData().ShopData);
        Assert.Contains("A fire broke out in a lot!", game.Screen());

        game.Run("tap 5.5 2.5");
        Assert.Equal("Fire department\\n(€ 25.000)", game.Text("FixDisaster"));
        float money = LotScene.Money;
        // The fire department costs exactly the 25,000 on its button. The lot then counts as
        // destroyed, and the fire notice goes away.
        game.Run("click FixDisaster");
        Assert.Equal(money - 25000, LotScene.Money);
        Assert.Equal(LotState.Destroyed, LotScene.State(5));
        Assert.Contains("#LotDestroyedContainer", game.Screen());
        Assert.DoesNotContain("A fire broke out", game.Screen());

        // The destroyed panel is still open, so the renovate button can be clicked without tapping
        // the lot again.
        game.Run("click RenovateButton");
        game.WaitUntil(() => LotScene.State(5) != LotState.Renovating);
        Assert.Equal(LotState.Empty, LotScene.State(5));
    }

    [Fact]
    public void OverlaysShowEachStateAndWearBand()
    {
        var game = new Game();
        // One entry per cell, with lot A's two cells both showing Wear1. Wear 26% shows Wear1, 16%
        // shows Wear0 and 91 to 94% show Wear4.
        Assert.Equal(new[] { "Wear1", "Wear1", "Wear0", "Wear0", "Wear4", "Wear4", "Destroyed" },
            new[] { 0, 1, 2, 3, 4, 5, 6 }.Select(x => LotScene.Tile(LotScene.Overlay(x), x)));
        // The empty lot B shows a buzzing phone sprite.
        var phone = LotScene.At(2).GetComponentInChildren<SpriteRenderer>();
        Assert.True(phone.enabled && phone.sprite.name == "Phone" && LotScene.At(2).GetComponentInChildren<Animator>().GetBool("PhoneIsBuzzing"));

        game.Run("tap 4.5 2.5", "click RenovateButton");
        Assert.Equal("Renovation", LotScene.Tile(LotScene.Overlay(4), 4));
        // A renovation switches the overlay tile and starts the dust particles.
        Assert.True(Game.Field<ParticleSystem>(LotScene.At(4).GetComponentInChildren<OverlayManager>(), "dustParticles").isPlaying);

        game.Run("tap 2.5 2.5", "click OrderRealtorButton", "click SelectButton 1", "click HireButton", "wait 0.1");
        var seen = new HashSet<string>();
        // Sampling eight times, 0.1 day apart, must catch more than two different sprites that all
        // start with "Realtor", so the sprite animates while the realtor works.
        for (int i = 0; i < 8; i++, game.Run("wait 0.1")) seen.Add(phone.sprite.name);
        Assert.True(seen.Count > 2 && seen.All(s => s.StartsWith("Realtor")));
        game.Run("wait 7");
        Assert.Equal("Offers", phone.sprite.name);
        game.Run("click SeeOffersButton", "click SignButton");
        Assert.Equal("MovingIn", LotScene.Tile(LotScene.Overlay(2), 2));

        // After 51 more days, 58.9 days in all, lot E shows the worst wear band and its fire
        // particles are playing.
        game.Run("wait 51");
        Assert.Equal("Wear5", LotScene.Tile(LotScene.Overlay(5), 5));
        Assert.True(Game.Field<ParticleSystem>(LotScene.At(5).GetComponentInChildren<OverlayManager>(), "fireParticles").isPlaying);
    }

    [Fact]
    public void NotificationsRunTheirActionExpireAndGoWhenResolved()
    {
        var game = new Game();
        // The tap off the row closes panels, so after 7.2 days the offers notice is the only
        // notification on screen.
        game.Run("tap 4.5 2.5", "click RenovateButton", "tap 2.5 2.5", "click OrderRealtorButton", "click SelectButton 1", "click HireButton", "tap 3 0.5", "wait 7.2");
        Assert.Equal(1, game.Screen().Count("NotificationText"));
        // Clicking the notice runs its action, which opens the offers panel, and removes the
        // notice.
        game.Run("click NotificationText");
        Assert.DoesNotContain("#NotificationText", game.Screen());
        Assert.Contains("#SeeOffersButton", game.Screen());

        game.WaitUntil(() => game.Screen().Contains("Renovation completed"));
        // When the renovation finishes, a warning that lot E will burn is also on screen.
        Assert.Contains("This lot will burn any minute!", game.Screen());
        game.Run("wait 3");
        Assert.Contains("Renovation completed", game.Screen());
        // The completion notice is still there after 3 days and has expired after 2.2 more.
        game.Run("wait 2.2");
        Assert.DoesNotContain("Renovation completed", game.Screen());

        game.WaitUntil(() => LotScene.State(5) == LotState.Disaster);
        Assert.Equal("A fire broke out in a lot!", game.Text("NotificationText"));
        // After the fire breaks out, the fire notice is the only notification left.
        Assert.Equal(1, game.Screen().Count("NotificationText"));
    }

    [Fact]
    public void LotBuildingExpandsReleasesSetsTheDoorChecksAndConfirms()
    {
        var game = new Game();
        // Expanding lot B previews the neighbouring cell (3, 2) as an expand tile.
        game.Run("tap 2.5 2.5", "click EditButton", "click ExpandButton");
        Assert.Equal("(3, 2) expandTile\n", game.Tiles("Preview"));
        // Taps on cells 3 and 4 add them to B, and the price label uses the "¤" sign with a comma
        // separator.
        game.Run("tap 3.5 2.5", "tap 4.5 2.5");
        Assert.Equal("¤12,313", game.Text("PriceLabel"));
        game.Run("click ConfirmButton", "wait 0.1");
        // 50,000 minus 12,313 gives about 37,687. The range allows for rounding of the shown
        // price.
        Assert.InRange(LotScene.Money, 37686, 37688);
        Assert.Same(LotScene.At(2), LotScene.At(4));
        // B has absorbed C and D, so the six shops shrink to four: A, B, E and F.
        Assert.Equal(4, GameObject.Find("Shops").transform.childCount);

        // Releasing cell 3 would split B's cells 2 and 4, so confirm is blocked as not contiguous.
        game.Run("tap 2.5 2.5", "click EditButton", "click ReleaseButton", "tap 3.5 2.5");
        Assert.Equal("This shop is\\nnot contiguous", game.Text("NoConfirmLabel"));
        Assert.Contains("(disabled)", game.Line("ConfirmButton"));
        // Tapping cell 3 again takes it back, and releasing cell 2 instead takes away B's door.
        game.Run("tap 3.5 2.5", "tap 2.5 2.5");
        Assert.Equal("This lot has\\nno correct door", game.Text("NoConfirmLabel"));
        // The door is placed on cell 3, which clears the message. After confirm, cell 2 has no lot
        // and the door sits at (3, 2).
        game.Run("click DoorButton", "tap 3.5 2.5");
        Assert.Null(game.Text("NoConfirmLabel"));
        game.Run("click ConfirmButton");
        Assert.Null(LotScene.At(2));
        Assert.Equal(new Vector3Int(3, 2, 0), LotScene.At(3).GetLotInformation().EntranceTilePosition);
        game.Run("tap 2.5 2.5");
        // Tapping a cell without a lot offers to create one.
        Assert.Contains("#CreateButton", game.Screen());
    }

    [Fact]
    public void ALotChosenInTheShopsListOrAfterACancelledDoorChangeKeepsItsOwnDoorOnConfirm()
    {
        var game = new Game();
        // Opening lot C from the shops list and confirming an unchanged edit keeps its door at (3,
        // 2).
        game.Run("tap 0.5 2.5", "click InformationButton", "click ShopsButton", "click LotInfo 3", "click EditButton", "click ConfirmButton");
        Assert.Equal(new Vector3Int(3, 2, 0), LotScene.At(3).GetLotInformation().EntranceTilePosition);

        // A door move to cell 2 is made and then closed without confirming. The next expansion to
        // cell 2 is confirmed, and C must keep its first door.
        game.Run("click EditButton", "click ExpandButton", "tap 2.5 2.5", "click DoorButton", "tap 2.5 2.5", "click CloseButton",
                 "click EditButton", "click ExpandButton", "tap 2.5 2.5", "click ConfirmButton");
        Assert.Same(LotScene.At(2), LotScene.At(3));
        Assert.Equal(new Vector3Int(3, 2, 0), LotScene.At(3).GetLotInformation().EntranceTilePosition);
    }

    [Fact]
    public void ShopsListRowsOfAnEarlierBuildAreNoLongerUpdated()
    {
        var game = new Game();
        // The list's row objects are read straight from the popup's private ScrollView field.
        var list = Game.Field<ScrollView>(Game.Find<LotListInfoScreen>("InfoPopup"), "lotInformationScrollView");
        // The first row is kept from before the rebuild, so its label can be compared with the new
        // first row.
        var oldRow = list[0];
        game.Run("tap 3.5 2.5", "click EditButton", "click ReleaseButton", "tap 3.5 2.5", "click ConfirmButton");
        LotScene.At(0).GetContractData().ContractLength = 3;
        // Only the new row shows A's changed length of 3. The old row still holds the starting 4.
        Assert.Equal(("4", "3"), (oldRow.Q<Label>("ContractLength").text, list[0].Q<Label>("ContractLength").text));
    }

    [Fact]
    public void PauseWorksAgainAfterALotBuildIsConfirmed()
    {
        var game = new Game();
        // After confirming a build, the Pause key still stops the clock: two days later the day
        // counter still reads 1.
        game.Run("tap 3.5 2.5", "click EditButton", "click ConfirmButton", "key Pause", "wait 2");
        Assert.Equal("1", game.Text("dayText"));
        Assert.Contains("\"PAUSED\"", game.Screen());
    }

    [Fact]
    public void TheBurntLotFCanBeRenovatedBackToAnEmptyLot()
    {
        var game = new Game();
        // Lot F starts burnt, and a renovation can be started on it directly.
        game.Run("tap 6.5 2.5", "click RenovateButton");
        Assert.Equal(LotState.Renovating, LotScene.State(6));
        game.WaitUntil(() => LotScene.State(6) != LotState.Renovating);
        Assert.Equal(LotState.Empty, LotScene.State(6));
    }

    [Fact]
    public void AReleasedCellOffersANewLotThatCanBeSelected()
    {
        var game = new Game();
        // Releasing C's only cell removes its lot entirely.
        game.Run("tap 3.5 2.5", "click EditButton", "click ReleaseButton", "tap 3.5 2.5", "click ConfirmButton");
        Assert.Null(LotScene.At(3));
        Assert.Equal("Create new lot\\n¤2,000", game.Text("CreateButton"));

        game.Run("click CreateButton", "tap 3 0.5", "tap 3.5 2.5");
        // Besides the 2,000 shown on the create button, the release and create steps take another
        // 1,000.
        Assert.Equal(50000 - 1000 - 2000, LotScene.Money);
        Assert.Equal(LotState.Empty, LotScene.State(3));
        Assert.Contains("#EmptyInfoContainer", game.Screen());
        Assert.Equal("(3, 2) selectedLotTile\n", game.Tiles("SelectionHighlight"));
        // Game.Exceptions collects errors raised while the commands ran, so this confirms that
        // none occurred.
        Assert.Empty(game.Exceptions);
    }
}
