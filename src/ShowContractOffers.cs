using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Pool;
using UnityEngine.UIElements;
using Button = UnityEngine.UIElements.Button;

/// <summary>
/// Displays the offer screen, where the player can choose between the different offers that are presented by the real estate agent.
/// It holds all displayed templates for the offers in the list and continuously recycles created objects.
/// </summary>
[RequireComponent(typeof(ScreenContainer))]
public class ShowContractOffers : MonoBehaviour
{
    [SerializeField] private VisualTreeAsset contractOfferScreen;
    [SerializeField] private VisualTreeAsset contractOfferTemplate;
    [SerializeField] private OfferDataEvent acceptOfferEvent;
    [SerializeField] private GameEvent closedOfferScreenEvent;
    [SerializeField] private GameEvent realtorSearchAgainEvent;
    [SerializeField] private GameEvent dismissOffersEvent;
    [SerializeField] private RealtorVariable currentRealtor;
    [SerializeField] private LotInformationList lotInformationList;
    [SerializeField] private ShopDataList shopDataList;
    [SerializeField] private BoolVariable handledClick;
    
    [Header("Mall Money")]
    [SerializeField] private FloatVariable mallMoney;
    [SerializeField] private TransactionData transactionData;
    
    private UIDocument document;
    private ScrollView overviewScreen;
    private ScreenContainer screenContainer;
    private bool screenIsActive;
    private List<OfferData> offerList;
    private Dictionary<TemplateContainer, EventCallback<ClickEvent>> acceptClickCallbacks;
    private ObjectPool<TemplateContainer> offerScreenPool;
    private Button renewOffersButton;
    private float realtorPrice;

    private void Start()
    {
        document = GetComponent<UIDocument>();
        screenContainer = GetComponent<ScreenContainer>();
        screenContainer.AddScreen(contractOfferScreen);
        overviewScreen = document.rootVisualElement.Q<ScrollView>();
        acceptClickCallbacks = new Dictionary<TemplateContainer, EventCallback<ClickEvent>>();
        offerScreenPool = new ObjectPool<TemplateContainer>(CreateOfferElement, GetOfferElement, ReleaseOfferElement, DeleteOfferElement);
        renewOffersButton = document.rootVisualElement.Q<Button>("RenewOffersButton");
        renewOffersButton.RegisterCallback<ClickEvent>(evt =>
        {
            mallMoney.Value -= realtorPrice;
            transactionData.AddTransaction(TransactionType.Realtor, realtorPrice * -1f);
            realtorSearchAgainEvent.Raise();
            screenContainer.ClosePopup();
        });

        document.rootVisualElement.Q<Button>("DismissButton").RegisterCallback<ClickEvent>(evt =>
        {
            dismissOffersEvent.Raise();
            screenContainer.ClosePopup();
        });
    }

    /// <summary>
    /// Opens a popup holding the offer screen and displays the given offers.
    /// </summary>
    /// <param name="offers">The list of offers that should be presented to the player.</param>
    public void ShowOffers(List<OfferData> offers)
    {
        screenContainer.ShowPopup(OnCloseScreen);
        
        screenIsActive = true;
        offerList = offers;
        realtorPrice = currentRealtor.Value.Price;
        renewOffersButton.text = "Search again (" + realtorPrice.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT")) + ")";
        DisplayOffers();
    }

    /// <summary>
    /// Closes the popup with the offer screen.
    /// </summary>
    public void CloseScreen()
    {
        if (screenIsActive)
        {
            screenContainer.ClosePopup();
        }
    }

    /// <summary>
    /// Handles the closing of the screen. Deallocates offer elements and invokes the <see cref="closedOfferScreenEvent"/>.
    /// </summary>
    private void OnCloseScreen()
    {
        screenIsActive = false;
        foreach (var element in overviewScreen.contentContainer.Children())
        {
            if (element.style.display == DisplayStyle.Flex)
            {
                offerScreenPool.Release((TemplateContainer) element);
            }
        }
        closedOfferScreenEvent.Raise();
    }
    
    /// <summary>
    /// Resets all elements to be available again.
    /// After that it's going through the list of offers and displays the information to the offer screen.
    /// </summary>
    private void DisplayOffers()
    {
        if (!screenIsActive)
        {
            return;
        }
        
        // Release all elements
        foreach (var element in overviewScreen.contentContainer.Children())
        {   
            if (element.style.display == DisplayStyle.Flex)
            {
                offerScreenPool.Release((TemplateContainer) element);
            }
        }
        
        foreach (var offer in offerList)
        {
            var newChild = offerScreenPool.Get();
            
            // Set shop info
            newChild.Q<Label>("NameLabel").text = offer.ShopData.name;
            newChild.Q<Label>("CategoryLabel").text = offer.ShopData.shopCategoryData.name;
            var productsList = newChild.Q<ProductsList>();
            foreach (var product in offer.ShopData.products)
            {
                productsList.AddProduct(product, offer.ShopData.GetProductPrice(product));
            }
            newChild.Q<RatingElement>().UpdateRating(offer.ShopData.rating);
            
            // Set offer info
            newChild.Q<Label>("RentLabel").text = "Rent: "+offer.Rent.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
            newChild.Q<Label>("CommissionLabel").text = "Commission: "+offer.Commission.ToString("P");
            newChild.Q<Label>("LengthLabel").text = "Length: " +offer.ContractLength + " months";
            newChild.userData = offer;
            
            // Add event callback
            var clickCallback = new EventCallback<ClickEvent>(evt =>
            {
                if (handledClick.Value) return;
                acceptOfferEvent.Raise(offer);
                screenContainer.ClosePopup();
            });
            newChild.Q<Button>("SignButton").RegisterCallback(clickCallback);
            acceptClickCallbacks.Add(newChild, clickCallback);
        }

        UpdateCategoryOverview();
    }

    /// <summary>
    /// Updates the overview of the contracted categories.
    /// </summary>
    private void UpdateCategoryOverview()
    {
        var label = document.rootVisualElement.Q<Label>("CategoryOverviewLabel");
        label.text = "Shops per category: ";

        var shopsPerCategory = new Dictionary<Color, int>();
        
        // Fill the dictionary with all available categories
        foreach (var shopCategoryData in shopDataList.GetAvailableCategories())
        {
            shopsPerCategory.Add(shopCategoryData.color, 0);
        }

        // Count number of shops per category
        foreach (var contractData in lotInformationList.GetContracts())
        {
            if (contractData.ShopData != null)
            {
                shopsPerCategory[contractData.ShopData.shopCategoryData.color] += 1;
            }
        }

        // Write numbers to label
        // This is a strange way to do that, but the "rich-text" option didn't work with this version of UI-Toolkit...
        foreach (var shopCategoryData in shopDataList.GetAvailableCategories())
        {
            if (shopsPerCategory.ContainsKey(shopCategoryData.color))
            {
                label.text += shopCategoryData.name + ": " + shopsPerCategory[shopCategoryData.color] + " ";
            }
        }
        
    }
    
    /// <summary>
    /// Creates an element from the template;
    /// </summary>
    /// <returns>The newly created element.</returns>
    private TemplateContainer CreateOfferElement()
    {
        var newChild = contractOfferTemplate.Instantiate();
        newChild.style.display = DisplayStyle.None;
        
        overviewScreen.Add(newChild);
        return newChild;
    }

    /// <summary>
    /// Shows an element, so it can be used.
    /// </summary>
    /// <param name="element">The element that should be shown.</param>
    private void GetOfferElement(TemplateContainer element)
    {
        element.style.display = DisplayStyle.Flex;
    }

    /// <summary>
    /// Removes all callbacks and then also hides the element.
    /// </summary>
    /// <param name="element">The element that should be released.</param>
    private void ReleaseOfferElement(TemplateContainer element)
    {
        // Remove click callback if registered
        if (acceptClickCallbacks.ContainsKey(element))
        {
            element.Q<Button>("SignButton").UnregisterCallback(acceptClickCallbacks[element]);
            acceptClickCallbacks.Remove(element);
        }
        
        // Clear product list
        element.Q<ProductsList>().ClearList();
        
        element.style.display = DisplayStyle.None;
    }

    /// <summary>
    /// Removes the element from the visual hierarchy.
    /// </summary>
    /// <param name="element">The element that should be destroyed.</param>
    private void DeleteOfferElement(TemplateContainer element)
    {
        // Remove click callback if registered
        if (acceptClickCallbacks.ContainsKey(element))
        {
            element.Q<Button>("SignButton").UnregisterCallback(acceptClickCallbacks[element]);
            acceptClickCallbacks.Remove(element);
        }
        
        element.RemoveFromHierarchy();
    }
}
