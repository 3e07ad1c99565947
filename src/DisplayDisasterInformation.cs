/*
 * Shows a disaster's description with a button to pay for the fix, enabled only while the mall's
 * money covers the cost. Display stores the disaster and listens for money changes; Hide stops
 * listening. A click deducts the cost, logs it as a negative Disaster transaction and invokes the
 * disaster's fix event.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class DisplayDisasterInformation : MonoBehaviour, IDisplayInformation
{
    [SerializeField] private FloatVariable mallMoney;
    [FormerlySerializedAs("transactionList")] [SerializeField] private TransactionData transactionData;

    private VisualElement disasterContainer;

    private Label disasterDescriptionLabel;
    private Button fixDisasterButton;
    
    private DisasterInformation currentDisaster;

    private void Start()
    {
        UIDocument document = GetComponentInParent<UIDocument>();

        disasterContainer = document.rootVisualElement.Q<VisualElement>("DisasterContainer");

        disasterDescriptionLabel = disasterContainer.Q<Label>("DisasterDescription");
        fixDisasterButton = disasterContainer.Q<Button>("FixDisaster");
        fixDisasterButton.RegisterCallback<ClickEvent>(FixDisaster);
        // The button label shows this fixed 25000, while the charge and the enable check use
        // DisasterData.Costs.
        int costs = 25000;
        fixDisasterButton.text = $"Fire department\n({costs.ToString("C0", CultureInfo.CreateSpecificCulture("de-AT"))})";
    }

    public void Display(DisasterInformation disasterInformation)
    {
        currentDisaster = disasterInformation;
        mallMoney.valueChanged.AddListener(CheckButton);
        
        disasterDescriptionLabel.text = disasterInformation.DisasterData.Description;
        disasterContainer.parent.style.display = DisplayStyle.Flex;

        CheckButton();
    }

    public void Hide()
    {
        disasterContainer.parent.style.display = DisplayStyle.None;

        mallMoney.valueChanged.RemoveListener(CheckButton);
    }

    private void FixDisaster(ClickEvent evt)
    {
        mallMoney.Value -= currentDisaster.DisasterData.Costs;
        transactionData.AddTransaction(TransactionType.Disaster, currentDisaster.DisasterData.Costs * -1);
        // The fix event is invoked after the money and transaction updates.
        currentDisaster.FixEvent.Invoke();
    }

    private void CheckButton()
    {
        // Uses >=, so money exactly equal to the cost is enough.
        fixDisasterButton.SetEnabled(mallMoney.Value >= currentDisaster.DisasterData.Costs);
    }
}
