/*
 * Fills a contract panel in a UI Toolkit document with a shop's name, category icon, rent,
 * remaining months, rating and products. Its buttons let the player renew, toggle auto-renew or
 * terminate the contract. Start must run before Display, because it caches the element queries and
 * wires the click handlers. Display subscribes to the contract's change events and Hide removes
 * those subscriptions, so switching contracts should go through Hide. Renewal and termination
 * share a confirm popup: the question is raised on one event, the yes/no answer arrives on
 * another, and that event's listeners are cleared after each answer.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UIElements;

public class DisplayContractInformation : MonoBehaviour, IDisplayInformation
{
    [SerializeField] private VisualTreeAsset productEntryTemplate;

    [SerializeField] private StringEvent showConfirmPopupEvent;
    [SerializeField] private BoolEvent confirmEvent;
    [SerializeField] private ContractDataEvent contractExpiredEvent;
    [SerializeField] private FloatVariable mallMoney;
    [SerializeField] private TransactionData transactionData;

    private VisualElement contractInfoContainer;

    private Label nameLabel;
    private VisualElement categoryIcon;
    private Label rentLabel;
    private Label lengthLabel;
    private RatingElement ratingElement;
    private Button renewContractButton;
    private Button autoRenewContractButton;
    private Button terminateContractButton;
    private ContractData currentContractData;

    private ProductsList productsList;

    private bool displayed = false;

    private void Start()
    {
        UIDocument document = GetComponentInParent<UIDocument>();

        contractInfoContainer = document.rootVisualElement.Q<VisualElement>("ContractInfoContainer");

        nameLabel = contractInfoContainer.Q<Label>("Name");
        categoryIcon = contractInfoContainer.Q<VisualElement>("CategoryIcon");
        rentLabel = contractInfoContainer.Q<Label>("Rent");
        lengthLabel = contractInfoContainer.Q<Label>("Length");
        productsList = contractInfoContainer.Q<ProductsList>();
        ratingElement = contractInfoContainer.Q<RatingElement>();
        // Resets the stars to zero until a contract is displayed.
        ratingElement.UpdateRating(0);

        renewContractButton = contractInfoContainer.Q<Button>("RenewContractButton");
        renewContractButton.RegisterCallback<ClickEvent>(RenewContract);
        // Starts disabled; CheckRenewButton sets it from the contract's CanBeRenewed once Display
        // runs.
        renewContractButton.SetEnabled(false);

        autoRenewContractButton = contractInfoContainer.Q<Button>("AutoRenewContractButton");
        autoRenewContractButton.RegisterCallback<ClickEvent>(AutoRenewContract);

        terminateContractButton = contractInfoContainer.Q<Button>("TerminateContractButton");
        terminateContractButton.RegisterCallback<ClickEvent>(TerminateContract);

        // Money changes re-run the affordability check, which returns early while nothing is
        // displayed; OnDestroy removes this listener.
        mallMoney.valueChanged.AddListener(CheckTerminateButton);
    }

    private void OnDestroy()
    {
        mallMoney.valueChanged.RemoveListener(CheckTerminateButton);
    }

    public void Display(ContractData contractData)
    {
        currentContractData = contractData;
        contractInfoContainer.parent.style.display = DisplayStyle.Flex;
        nameLabel.text = contractData.ShopData.name;
        categoryIcon.style.backgroundImage = new StyleBackground(contractData.ShopData.shopCategoryData.icon);
        // Formats rent as currency with no decimals, using the de-AT culture's symbol and group
        // separator.
        rentLabel.text = contractData.Rent.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"));
        SetContractLengthLabel(contractData.ContractLength);
        ratingElement.UpdateRating(contractData.ShopData.rating);
        // Products are appended to whatever the list holds; only Hide clears it, so without Hide
        // entries from several contracts would pile up.
        foreach (ProductData productData in contractData.ShopData.products)
        {
            productsList.AddProduct(productData, contractData.ShopData.GetProductPrice(productData));
        }

        contractData.ContractLengthChanged.AddListener(UpdateContractLength);
        contractData.ContractLengthChanged.AddListener(CheckTerminateButton);
        contractData.CanBeRenewedChanged.AddListener(CheckRenewButton);
        // Set before the checks below, because CheckTerminateButton does nothing while displayed
        // is false.
        displayed = true;
        // Re-shows the button row, which DisplayMovingIn hides after calling Display.
        contractInfoContainer.Q<VisualElement>("ContractButtonContainer").style.display = DisplayStyle.Flex;
        CheckRenewButton();
        CheckTerminateButton();
    }

    public void DisplayMovingIn(ContractData contractData)
    {
        Display(contractData);
        // Runs after Display so it overrides the button row and the length label that Display just
        // set.
        contractInfoContainer.Q<VisualElement>("ContractButtonContainer").style.display = DisplayStyle.None;
        lengthLabel.text = "Moving in";
    }

    public void UpdateContractLength()
    {
        if (!displayed) return;
        DisplayContractLength();
    }

    private void DisplayContractLength()
    {
        SetContractLengthLabel(currentContractData.ContractLength);
        CheckRenewButton();
    }

    public void Hide()
    {
        productsList.ClearList();
        // The null-conditional covers Hide being called before any contract was shown.
        currentContractData?.ContractLengthChanged.RemoveListener(UpdateContractLength);
        currentContractData?.ContractLengthChanged.RemoveListener(CheckTerminateButton);
        currentContractData?.CanBeRenewedChanged.RemoveListener(CheckRenewButton);
        contractInfoContainer.parent.style.display = DisplayStyle.None;
        displayed = false;
    }

    private void RenewContract(ClickEvent evt)
    {
        showConfirmPopupEvent.Raise($"Do you want to renew\nthis contract for 12 months?");

        // The listener clears every listener on the confirm event before acting, so it handles
        // only one answer; any other listener on that event is dropped too.
        confirmEvent.RegisterListener(result =>
        {
            confirmEvent.RemoveAllListeners();
            if (result)
            {
                // Adds a year, e.g. 2 months left becomes 14; the label and renew button are then
                // refreshed directly.
                currentContractData.ContractLength += 12;

                DisplayContractLength();
            }
        });
    }

    private void AutoRenewContract(ClickEvent evt)
    {
        // Flips both the data flag and the CSS class; CheckRenewButton later sets the class from
        // the flag, keeping them in step.
        currentContractData.AutoRenew = !currentContractData.AutoRenew;
        autoRenewContractButton.ToggleInClassList("selected");
    }

    private void TerminateContract(ClickEvent evt)
    {
        // Computed once at click time and reused in the callback, so the amount charged matches
        // the amount shown in the popup.
        float compensation = CalculateCompensation();
        showConfirmPopupEvent.Raise($"Do you want to terminate this contract?\nYou have to pay a compensation of {compensation.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"))}");

        confirmEvent.RegisterListener(result =>
        {
            if (result)
            {
                // Deducts the money and logs the same amount as a negative transaction of type
                // Other.
                mallMoney.Value -= compensation;
                transactionData.AddTransaction(TransactionType.Other, compensation * -1);

                currentContractData.TerminateContract();
                // Raised after TerminateContract, so listeners receive the contract already
                // terminated.
                contractExpiredEvent.Raise(currentContractData);
            }
            confirmEvent.RemoveAllListeners();
        });
    }

    private void SetContractLengthLabel(int contractLength)
    {
        lengthLabel.text = contractLength.ToString() + "m left";
        // Red when fewer than 3 months remain: 2 shows red, 3 shows white.
        lengthLabel.style.color = contractLength < 3 ? new StyleColor(Color.red) : new StyleColor(Color.white);
    }
    
    private void CheckRenewButton()
    {
        renewContractButton.SetEnabled(currentContractData.CanBeRenewed);
        renewContractButton.tooltip = currentContractData.NoRenewHint;

        autoRenewContractButton.EnableInClassList("selected", currentContractData.AutoRenew);
    }

    private void CheckTerminateButton()
    {
        if (!displayed) return;

        // Strictly greater: money exactly equal to the compensation leaves the button disabled.
        terminateContractButton.SetEnabled(mallMoney.Value > CalculateCompensation());
    }

    private float CalculateCompensation()
    {
        // Three quarters of the remaining rent, e.g. 4 months at 1000 rent gives 3000.
        return currentContractData.ContractLength * currentContractData.Rent * 0.75f;
    }
}
