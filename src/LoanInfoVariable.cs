using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Contains all variables for a loan such as the company name, logo, interest, duration, maximum amount, set amount, current active loan.
/// </summary>
[CreateAssetMenu(menuName = "Variables/Loan Info Variable")]
public class LoanInfoVariable : ScriptableObject
{
    public string CompanyName;
    public Texture2D CompanyLogo;
    public int MaximumAmount;
    public int Interest;
    public int Duration;
    private int setAmount;
    private bool loanActive;

    public int SetAmount
    {
        get => setAmount;
        set
        {
            setAmount = value;
            LoanAmountChanged.Invoke();
        } 
    }

    public bool LoanActive
    {
        get => loanActive;
        set
        {
            loanActive = value;
            ActiveLoanChanged.Invoke();
        } 
    }

    public int MonthlyRate { get; set; }
    public int RemainingMonths { get; set; }
    public UnityEvent LoanAmountChanged { get; private set; }
    public UnityEvent ActiveLoanChanged { get; private set; }

    private void OnEnable()
    {
        LoanAmountChanged = new UnityEvent();
        ActiveLoanChanged = new UnityEvent();
    }
}
