/*
 * Popup in which the player picks a realtor for a shop space of a given size, chooses filters, and
 * hires them. Start builds one card per realtor and one toggle per category and per product, and
 * puts all the toggles into a single filter container. ShowRealtorScreen sets the size and
 * disables realtors too small for it. Selecting a card switches to the hire view and shows
 * category toggles, product toggles or no filters, depending on the benefit type. Toggle changes
 * update the selected category and product lists, which SetRealtorOrder copies into a contract
 * that is raised as an event before the price is charged and booked.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UIElements;

[RequireComponent(typeof(ScreenContainer))]
public class RealtorScreen : MonoBehaviour
{
    [SerializeField] private VisualTreeAsset realtorScreenContainer;
    [SerializeField] private VisualTreeAsset singleRealtorTemplate;
    [SerializeField] private VisualTreeAsset filterToggleTemplate;

    [SerializeField] [Header("Realtors")] private List<RealtorData> realtors;

    [SerializeField] private RealtorContractEvent orderRealtorEvent;
    [SerializeField] private FloatVariable mallMoney;
    [SerializeField] private IntVariable mallRating;
    [SerializeField] private TransactionData transactionData;

    private UIDocument document;
    private ScreenContainer popupContainer;
    private VisualElement realtorsContainer;
    /// <summary>
    /// One card per realtor, each with its RealtorData in userData so UpdateRealtorScreens can read
    /// it back.
    /// </summary>
    private List<VisualElement> realtorInfoScreens = new List<VisualElement>();

    private VisualElement hireRealtorContainer;
    private VisualElement filterContainer;
    private VisualElement realtorOverviewContainer;
    private Label offersPerWeekLabel;
    private Label costsLabel;

    private List<FilterToggle> categoryToggles = new List<FilterToggle>();
    private List<FilterToggle> productToggles = new List<FilterToggle>();
    
    /// <summary>
    /// Names of the checked category toggles, kept in step by CategoryClicked. SetRealtorOrder
    /// sends these unless the realtor uses product filters.
    /// </summary>
    private readonly List<string> selectedCategories = new List<string>();
    private readonly List<string> selectedProducts = new List<string>();

    private Button hireButton;
    [SerializeField] private ShopDataList availableShops;
    /// <summary>
    /// Parallel to realtors: CheckRealtorButtonsCosts pairs button i with realtors[i], so both
    /// lists must keep the same order.
    /// </summary>
    private List<Button> selectButtons;
    private RealtorData selectedRealtor;
    /// <summary>
    /// Size passed to ShowRealtorScreen. It is compared against MaxShopSize and used as an index
    /// into the per-size category lists of ShopDataList.
    /// </summary>
    private int shopSize;

    /// <summary>
    /// USS class added or removed to switch between the realtor list and the hire view.
    /// </summary>
    private const string Hidden = "hidden";

    private void Start()
    {
        document = GetComponent<UIDocument>();
        popupContainer = GetComponent<ScreenContainer>();
        popupContainer.AddScreen(realtorScreenContainer);

        realtorsContainer =
            document.rootVisualElement.Q<VisualElement>("ChooseRealtorContainer");
        hireRealtorContainer = document.rootVisualElement.Q<VisualElement>("HireRealtorContainer");
        // Category and product toggles are both added into this one container; each set is shown
        // or hidden per toggle.
        filterContainer = document.rootVisualElement.Q<ScrollView>("FilterContainer");
        realtorOverviewContainer = document.rootVisualElement.Q<VisualElement>("RealtorOverviewContainer");
        offersPerWeekLabel = hireRealtorContainer.Q<Label>("OffersPerWeekLabel");
        costsLabel = hireRealtorContainer.Q<Label>("CostsLabel");
        
        // The screen starts on the realtor list; the hire view stays hidden until a card's select
        // button is clicked.
        hireRealtorContainer.AddToClassList(Hidden);

        hireButton = document.rootVisualElement.Q<Button>("HireButton");
        hireButton.clicked += SetRealtorOrder;
        var backButton = document.rootVisualElement.Q<Button>("BackButton");
        backButton.clicked += ShowRealtors;
        
        // A money change re-checks which realtors can be afforded and whether hiring is allowed. A
        // rating change re-checks which product toggles are enabled.
        mallMoney.valueChanged.AddListener(CheckRealtorButtonsCosts);
        mallMoney.valueChanged.AddListener(CheckHireButton);
        mallRating.valueChanged.AddListener(UpdateProducts);
        
        SetupRealtors();
        SetupCategories();
        SetupProducts();
    }

    /// <summary>
    /// Removes the handlers added in Start, so the variable assets no longer call into this
    /// destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        mallMoney.valueChanged.RemoveListener(CheckRealtorButtonsCosts);
        mallMoney.valueChanged.RemoveListener(CheckHireButton);
        mallRating.valueChanged.RemoveListener(UpdateProducts);
    }

    /// <summary>
    /// Resets to the realtor list and opens the popup. It stores the size before
    /// UpdateRealtorScreens uses it: with size 6, a realtor whose MaxShopSize is 4 is disabled.
    /// </summary>
    public void ShowRealtorScreen(int shopSize)
    {
        realtorsContainer.RemoveFromClassList(Hidden);
        hireRealtorContainer.AddToClassList(Hidden);
        popupContainer.ShowPopup(CloseScreen);
        this.shopSize = shopSize;
        UpdateRealtorScreens();
    }

    private void SetupRealtors()
    {
        selectButtons = new List<Button>();
        foreach (var realtor in realtors)
        {
            var realtorInfo = singleRealtorTemplate.Instantiate();
            realtorInfo.Q<VisualElement>("RealtorImage").style.backgroundImage = new StyleBackground(realtor.Image);
            realtorInfo.Q<Label>("RealtorName").text = realtor.Name;
            realtorInfo.Q<Label>("RealtorSlogan").text = realtor.Slogan;
            realtorInfo.Q<Label>("RealtorBenefits").text = realtor.Benefit;
            realtorInfo.Q<Label>("OffersPerWeekLabel").text = "Offers per week: " + realtor.OffersPerWeek;
            // The price is formatted as whole currency units in the de-AT culture, whatever the
            // player's locale.
            realtorInfo.Q<Label>("CostsLabel").text = "Costs: " + realtor.Price.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
            realtorInfo.userData = realtor;
            realtorInfoScreens.Add(realtorInfo);

            var selectButton = realtorInfo.Q<Button>("SelectButton");
            selectButtons.Add(selectButton);
            // foreach gives each iteration its own realtor variable, so each button's lambda
            // selects its own realtor.
            selectButton.clicked += () =>
            {
                selectedRealtor = realtor;
                realtorOverviewContainer.Q<Label>("RealtorName").text = realtor.Name;
                realtorOverviewContainer.Q<VisualElement>("RealtorImage").style.backgroundImage =
                    new StyleBackground(realtor.Image);
                // Checked here for the new realtor's price, and checked again through
                // UpdateContractLabels after the filters below are reset.
                CheckHireButton();

                // NoFilters checks every category toggle, then UpdateCategories unchecks those
                // with no shop at this size. The container is hidden, so the player cannot change
                // the choice.
                if (realtor.BenefitType == RealtorBenefit.NoFilters)
                {
                    DisableToggles(productToggles);
                    EnableToggles(categoryToggles, true);
                    UpdateCategories();
                    filterContainer.style.display = DisplayStyle.None;
                    realtorOverviewContainer.Q<Label>("FilterLabel").text = "I will find something,\npromised!";
                }
                else if (realtor.BenefitType == RealtorBenefit.CategoryFilters)
                {
                    DisableToggles(productToggles);
                    EnableToggles(categoryToggles, true);
                    UpdateCategories();
                    filterContainer.style.display = DisplayStyle.Flex;
                    realtorOverviewContainer.Q<Label>("FilterLabel").text = "Should we look for\nspecific shop categories?";
                }
                else if (realtor.BenefitType == RealtorBenefit.ProductFilters)
                {
                    // For product filters, each toggle keeps its checked state. UpdateProducts is
                    // not called here, so rating-based disabling reflects only the last rating
                    // change.
                    DisableToggles(categoryToggles);
                    EnableToggles(productToggles);
                    filterContainer.style.display = DisplayStyle.Flex;
                    realtorOverviewContainer.Q<Label>("FilterLabel").text = "Should we look for\nspecific products?";
                }

                UpdateContractLabels();
                // Switches from the realtor list to the hire view.
                realtorsContainer.AddToClassList(Hidden);
                hireRealtorContainer.RemoveFromClassList(Hidden);
            };

            realtorsContainer.Add(realtorInfo);
        }
    }

    private void SetupCategories()
    {
        foreach (var category in availableShops.GetAvailableCategories())
        {
            // The template instance is a wrapper; only the FilterToggle found inside it is kept
            // and added to the container.
            var toggle = filterToggleTemplate.Instantiate().Q<FilterToggle>();
            toggle.SetToggle(category.name, category.icon.texture);
            toggle.ValueChanged.AddListener(CategoryClicked);
            toggle.Value = true;
            categoryToggles.Add(toggle);
            filterContainer.Add(toggle);
        }
    }

    private void UpdateCategories()
    {
        // Category names that some shop offers at this size. A toggle whose text is not in the
        // list is disabled and unchecked.
        var availableCategories = availableShops.GetAvailableCategories(shopSize);
        foreach (var toggle in categoryToggles)
        {
            // Matching is by display text, so the toggle text must equal ShopCategoryData.name.
            if (availableCategories.Contains(toggle.GetText()))
            {
                toggle.SetEnabled(true);
            }
            else
            {
                toggle.SetEnabled(false);
                toggle.Value = false;
            }
        }
    }

    private void SetupProducts()
    {
        foreach (var product in availableShops.GetAvailableProducts())
        {
            var toggle = filterToggleTemplate.Instantiate().Q<FilterToggle>();
            toggle.SetToggle(product.name, product.icon.texture);
            toggle.ValueChanged.AddListener(ProductClicked);
            toggle.Value = true;
            // Stores the product so UpdateProducts can read its minRating.
            toggle.userData = product;
            productToggles.Add(toggle);
            filterContainer.Add(toggle);
        }
    }

    private void UpdateProducts()
    {
        foreach (var toggle in productToggles)
        {
            var product = (ProductData) toggle.userData;
            // A rating below 1 counts as 1. Example: rating 2 enables products with minRating 1 or
            // 2, and disables and unchecks those with minRating 3.
            var rating = Mathf.Max(mallRating.Value, 1);
            if (product.minRating <= rating)
            {
                toggle.SetEnabled(true);
            }
            else
            {
                toggle.SetEnabled(false);
                toggle.Value = false;
            }
        }
    }

    private void UpdateRealtorScreens()
    {
        foreach (var visualTree in realtorInfoScreens)
        {
            var data = (RealtorData) visualTree.userData;
            // A realtor whose MaxShopSize is below the requested size is disabled, and its slogan
            // is replaced with a refusal.
            if (data.MaxShopSize < shopSize)
            {
                visualTree.SetEnabled(false);
                visualTree.Q<Label>("RealtorSlogan").text = "Sorry, this shop space\n is too big for me!";
            }
            else
            {
                visualTree.SetEnabled(true);
                visualTree.Q<Label>("RealtorSlogan").text = data.Slogan;
            }
        }
    }

    private void ShowRealtors()
    {
        realtorsContainer.RemoveFromClassList(Hidden);
        hireRealtorContainer.AddToClassList(Hidden);
    }

    /// <summary>
    /// Makes the toggles visible. With enableAll, it also checks every unchecked toggle; without
    /// it, checked states are left as they are.
    /// </summary>
    private void EnableToggles(List<FilterToggle> toggles, bool enableAll = false)
    {
        foreach (var toggle in toggles)
        {
            toggle.style.display = DisplayStyle.Flex;

            if (enableAll)
            {
                if (!toggle.Value)
                {
                    toggle.Value = true;
                }
            }
        }
    }

    /// <summary>
    /// Only hides the toggles. Their checked state and the selected lists keep their values, which
    /// is why SetRealtorOrder chooses the list by benefit type.
    /// </summary>
    private void DisableToggles(List<FilterToggle> toggles)
    {
        foreach (var toggle in toggles)
        {
            toggle.style.display = DisplayStyle.None;
        }
    }

    private void SetRealtorOrder()
    {
        // The list is copied, so later toggle changes do not alter the contract. Every benefit
        // type other than ProductFilters sends the categories.
        var selectedFilters = new List<string>(selectedCategories);
        if (selectedRealtor.BenefitType == RealtorBenefit.ProductFilters)
        {
            selectedFilters = new List<string>(selectedProducts);
        }
        
        var contract = new RealtorContract(selectedRealtor, selectedFilters);
        // The contract is raised before the money is deducted. A price of 500 lowers mallMoney by
        // 500, which fires its change handlers, and books a transaction of -500.
        orderRealtorEvent.Raise(contract);
        mallMoney.Value -= selectedRealtor.Price;
        transactionData.AddTransaction(TransactionType.Realtor, selectedRealtor.Price * -1);
        popupContainer.ClosePopup();
    }

    /// <summary>
    /// Keeps selectedCategories matching the checked category toggles, then re-evaluates the hire
    /// button.
    /// </summary>
    private void CategoryClicked(bool value, string category)
    {
        if (value)
        {
            selectedCategories.Add(category);
        }
        else
        {
            selectedCategories.Remove(category);
        }

        CheckHireButton();
    }

    /// <summary>
    /// Same as CategoryClicked, but for selectedProducts.
    /// </summary>
    private void ProductClicked(bool value, string product)
    {
        if (value)
        {
            selectedProducts.Add(product);
        }
        else
        {
            selectedProducts.Remove(product);
        }

        CheckHireButton();
    }

    /// <summary>
    /// The cost label in the hire view shows the selected realtor's price, formatted like the
    /// cards.
    /// </summary>
    private void UpdateContractLabels()
    {
        var costs = selectedRealtor.Price;
        costsLabel.text = "Costs: " + costs.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
        CheckHireButton();
    }

    /// <summary>
    /// Each select button is enabled only while the price is strictly below the money: with 500
    /// money, a realtor costing 500 cannot be selected.
    /// </summary>
    private void CheckRealtorButtonsCosts()
    {
        for (var i = 0; i < selectButtons.Count; i++)
        {
            var costs = realtors[i].Price;
            selectButtons[i].SetEnabled(costs < mallMoney.Value);
        }
    }

    private void CheckHireButton()
    {
        // Nothing is checked until a realtor has been selected; Unity's bool conversion of a
        // UnityEngine.Object also treats a destroyed asset as absent.
        if (!selectedRealtor)
            return;
        
        var costs = selectedRealtor.Price;
        var filterCount = selectedCategories.Count;

        if (selectedRealtor.BenefitType == RealtorBenefit.ProductFilters)
        {
            filterCount = selectedProducts.Count;
        }

        // Hiring needs money strictly above the price and at least one entry in the list that
        // SetRealtorOrder will send.
        hireButton.SetEnabled(costs < mallMoney.Value && filterCount != 0);
    }

    private void CloseScreen()
    {
    }
}
