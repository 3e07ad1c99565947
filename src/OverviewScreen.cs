/*
 * Fills the Overview tab of the info popup with mall statistics read from shared variable assets.
 * Start registers the tab template with the parent InfoPopup and caches the labels and charts
 * inside it. It then subscribes to change events for money, cashflow, lots, rating, customers and
 * satisfaction. Finally it runs the rating, balance, cashflow and customer updates once, so those
 * parts show current values before any event fires. Each handler rewrites its label or chart from
 * the current asset values, and the restart button reloads the active scene.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public class OverviewScreen : MonoBehaviour
{
    [SerializeField] VisualTreeAsset overviewTemplate;
    [Header("Finances")]
    [SerializeField] FloatVariable mallMoney;
    [SerializeField] FloatVariable cashflow;
    [Header("Shops")]
    [SerializeField] LotInformationList lotInformationList;
    [Header("Rating")]
    [SerializeField] IntVariable mallRating;
    [SerializeField] RatingVariable ratingVariable;
    [Header("Customers")]
    [SerializeField] CustomerDataList customerDataList;
    [SerializeField] CustomersSatisfaction customersSatisfaction;
    [SerializeField] ShopDataList shopDataList;

    InfoPopup infoPopup;
    Label mallMoneyLabel;
    Label cashflowLabel;
    Label shopsLabel;
    PieChart shopsDistributionPieChart;
    RatingElement mallRatingElement;
    Label emptyShopsLabel;
    Label averageShopRatingLabel;
    Label categoryVarietyLabel;
    Label customersLabel;
    Label shoppingListLabel;
    
    void Start()
    {
        // This runs in Start, after every Awake, so the parent InfoPopup's container and screen
        // dictionary already exist when AddScreen is called.
        infoPopup = GetComponentInParent<InfoPopup>();
        var overviewVisualTree = infoPopup.AddScreen(overviewTemplate, InfoPopupScreens.Overview);
        SetupComponents(overviewVisualTree);
        SetupVariableEvents();
        MallRatingChanged();
        UpdateBalance();
        UpdateCashflow();
        UpdateCustomersNum();
    }

    private void SetupComponents(VisualElement overviewVisualTree)
    {
        mallMoneyLabel = overviewVisualTree.Q<Label>("BalanceLabel");
        cashflowLabel = overviewVisualTree.Q<Label>("CashflowLabel");
        shopsLabel = overviewVisualTree.Q<Label>("ShopsLabel");
        shopsDistributionPieChart = overviewVisualTree.Q<PieChart>("ShopsDistributionPieChart");
        mallRatingElement = overviewVisualTree.Q<RatingElement>();
        emptyShopsLabel = overviewVisualTree.Q<Label>("EmptyShopsLabel");
        averageShopRatingLabel = overviewVisualTree.Q<Label>("AverageShopRatingLabel");
        categoryVarietyLabel = overviewVisualTree.Q<Label>("CategoryVarietyLabel");
        customersLabel = overviewVisualTree.Q<Label>("NumberOfCustomersLabel");
        shoppingListLabel = overviewVisualTree.Q<Label>("ShoppingListFullfilmentLabel");
        overviewVisualTree.Q<Button>("RestartButton").clicked += RestartGame;
    }
    private void SetupVariableEvents()
    {
        mallMoney.valueChanged.AddListener(UpdateBalance);
        cashflow.valueChanged.AddListener(UpdateCashflow);
        lotInformationList.EmptyContractsChanged.AddListener(UpdateCategoryChart);
        mallRating.valueChanged.AddListener(MallRatingChanged);
        customerDataList.DataChanged.AddListener(UpdateCustomersNum);
        customersSatisfaction.OverallCustomerSatisfactionChanged.AddListener(UpdateCustomersSatisfactions);
    }

    public void ShowOverviewScreen()
    {
        infoPopup.ShowPopup(InfoPopupScreens.Overview);
    }

    /// <summary>
    /// The int argument is ignored, and all counts come from lotInformationList. This method is not
    /// called in Start, so the chart and shop label keep their template state until
    /// EmptyContractsChanged first fires.
    /// </summary>
    void UpdateCategoryChart(int empty) 
    {
        // update chart
        shopsLabel.text = "Shops: " + (lotInformationList.CountContracts() - lotInformationList.EmptyContracts);
        // Keys are category colours plus gray for lots without a shop. Values start as lot counts
        // and are turned into percentages below. Two categories sharing a colour would make Add
        // throw on the duplicate key.
        var categoriesDict = new Dictionary<Color, float>();
        foreach(var category in shopDataList.GetAvailableCategories())
        {
            categoriesDict.Add(category.color, 0);
        }
        categoriesDict.Add(Color.gray, 0);
        foreach(var contract in lotInformationList.GetContracts())
        {
            if(contract.ShopData != null)
                categoriesDict[contract.ShopData.shopCategoryData.color] += 1;
            else 
                categoriesDict[Color.gray] += 1;
        }
        // Converts each count into a percentage of all contracts. For example, 3 shops of one
        // colour out of 12 lots gives 3 / 12 * 100 = 25.
        foreach(var category in shopDataList.GetAvailableCategories())
        {
            categoriesDict[category.color] /= lotInformationList.CountContracts();
            categoriesDict[category.color] *= 100;
        }
        categoriesDict[Color.gray] /= lotInformationList.CountContracts();
        categoriesDict[Color.gray] *= 100; 

        shopsDistributionPieChart.Values = categoriesDict;
    }

    private void UpdateBalance()
    {
        // C0 formats the value as currency with no decimals, using the Austrian German culture's
        // currency symbol and separators.
        mallMoneyLabel.text = "Balance: " + mallMoney.Value.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
    }

    private void UpdateCashflow()
    {
        cashflowLabel.text = "Cashflow: " + cashflow.Value.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
        // Green is set first and replaced by red only for negative values, so a cashflow of zero
        // shows green.
        cashflowLabel.style.color = Color.green;
        if(cashflow.Value < 0)
            cashflowLabel.style.color = Color.red;
    }

    void UpdateCustomersNum()
    {
        customersLabel.text = "Customers: " + customerDataList.Count();
    }

    void UpdateCustomersSatisfactions()
    {
        // Like the chart, this label is not refreshed in Start and only changes once the
        // satisfaction event fires.
        shoppingListLabel.text = "Shopping List: " + customersSatisfaction.ShoppingListSatisfaction;
    }
    

    private void RestartGame()
    {
        // Restart the current scene
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// RatingManager writes the RatingVariable breakdown before it sets mallRating, so these labels
    /// are current when this handler fires from the rating event.
    /// </summary>
    public void MallRatingChanged()
    {
        mallRatingElement.UpdateRating(mallRating.Value);
        // P formats the 0 to 1 fraction as a percentage, so 0.25 appears as 25 percent. F on the
        // next line gives fixed-point output with the culture's default number of decimals.
        emptyShopsLabel.text = "Empty shops: " + ratingVariable.EmptyShops.ToString("P");
        averageShopRatingLabel.text = "Average shop rating: " + ratingVariable.AverageShopRating.ToString("F");
        categoryVarietyLabel.text = "Category variety: " + ratingVariable.UsedCategories.ToString() + " / " + ratingVariable.AvailableCategories.ToString();
    }
}
