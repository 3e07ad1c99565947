/*
 * Builds the marketing tab of the info popup and keeps a shared MarketingVariable in step with two
 * integer sliders. Start registers the screen template with the parent InfoPopup and looks up its
 * sliders and labels by name. It then hooks value-change callbacks that write the customer count
 * or advertised rating into the variable. Monthly costs depend on both values, so every change
 * runs through UpdateCosts.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class MarketingScreen : MonoBehaviour
{
    [SerializeField] private VisualTreeAsset marketingScreen;

    InfoPopup infoPopup;
    VisualElement marketingContainer;

    SliderInt customersSlider;
    SliderInt ratingSlider;
    Label costsLabel;
    Label customersLabel;
    RatingElement ratingElement;

    [FormerlySerializedAs("marketingData")] [SerializeField]
    private MarketingVariable marketingVariable;

    private void Start()
    {
        infoPopup = GetComponentInParent<InfoPopup>();

        TemplateContainer screen = infoPopup.AddScreen(marketingScreen, InfoPopupScreens.Marketing);

        marketingContainer = screen.Q<VisualElement>("MarketingContainer");

        customersSlider = marketingContainer.Q<SliderInt>("CustomersSlider");
        ratingSlider = marketingContainer.Q<SliderInt>("RatingSlider");
        costsLabel = marketingContainer.Q<Label>("CostsLabel");
        ratingElement = marketingContainer.Q<RatingElement>();
        customersLabel = marketingContainer.Q<Label>("CustomersLabel");

        customersSlider.RegisterValueChangedCallback(v =>
        {
            marketingVariable.CustomersPerMonth = v.newValue;
            customersLabel.text = v.newValue.ToString();
            UpdateCosts();
        });

        ratingSlider.RegisterValueChangedCallback(v =>
        {
            marketingVariable.AdvertisedRating = v.newValue;
            ratingElement.UpdateRating(v.newValue);
            UpdateCosts();
        });

        // The variable is set to 1 and 1 on start, and costs are computed once so the label is
        // filled before any slider moves.
        marketingVariable.CustomersPerMonth = 1;
        marketingVariable.AdvertisedRating = 1;
        UpdateCosts();
    }

    private void UpdateCosts()
    {
        // Costs grow linearly with customers and with the square of the rating: 10 customers at
        // rating 3 cost 10 * 1000 * 9 = 90000. The result is shown as currency without decimals in
        // the Austrian German culture.
        marketingVariable.CostsPerMonth =
            marketingVariable.CustomersPerMonth * 1000 * Mathf.Pow(marketingVariable.AdvertisedRating, 2);
        costsLabel.text = marketingVariable.CostsPerMonth.ToString("C0",
                                                                   CultureInfo.CreateSpecificCulture("de-AT"));
    }
}
