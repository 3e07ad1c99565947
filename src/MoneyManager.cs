/*
 * Books each month's income and costs, watches the balance for low-balance and no-money
 * notifications, and fails the level after enough days without money. CheckBalance runs on every
 * change of mallMoney, so each separate credit or debit in MonthPassed is checked as it happens.
 * The bankruptcyNotificationShown flag links CheckBalance to DayPassed. Days are counted only
 * while the flag is set, and clearing it resets the count.
 */
using UnityEngine;
using UnityEngine.Events;

public class MoneyManager : MonoBehaviour
{
    [SerializeField] private FloatVariable mallMoney;

    [SerializeField] private FloatVariable lastMonthsCashflow;
    [SerializeField] private TransactionData transactionData;

    [SerializeField] private LotInformationList lotInformationList;
    [SerializeField] private System.Collections.Generic.List<LoanInfoVariable> loans;
    
    [SerializeField] private MarketingVariable marketingVariable;

    [SerializeField, Range(0, 20000), Header("Notification")] private int lowBalanceNotificationThreshold;
    [SerializeField] private NotificationEvent notificationEvent;
    [SerializeField] private NotificationEvent disposeNotificationEvent;
    [SerializeField] private Sprite moneyIcon;
    [SerializeField] private GameEvent showMoneyScreen;

    [Header("Bankruptcy")]
    [SerializeField] private int finalBankruptcyDays = 84;
    [SerializeField] private GameEvent failedLevelEvent;

    private bool lowBalanceNotificationShown = false;
    private bool bankruptcyNotificationShown = false;

    private int daysOfBankruptcy = 0;

    private NotificationData lowBalanceNotification;
    private NotificationData bankruptcyNotification;

    private void Start()
    {
        mallMoney.valueChanged.AddListener(CheckBalance);

        // Both notifications are created once, and the same instances are raised and disposed.
        lowBalanceNotification = new NotificationData("Your balance is low!", moneyIcon, () =>
        {
            showMoneyScreen.Raise();
        }, NotificationImportance.Low, 7);

        bankruptcyNotification = new NotificationData("You have no money!", moneyIcon, () =>
        {
            showMoneyScreen.Raise();
        }, NotificationImportance.High, int.MaxValue);
    }

    public void MonthPassed()
    {
        // Each month books rent from contracts, then rates of active loans, upkeep per lot and
        // marketing. Each item is also recorded as a transaction, with costs as negative amounts.
        foreach (ContractData contract in lotInformationList.GetContracts())
        {
            mallMoney.Value += contract.Rent;

            transactionData.AddTransaction(TransactionType.Rent, contract.Rent);
        }

        foreach (LoanInfoVariable loan in loans)
        {
            if (loan.LoanActive)
            {
                mallMoney.Value -= loan.MonthlyRate;

                transactionData.AddTransaction(TransactionType.Loan, loan.MonthlyRate * -1);

                // Each payment shortens the loan by one month and lowers the amount owed by the
                // rate.
                loan.RemainingMonths--;
                loan.SetAmount -= loan.MonthlyRate;
            }
        }

        foreach (LotInformation entry in lotInformationList.GetEntries())
        {
            mallMoney.Value -= entry.Upkeep;

            transactionData.AddTransaction(TransactionType.Upkeep, entry.Upkeep * -1f);
        }

        mallMoney.Value -= marketingVariable.CostsPerMonth;

        transactionData.AddTransaction(TransactionType.Marketing, marketingVariable.CostsPerMonth * -1f);

        // Read after every transaction of the month has been recorded.
        lastMonthsCashflow.Value = transactionData.GetCurrentCashflow();
        Debug.Log("Cashflow of the month: " + lastMonthsCashflow.Value.ToString());
    }

    private void CheckBalance()
    {
        // The low-balance notice is raised once for a balance from 1 up to just below the
        // threshold. It is cleared only when the balance rises above the threshold, so a balance
        // exactly at the threshold changes nothing.
        if (mallMoney.Value < lowBalanceNotificationThreshold && mallMoney.Value >= 1 && !lowBalanceNotificationShown)
        {
            notificationEvent.Raise(lowBalanceNotification);
            lowBalanceNotificationShown = true;
        }
        else if (mallMoney.Value > lowBalanceNotificationThreshold && lowBalanceNotificationShown)
        {
            lowBalanceNotificationShown = false;
            disposeNotificationEvent.Raise(lowBalanceNotification);
        }

        // Below 1, the low-balance notice is replaced by the bankruptcy one. Getting back to 1 or
        // more clears it and resets the day count.
        if(mallMoney.Value < 1 && !bankruptcyNotificationShown)
        {
            lowBalanceNotificationShown = false;
            disposeNotificationEvent.Raise(lowBalanceNotification);

            bankruptcyNotificationShown = true;
            notificationEvent.Raise(bankruptcyNotification);
        }
        else if (mallMoney.Value >= 1 && bankruptcyNotificationShown)
        {
            daysOfBankruptcy = 0;
            bankruptcyNotificationShown = false;
            disposeNotificationEvent.Raise(bankruptcyNotification);
        }
    }

    public void DayPassed()
    {
        if (bankruptcyNotificationShown)
        {
            daysOfBankruptcy++;
        }

        // With the default of 84, the level fails on the 84th counted day, and again on each later
        // day while the count stays at or above that.
        if(daysOfBankruptcy >= finalBankruptcyDays)
        {
            failedLevelEvent.Raise();
        }
    }
}
