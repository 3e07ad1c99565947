/*
 * Checks the lot rules in the running game that Game builds: realtor offers and availability,
 * renovation cost, contract month-ends, monthly wear, lot building checks and termination. Tests
 * reach private scene state through Game.Field and Game.Find. They drive lots directly through
 * LotScene.At or through typed tap and click commands, then read lot state or rendered screen
 * lines.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the lot jobs rest on, in the real scene: offers, realtor choice, renovation costs, contract expiry, building checks, compensation.</summary>
public class LotJobRuleTests
{
    private static List<RealtorData> Realtors => Game.Field<List<RealtorData>>(Game.Find<RealtorScreen>("RealtorPopup"), "realtors");

    private static FloatVariable MallMoney => Game.Field<FloatVariable>(Game.Find<TileClicker>("Main Camera"), "mallMoney");

    [Theory]
    [InlineData(0, 1, new[] { "Clothes", "Shoes" })]
    [InlineData(1, 3, new[] { "Clothes", "Shoes" })]
    [InlineData(1, 5, new[] { "Shoes" })]
    [InlineData(2, 2, new[] { "Boots" })]
    public void OffersFollowTheRealtorsKindFiltersAndTheMallRating(int realtorIndex, int rating, string[] filters)
    {
        new Game();
        var realtor = Realtors[realtorIndex];
        var lot = LotScene.At(2);
        Game.Field<IntVariable>(lot, "mallRating").Value = rating;
        for (int round = 0; round < 20; round++)
        {
            lot.SetRealtorWorking(new RealtorContract(realtor, filters.ToList()));
            // Seven DayPassed calls make a week. Running them on a task with a five-second wait
            // turns a hang into a failed assertion rather than a stuck run.
            Assert.True(System.Threading.Tasks.Task.Run(() => { for (int day = 0; day < 7; day++) lot.DayPassed(); }).Wait(5000), "offer generation hangs");
            var offers = lot.GetOffers();

            Assert.Equal(LotState.Offers, lot.GetLotState());
            Assert.Equal(realtor.OffersPerWeek, offers.Count);
            // A category-filter realtor given two filters must make its first two offers differ in
            // category.
            if (realtor.BenefitType == RealtorBenefit.CategoryFilters && filters.Length == 2)
                Assert.NotEqual(offers[0].ShopData.shopCategoryData, offers[1].ShopData.shopCategoryData);
            foreach (var offer in offers)
            {
                Assert.InRange(offer.ContractLength, 12, 35);
                Assert.Equal(0.03f, offer.Commission);
                // Product-filter offers need only hold Boots, so the category, rating and rent
                // checks are skipped for them.
                if (realtor.BenefitType == RealtorBenefit.ProductFilters)
                {
                    Assert.Contains(offer.ShopData.products, p => p.name == "Boots");
                    continue;
                }
                int shopRating = offer.ShopData.rating;
                Assert.Contains(offer.ShopData.shopCategoryData.name, filters);
                // Shop rating stays within one of the mall rating, clamped to 1..5, so rating 5
                // allows 4 and 5.
                Assert.InRange(shopRating, Mathf.Max(rating - 1, 1), Mathf.Min(rating + 1, 5));
                // The base of 1200–2800 shifts by -1000 for a shop rated above the mall and by
                // +700 for one below. It then scales by (1 + 0.2 × rating) and 0.25^0.75, and the
                // lower bound allows 1 of slack before scaling. With mall and shop both rated 3,
                // rent runs from 1919 × 0.354 ≈ 678.5 to 4480 × 0.354 ≈ 1583.9.
                float modifier = shopRating > rating ? -1000 : shopRating < rating ? 700 : 0, factor = (1 + rating * 0.2f) * Mathf.Pow(0.25f, 0.75f);
                Assert.InRange(offer.Rent, ((1200 + modifier) * (1 + rating * 0.2f) - 1) * Mathf.Pow(0.25f, 0.75f), (2800 + modifier) * factor);
            }
        }
    }

    [Fact]
    public void OfferDayKeepsTheOffersFoundWhenACategoryHasNoMatchingShop()
    {
        new Game();
        var lot = LotScene.At(2);
        // Removing every Shoes shop from this lot's pool leaves that filter unmatched. The week
        // must still end with offers, all of them Clothes.
        Game.Field<ShopDataList>(lot, "availableShops").Value.RemoveAll(s => s.shopCategoryData.name == "Shoes");
        lot.SetRealtorWorking(new RealtorContract(Realtors[1], new List<string> { "Clothes", "Shoes" }));
        for (int day = 0; day < 7; day++) lot.DayPassed();

        Assert.Equal(LotState.Offers, lot.GetLotState());
        Assert.NotEmpty(lot.GetOffers());
        Assert.All(lot.GetOffers(), offer => Assert.Equal("Clothes", offer.ShopData.shopCategoryData.name));
    }

    [Fact]
    public void RealtorsTooSmallForTheLotOrTooDearAreDisabled()
    {
        var game = new Game();
        // Opens the realtor screen without clicks; slogans and select buttons are then read from
        // the screen in realtor order.
        Game.Field<IntEvent>(Game.Find<DisplayEmptyInformation>("InfoPanel"), "showRealtorScreen").Raise(5);
        Assert.Equal("Sorry, this shop space\\n is too big for me!", game.Text("RealtorSlogan"));
        Assert.Equal("The right kind of shop.", game.Text("RealtorSlogan", 2));
        Assert.Contains("SelectButton is disabled", game.Run("click SelectButton 1"));

        MallMoney.Value = 2500;
        var selects = game.Screen().Split('\n').Where(l => l.Contains("#SelectButton")).ToArray();
        Assert.Equal(new[] { false, true, true }, selects.Select(l => l.Contains("(disabled)")));
    }

    [Theory]
    [InlineData(2, 16, 1)]
    [InlineData(4, 91, 1)]
    [InlineData(0, 26, 2)]
    [InlineData(0, 93, 2)]
    public void RenovationCostGrowsWithWearAndSizeAndTheBaseCostIsTheShareAbove6000PerCell(int x, int wear, int cells)
    {
        new Game();
        var lot = LotScene.At(x);
        var info = lot.GetLotInformation();
        // Lots whose wear in the scene differs are set three lower and raised once, because
        // IncreaseMaintenanceLevel adds 3. The test relies on that call to recompute
        // RenovationCosts.
        if (info.MaintenanceLevel != wear)
        {
            info.MaintenanceLevel = wear - 3;
            lot.IncreaseMaintenanceLevel();
        }
        // Cost is (1.04^wear × 1000 + 5000) × (cells / 4)^0.75. One cell at wear 16 costs 6873 ×
        // 0.354 ≈ 2430, under 6000, so the base is 0. Two cells at wear 93 cost about 43380 ×
        // 0.595 ≈ 25790, giving a base of (25790 - 6000) / 2 ≈ 9900.
        float cost = (Mathf.Pow(1.04f, wear) * 1000 + 5000) * Mathf.Pow(cells / 4f, 0.75f);
        Assert.Equal(cost, info.RenovationCosts, 1);
        Assert.Equal(cost - 6000 < 600 ? 0 : (cost - 6000) / cells, lot.GetBaseRenovationCosts(), 1);
    }

    [Theory]
    [InlineData(80, 50000, true)]
    [InlineData(81, 50000, false)]
    [InlineData(81, 1000, true)]
    public void RenovateIsEnabledOnlyAboveTheThresholdWithEnoughMoney(int wear, float money, bool disabled)
    {
        var game = new Game();
        game.Run("tap 2.5 2.5");
        MallMoney.Value = money;
        LotScene.At(2).GetLotInformation().MaintenanceLevel = wear;
        // Renovate needs wear above 80 and enough money. At wear 81, lot 2's single cell costs
        // about 28970 × 0.354 ≈ 10240, more than 1000.
        Assert.Equal(disabled, game.Line("RenovateButton").Contains("(disabled)"));
    }

    [Theory]
    [InlineData(true, 1, 26, LotState.Contract, 12, null)]
    [InlineData(false, 1, 26, LotState.Empty, 0, "This lot is empty!")]
    [InlineData(false, 1, 85, LotState.Unavailable, 0, "This lot is empty!")]
    [InlineData(true, 2, 26, LotState.Contract, 1, "This contract will renew itself next month")]
    [InlineData(false, 2, 26, LotState.Contract, 1, "The contract will end soon!")]
    [InlineData(false, 5, 26, LotState.Contract, 4, null)]
    public void MonthEndCountsDownThenRenewsOrEndsTheContract(bool autoRenew, int months, int wear, LotState state, int monthsLeft, string notice)
    {
        var game = new Game();
        var lot = LotScene.At(0);
        var contract = lot.GetContractData();
        lot.GetLotInformation().MaintenanceLevel = wear;
        contract.AutoRenew = autoRenew;
        contract.ContractLength = months;
        // A one-month contract without auto-renew ends, leaving the lot Empty, or Unavailable at
        // wear 85, since the wear test makes empty lots past 80 unavailable. With auto-renew it
        // restarts at 12 months. Longer contracts lose a month, with a notice only when one month
        // is left.
        lot.ReduceContractLength();

        Assert.Equal((state, monthsLeft), (lot.GetLotState(), contract.ContractLength));
        Assert.Equal(state == LotState.Contract, contract.ShopData != null);
        // Renewal is offered only with three months or fewer left, so a fresh 12-month renewal is
        // not renewable.
        Assert.Equal(monthsLeft <= 3, contract.CanBeRenewed);
        Assert.Equal(notice, game.Text("NotificationText"));
    }

    [Theory]
    [InlineData(75, LotState.Empty, "This lot needs to be renovated!")]
    [InlineData(80, LotState.Unavailable, null)]
    [InlineData(95, LotState.Empty, "This lot will burn any minute!")]
    [InlineData(97, LotState.Disaster, "A fire broke out in a lot!")]
    public void MonthlyWearRaisesItsNoticesMakesEmptyLotsUnavailableAndAtHundredAFire(int wear, LotState state, string notice)
    {
        var game = new Game();
        var lot = LotScene.At(2);
        lot.GetLotInformation().MaintenanceLevel = wear;
        // Each call adds 3 wear. At 78 the lot stays Empty with a renovate notice, at 83 it turns
        // Unavailable without a notice, at 98 it warns of fire, and at 100 it goes to Disaster.
        lot.IncreaseMaintenanceLevel();
        Assert.Equal((wear + 3, state), (lot.GetLotInformation().MaintenanceLevel, lot.GetLotState()));
        Assert.Equal(notice, game.Text("NotificationText"));
    }

    [Fact]
    public void OnlyRunningContractsCountDown()
    {
        new Game();
        var lot = LotScene.At(0);
        lot.AcceptedContract();
        lot.ReduceContractLength();
        Assert.Equal(4, lot.GetContractData().ContractLength);
    }

    [Theory]
    [InlineData("click ExpandButton|tap 3.5 2.5|tap 4.5 2.5|tap 3.5 2.5", 50000, "This shop is\\nnot contiguous")]
    [InlineData("click ExpandButton|tap 3.5 2.5|tap 4.5 2.5", 50000, null)]
    [InlineData("click ExpandButton|tap 3.5 2.5", 1999, "You don't have\\nenough money")]
    [InlineData("click ReleaseButton|tap 2.5 2.5", 50000, null)]
    [InlineData("click ExpandButton|tap 3.5 2.5|click ReleaseButton|tap 2.5 2.5", 50000, "This lot has\\nno correct door")]
    [InlineData("click ExpandButton|tap 3.5 2.5|click ReleaseButton|tap 2.5 2.5|click DoorButton|tap 3.5 2.5", 50000, null)]
    [InlineData("click ExpandButton|tap 3.5 2.5|click DoorButton|tap 3.5 2.5|click ReleaseButton|tap 3.5 2.5", 50000, "This lot has\\nno correct door")]
    public void LotBuildingAllowsConfirmOnlyForOneConnectedPieceWithADoorOnTheCorridorAndMoney(string commands, float money, string problem)
    {
        var game = new Game();
        // Opens the lot at cell 2.5, 2.5 in edit mode; each row then picks a tool button and taps
        // cell centres.
        game.Run("tap 2.5 2.5", "click EditButton");
        MallMoney.Value = money;
        // Deselecting the middle of three cells splits the shop, and 1999 is too little to add one
        // cell. Releasing the door cell without placing a door on the kept cell leaves no correct
        // door.
        game.Run(commands.Split('|'));
        Assert.Equal(problem, game.Text("NoConfirmLabel"));
        Assert.Equal(problem != null, game.Line("ConfirmButton").Contains("(disabled)"));
    }

    [Fact]
    public void TerminatingCostsThreeQuartersOfTheRemainingRentOnlyOnYesAndTellsTheCustomers()
    {
        var game = new Game();
        ContractData told = null;
        // Registered before the clicks so the contract raised on Yes can be compared with the
        // lot's own.
        Game.Field<ContractDataEvent>(Game.Find<DisplayContractInformation>("InfoPanel"), "contractExpiredEvent").RegisterListener(c => told = c);
        game.Run("tap 5.5 2.5", "click TerminateContractButton");
        Assert.EndsWith("compensation of € 10.800", game.Text("DescriptionLabel"));
        game.Run("click NoButton");
        Assert.Equal((LotState.Contract, 50000f), (LotScene.State(5), LotScene.Money));

        MallMoney.Value = 10800;
        Assert.Contains("(disabled)", game.Line("TerminateContractButton"));
        // Termination needs money strictly above the compensation: 10800 leaves the button
        // disabled, while 10801 allows it and leaves 1 after paying.
        MallMoney.Value = 10801;
        game.Run("click TerminateContractButton", "click YesButton");
        Assert.Equal(1f, LotScene.Money);
        Assert.Same(LotScene.At(5).GetContractData(), told);
        Assert.Equal(LotState.Unavailable, LotScene.State(5));
    }
}
