/*
 * Holds one transaction's year, month, day, type and amount.
 */
using UnityEngine;

public class TransactionDetails
{
    public int Year { get; set; }
    public int Month { get; set; }
    public int Day { get; set; }

    public TransactionType Type { get; set; }
    public float Amount { get; set; }
}
