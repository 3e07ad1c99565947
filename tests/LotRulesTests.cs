/*
 * Checks the lot data objects on their own, outside the scene. The tests cover the running count
 * of lots without a shop and its event, the events raised by the contract setters and by
 * termination, which lots sell a product, when the disaster event fires, clearing and refilling
 * product rows, and the maintenance clamp. The assembly attribute turns off parallel runs for
 * every test in this assembly, so the scene tests, which find shared objects by name, run one at a
 * time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LotRulesTests
{
    /// <summary>
    /// Each lot gets its own ContractData, because the tests assign shop data through it.
    /// </summary>
    private static LotInformation Lot() => new LotInformation { ContractData = new ContractData() };

    [Fact]
    public void EmptyContractsFollowShopsSetAndContractsTerminated()
    {
        var list = ScriptableObject.CreateInstance<LotInformationList>();
        var counts = new List<int>();
        list.EmptyContractsChanged.AddListener(counts.Add);
        var first = Lot();
        var second = Lot();
        list.Add(first);
        list.Add(second);

        first.ContractData.ShopData = ScriptableObject.CreateInstance<ShopData>();
        second.ContractData.ShopData = ScriptableObject.CreateInstance<ShopData>();
        first.ContractData.ShopData = ScriptableObject.CreateInstance<ShopData>();
        second.ContractData.TerminateContract();
        list.Remove(second);

        // Adding two empty lots gives 1, then 2. Giving each a shop gives 1, then 0. Replacing
        // first's shop with another raises nothing. Terminating second gives 1, and removing it
        // gives 0.
        Assert.Equal(new[] { 1, 2, 1, 0, 1, 0 }, counts);
        Assert.Equal(0, list.EmptyContracts);
    }

    [Fact]
    public void EachContractSetterRaisesItsEventAndTerminateEndsTheContract()
    {
        var contract = new ContractData
        {
            ShopData = ScriptableObject.CreateInstance<ShopData>(), Rent = 300, Commission = 0.1f, ContractLength = 6
        };
        var raised = new List<string>();
        contract.ContractChanged.AddListener(() => raised.Add("shop"));
        contract.ContractLengthChanged.AddListener(() => raised.Add("length"));
        contract.AutoRenewChanged.AddListener(() => raised.Add("autoRenew"));
        contract.CanBeRenewedChanged.AddListener(() => raised.Add("canBeRenewed"));

        contract.AutoRenew = true;
        contract.CanBeRenewed = false;
        // Setting AutoRenew and CanBeRenewed raises only their own events, in order.
        Assert.Equal(new[] { "autoRenew", "canBeRenewed" }, raised);

        raised.Clear();
        contract.TerminateContract();
        raised.Sort();
        // Termination raises the length and shop events but not the auto-renew or renewable ones.
        // The list is sorted first, so their order is left open.
        Assert.Equal(new[] { "length", "shop" }, raised);
        Assert.Null(contract.ShopData);
        Assert.Equal((0f, 0f, 0), (contract.Rent, contract.Commission, contract.ContractLength));
    }

    [Theory]
    [InlineData(LotState.Contract, true, true, true)]
    [InlineData(LotState.Contract, true, false, false)]
    [InlineData(LotState.Renovating, true, true, false)]
    [InlineData(LotState.Contract, false, true, false)]
    public void OnlyARunningShopSellsItsProducts(LotState state, bool hasShop, bool shopHasIt, bool sells)
    {
        var product = ScriptableObject.CreateInstance<ProductData>();
        var shop = ScriptableObject.CreateInstance<ShopData>();
        shop.products = shopHasIt ? new List<ProductData> { product } : new List<ProductData>();
        var lot = Lot();
        lot.ContractData.ShopData = hasShop ? shop : null;
        lot.LotState = state;

        Assert.Equal(sells, lot.SellsProduct(product));
    }

    [Fact]
    public void DisasterChangedRaisedOnEnteringAndLeavingDisasterOnly()
    {
        var lot = Lot();
        var seen = new List<bool>();
        // The listener reads HasDisaster when the event fires, so it records the value after the
        // change.
        lot.DisasterChanged.AddListener(() => seen.Add(lot.HasDisaster));

        foreach (var state in new[] { LotState.Empty, LotState.Contract, LotState.Disaster, LotState.Renovating, LotState.Contract })
            lot.LotState = state;

        // Only Contract to Disaster (true) and Disaster to Renovating (false) raise the event. The
        // other state changes raise nothing.
        Assert.Equal(new[] { true, false }, seen);
    }

    [Fact]
    public void ProductRowsClearedTwiceEachShowOneProduct()
    {
        var list = new ProductsList();
        list.Add(new ScrollView { name = "List" });
        var products = new List<ProductData>();
        foreach (var name in new[] { "Shirt", "Jeans", "Boots" })
        {
            products.Add(ScriptableObject.CreateInstance<ProductData>());
            products[^1].name = name;
        }
        list.AddProduct(products[0], 20);
        list.AddProduct(products[1], 30);
        list.ClearList();
        // After two rows, two clears and three adds, there must be exactly three rows, one per
        // product. The names are sorted, so row order is not checked.
        list.ClearList();
        products.ForEach(product => list.AddProduct(product, 60));

        var names = new List<string>();
        foreach (var row in list.Q<ScrollView>("List").Children()) names.Add(row.Q<Label>("Name").text);
        names.Sort();
        Assert.Equal(new[] { "Boots", "Jeans", "Shirt" }, names);
    }

    [Fact]
    public void MaintenanceLevelIsClampedTo0Through100()
    {
        var lot = Lot();
        // Values above 100 are stored as 100 and values below 0 as 0.
        lot.MaintenanceLevel = 130;
        Assert.Equal(100, lot.MaintenanceLevel);
        lot.MaintenanceLevel = -5;
        Assert.Equal(0, lot.MaintenanceLevel);
    }
}
