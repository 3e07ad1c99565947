/*
 * Shows the selected lot's maintenance level, monthly upkeep and renovation price, and lets the
 * player pay for a renovation. Start looks up the UI elements, subscribes to selection and money
 * changes, and builds the maintenance color gradient. LotChanged moves a ValueChanged listener
 * from the previously selected lot's information to the new one. SetValues redraws the bar, label
 * and button whenever that event fires while the screen is shown. Display and Hide toggle the
 * screen and the screenIsActive flag that gates every redraw.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

/// <summary>
/// Displays information about a lot and allows renovations.
/// </summary>
public class DisplayLotInformation : MonoBehaviour, IDisplayInformation
{
    [SerializeField]
    private GameObjectVariable selectedObject;

    [SerializeField]
    private FloatVariable mallMoney;

    [SerializeField]
    private TransactionData transactionData;

    [SerializeField]
    private IntVariable contractMaintenanceThreshold;

    private VisualElement lotInformationContainer;

    private VisualElement maintenanceBar;

    private Label upkeepLabel;

    private Button renovateButton;

    /// <summary>
    /// Checked by SetValues and CheckRenovationButton, so events that arrive while the screen is
    /// hidden change nothing.
    /// </summary>
    private bool screenIsActive;

    /// <summary>
    /// Information object of the last selected lot; LotChanged replaces it and keeps one
    /// ValueChanged listener on it.
    /// </summary>
    private LotInformation lotInformation;

    /// <summary>
    /// Held in a field so that AddListener and RemoveListener receive the same delegate.
    /// </summary>
    private UnityAction setValuesAction;

    private readonly Gradient gradient = new();

    private void Start()
    {
        UIDocument screen = GetComponentInParent<UIDocument>();
        lotInformationContainer = screen.rootVisualElement.Q<VisualElement>("LotInfoContainer");
        maintenanceBar = lotInformationContainer.Q<VisualElement>("CurrentMaintenance");
        upkeepLabel = lotInformationContainer.Q<Label>("UpkeepLabel");
        renovateButton = lotInformationContainer.Q<Button>("RenovateButton");

        selectedObject.valueChanged.AddListener(LotChanged);
        renovateButton.RegisterCallback<ClickEvent>(RenovateButtonClicked);
        mallMoney.valueChanged.AddListener(CheckRenovationButton);
        setValuesAction = SetValues;

        // Maintenance colors
        Color red = new(0.70703125f, 0.3046875f, 0.265625f);
        Color orange = new(0.94921875f, 0.5703125f, 0.109375f);
        Color yellow = new(0.99609375f, 0.78125f, 0.4375f);
        Color lightGreen = new(0.5546875f, 0.734375f, 0.44140625f);
        Color darkGreen = new(0.140625f, 0.35546875f, 0.29296875f);

        // Keys run from darkGreen at time 0 to red at time 1. SetValues evaluates the gradient at
        // MaintenanceLevel / 100, so a level of 50 gives yellow and a level of 100 gives red.
        var gradientColors = new GradientColorKey[5];
        gradientColors[0] = new GradientColorKey(red, 1f);
        gradientColors[1] = new GradientColorKey(orange, 0.75f);
        gradientColors[2] = new GradientColorKey(yellow, 0.5f);
        gradientColors[3] = new GradientColorKey(lightGreen, 0.25f);
        gradientColors[4] = new GradientColorKey(darkGreen, 0f);

        var gradientAlphas = new GradientAlphaKey[5];
        gradientAlphas[0] = new GradientAlphaKey(1, 1f);
        gradientAlphas[1] = new GradientAlphaKey(1, 0.75f);
        gradientAlphas[2] = new GradientAlphaKey(1, 0.5f);
        gradientAlphas[3] = new GradientAlphaKey(1, 0.25f);
        gradientAlphas[4] = new GradientAlphaKey(1, 0f);
        gradient.SetKeys(gradientColors, gradientAlphas);
    }

    private void OnDestroy()
    {
        selectedObject.valueChanged.RemoveListener(LotChanged);
        mallMoney.valueChanged.RemoveListener(CheckRenovationButton);
    }

    /// <summary>
    /// Show the screen and the information about the selected lot.
    /// </summary>
    public void Display()
    {
        screenIsActive = true;
        SetValues();
        // The null-conditional call skips the subscription when the selected object has no
        // LotManager.
        selectedObject.Value.GetComponent<LotManager>()?.GetLotInformation().ValueChanged.AddListener(setValuesAction);
        CheckRenovationButton();

        lotInformationContainer.parent.style.display = DisplayStyle.Flex;
    }

    /// <summary>
    /// Hide the screen and unsubscribe from events.
    /// </summary>
    public void Hide()
    {
        lotInformationContainer.parent.style.display = DisplayStyle.None;
        screenIsActive = false;
        lotInformation?.ValueChanged.RemoveListener(setValuesAction);
    }

    private void LotChanged()
    {
        // Selections without a LotManager leave the current lot information and its listener
        // untouched.
        if (!selectedObject.Value.GetComponent<LotManager>())
        {
            return;
        }

        LotManager lotManager = selectedObject.Value.GetComponent<LotManager>();

        // Reselecting the same lot returns here, so no second listener is added.
        if (lotManager.GetLotInformation() == lotInformation)
        {
            return;
        }

        lotInformation?.ValueChanged.RemoveListener(setValuesAction);

        lotInformation = lotManager.GetLotInformation();
        lotInformation.ValueChanged.AddListener(setValuesAction);

        if (lotInformation.InRenovation)
        {
            renovateButton.SetEnabled(false);
            renovateButton.text = "Renovation in progress...";
        }
        else
        {
            renovateButton.SetEnabled(true);
        }
    }

    private void RenovateButtonClicked(ClickEvent evt)
    {
        // Pays for the renovation from mall money and records it as a negative transaction; a cost
        // of 5000 is logged as -5000.
        mallMoney.Value -= lotInformation.RenovationCosts;
        transactionData.AddTransaction(TransactionType.Renovation, lotInformation.RenovationCosts * -1);
        selectedObject.Value.GetComponent<LotManager>().RenovateLot();
        renovateButton.text = "Renovation in progress...";
        renovateButton.SetEnabled(false);
    }

    private void SetValues()
    {
        if (!screenIsActive)
        {
            return;
        }

        CheckRenovationButton();

        // The level is used directly as a percentage width, so a level of 40 fills 40% of the bar.
        maintenanceBar.style.width = new Length(lotInformation.MaintenanceLevel, LengthUnit.Percent);
        maintenanceBar.style.backgroundColor = gradient.Evaluate(lotInformation.MaintenanceLevel / 100f);

        // The C0 currency format with a fixed culture prints whole amounts with no decimal places.
        upkeepLabel.text = $"Monthly upkeep: {lotInformation.Upkeep.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"))}";

        // While a renovation runs, the button keeps the in-progress text set by LotChanged or
        // RenovateButtonClicked.
        if (!lotInformation.InRenovation)
        {
            renovateButton.text = $"Renovate\n({lotInformation.RenovationCosts.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"))})";
        }
    }

    private void CheckRenovationButton()
    {
        if (!screenIsActive || lotInformation.InRenovation)
        {
            return;
        }
        // Enabled only when the mall can afford the cost and the level is strictly above the
        // threshold. With money 6000, cost 5000, level 40 and threshold 30 the button is enabled,
        // while a level of exactly 30 disables it.
        renovateButton.SetEnabled(mallMoney.Value >= lotInformation.RenovationCosts && lotInformation.MaintenanceLevel > contractMaintenanceThreshold.Value);
    }
}
