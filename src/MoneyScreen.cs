/*
 * Adds the finances screen to the parent InfoPopup and switches between its transactions and loans
 * tabs. Start registers the screen and wires both tab buttons. The loans view starts hidden, so
 * transactions show first. Each tab handler marks its own button selected and shows its view while
 * hiding the other.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

public class MoneyScreen : MonoBehaviour
{
    [SerializeField] private VisualTreeAsset moneyScreenTemplate;

    private InfoPopup infoPopup;

    private VisualElement transactionsScreen;
    private Button transactionButton;

    private VisualElement loanScreen;
    private Button loanButton;

    private const string Hidden = "hidden";
    private const string Selected = "selected";

    private void Start()
    {
        // Needs an InfoPopup on this object or a parent, which ShowMoneyScreen also uses.
        infoPopup = GetComponentInParent<InfoPopup>();
        var moneyScreen = infoPopup.AddScreen(moneyScreenTemplate, InfoPopupScreens.Finances);

        transactionButton = moneyScreen.Q<Button>("TransactionsButton");
        transactionButton.RegisterCallback<ClickEvent>(ShowTransactions);

        loanButton = moneyScreen.Q<Button>("LoanButton");
        loanButton.RegisterCallback<ClickEvent>(ShowLoans);

        transactionsScreen = moneyScreen.Q<TemplateContainer>("TransactionList");
        loanScreen = moneyScreen.Q<TemplateContainer>("LoanScreen");
        loanScreen.AddToClassList(Hidden);
    }

    public void ShowMoneyScreen()
    {
        // Opens the popup at the Finances screen registered in Start.
        infoPopup.ShowPopup(InfoPopupScreens.Finances);
    }

    private void ShowTransactions(ClickEvent evt)
    {
        transactionButton.EnableInClassList(Selected, true);
        loanButton.EnableInClassList(Selected, false);

        transactionsScreen.RemoveFromClassList(Hidden);
        loanScreen.AddToClassList(Hidden);
    }

    private void ShowLoans(ClickEvent evt)
    {
        transactionButton.EnableInClassList(Selected, false);
        loanButton.EnableInClassList(Selected, true);

        loanScreen.RemoveFromClassList(Hidden);
        transactionsScreen.AddToClassList(Hidden);
    }

    private void CloseScreen()
    {

    }
}
