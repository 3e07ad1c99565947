/*
 * Shows per-type transaction totals in a scroll view of twelve month panels, with the first panel
 * filled from the current month and year. Start builds the column headers and panels, subscribes
 * to new transactions and fills that first panel. Each new transaction, and each call to
 * MoveListsByOneMonth, refreshes the first panel from TransactionData. Awake replaces the number
 * formatting culture for the current thread and the default for new threads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UIElements;

public class DisplayTransactions : MonoBehaviour
{
    [SerializeField] private TransactionData transactionData;
    [SerializeField] private VisualTreeAsset transactionMonthListTemplate;

    [SerializeField] private IntVariable currentYear;
    [SerializeField] private IntVariable currentMonth;
    [SerializeField] private IntVariable currentDay;

    private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

    private ScrollView transactionScrollView;
    private UIDocument document;

    private const string Invisible = "invisible";

    private void Awake()
    {
        // Clones the current culture and sets comma decimals, dot grouping and a leading minus
        // sign for negatives before installing it.
        var customCulture = (System.Globalization.CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
        customCulture.NumberFormat.NumberDecimalSeparator = ",";
        customCulture.NumberFormat.NumberGroupSeparator = ".";
        customCulture.NumberFormat.NumberNegativePattern = 1;

        Thread.CurrentThread.CurrentCulture = customCulture;
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = customCulture;
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = customCulture;
    }

    private IEnumerator Start()
    {
        // Waits for the end of the first frame before querying the UI document.
        yield return waitForEndOfFrame;

        document = GetComponentInParent<UIDocument>();
        transactionScrollView = document.rootVisualElement.Q<ScrollView>("TransactionScrollView");

        var transactionListLabels = document.rootVisualElement.Q<VisualElement>("TransactionListLabels");
        // An empty first header is followed by one header per TransactionType name. These are in
        // the same enum order SetupTransactionLists uses, so the columns line up.
        var dateTimeLabel = new Label();
        transactionListLabels.Add(dateTimeLabel);
        foreach (string name in System.Enum.GetNames(typeof(TransactionType)))
        {
            var label = new Label
            {
                text = name,
            };
            transactionListLabels.Add(label);
        }

        SetupTransactionLists();

        transactionData.transactionAdded.AddListener(HandleNewTransaction);

        UpdateTransactions();
    }

    public void MoveListsByOneMonth()
    {
        // Moves the last panel to the front, so the oldest of the twelve is reused for the new
        // month and the others shift one place down.
        var lastList = transactionScrollView[transactionScrollView.childCount - 1];
        transactionScrollView.RemoveAt(transactionScrollView.childCount - 1);
        transactionScrollView.Insert(0, lastList);

        UpdateTransactions();
    }

    private void UpdateTransactions()
    {
        // Only panel 0 is refreshed. For example, Rent 3000 and Upkeep -1200 show in green and
        // red, with a green sum of 1800.
        var month = currentMonth.Value;
        var year = currentYear.Value;
        var sumsPerType = transactionData.GetSumsPerTypeForMonth(month, year);

        float sum = 0;

        var transactionListContainer = transactionScrollView[0];
        // Panels are created invisible, and filling one reveals it.
        transactionListContainer.RemoveFromClassList(Invisible);

        var monthLabel = transactionListContainer.Q<Label>("MonthLabel");
        monthLabel.text = month.ToString() + " M " + year.ToString() + " Y";

        var transactionList = transactionListContainer.Q<VisualElement>("TransactionList");
        foreach (var pair in sumsPerType)
        {
            // Matches the label whose userData holds this type, as tagged in
            // SetupTransactionLists.
            var transactionLabel = transactionList.Children().First(ve => (TransactionType)ve.userData == pair.Key) as Label;
            var amountString = pair.Value.ToString("C0", System.Globalization.CultureInfo.CreateSpecificCulture("de-AT"));

            sum += pair.Value;
            var color = Color.green;
            if (pair.Value < 0)
            {
                color = Color.red;
            }
            else if (pair.Value == 0)
            {
                // Zero totals are shown blank instead of as a zero amount.
                amountString = "";
            }

            transactionLabel.text = amountString;
            transactionLabel.style.color = color;
        }

        var sumLabel = transactionListContainer.Q<Label>("SumLabel");
        sumLabel.text = sum.ToString("C0", System.Globalization.CultureInfo.CreateSpecificCulture("de-AT"));
        sumLabel.style.color = Color.green;
        if (sum < 0)
        {
            sumLabel.style.color = Color.red;
        }
    }

    private void SetupTransactionLists()
    {
        // Creates twelve month panels, each with one right-aligned label per TransactionType.
        for (int i = 0; i < 12; i++)
        {
            var copy = transactionMonthListTemplate.Instantiate();
            copy.AddToClassList(Invisible);

            var transactionList = copy.Q<VisualElement>("TransactionList");

            foreach (TransactionType type in System.Enum.GetValues(typeof(TransactionType)).Cast<TransactionType>())
            {
                var label = new Label
                {
                    userData = type
                };
                label.style.unityTextAlign = TextAnchor.MiddleRight;
                transactionList.Add(label);
            }

            transactionScrollView.Add(copy);
        }
    }

    private void HandleNewTransaction()
    {
        // Refreshes the current month's panel on every added transaction.
        UpdateTransactions();
    }
}
