/*
 * Ledger asset that stamps each transaction with the current in-game year, month and day, stores
 * it in memory and fires transactionAdded. The queries filter that list by month. One returns the
 * month's entries sorted by type, one sums the amounts per type, and one sums all amounts for the
 * current month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Data/Transaction Data")]
public class TransactionData : ScriptableObject
{
    public UnityEvent transactionAdded;
    
    /// <summary>
    /// This list is not serialized, so the ledger exists only in memory and starts empty when the
    /// asset is loaded.
    /// </summary>
    private List<TransactionDetails> transactions = new List<TransactionDetails>();

    [SerializeField] private IntVariable year;
    [SerializeField] private IntVariable month;
    [SerializeField] private IntVariable day;

    public void AddTransaction(TransactionType type, float amount)
    {
        TransactionDetails details = new TransactionDetails
        {
            Year = year.Value,
            Month = month.Value,
            Day = day.Value,
            Amount = amount,
            Type = type
        };

        transactions.Add(details);
        
        transactionAdded.Invoke();
    }

    public List<TransactionDetails> GetTransactions()
    {
        // Returns the live list, not a copy.
        return transactions;
    }

    public List<TransactionDetails> GetTransactionsFromMonth(int month, int year)
    {
        // OrderBy is a stable sort, so entries of the same type keep the order in which they were
        // added.
        return transactions
            .FindAll(td => td.Month == month && td.Year == year)
            .OrderBy(td => td.Type).ToList();
    }

    public Dictionary<TransactionType, float> GetSumsPerTypeForMonth(int month, int year)
    {
        var result = new Dictionary<TransactionType, float>();

        // Every enum member starts at 0, so the result has a key for each type even in an empty
        // month, and the += below always finds its key.
        foreach (TransactionType type in Enum.GetValues(typeof(TransactionType)).Cast<TransactionType>())
        {
            result.Add(type, 0);
        }
        
        foreach (var td in transactions)
        {
            if (td.Year == year && td.Month == month)
            {
                result[td.Type] += td.Amount;
            }
        }

        return result;
    }

    public float GetCurrentCashflow()
    {
        float cashflow = 0;

        foreach (var td in transactions)
        {
            // Reads the live date variables, so only the current month counts. Example: amounts
            // 300 and -500 give a cashflow of -200.
            if (td.Year == year.Value && td.Month == month.Value)
            {
                cashflow += td.Amount;
            }
        }

        return cashflow;
    }
}
