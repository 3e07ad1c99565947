/*
 * Builds one card per configured loan, lets the player choose an amount with a percentage slider,
 * and switches each loan between taken and repaid through its button. Each card keeps its
 * LoanInfoVariable in userData, and the loan's SetAmount, MonthlyRate, RemainingMonths and
 * LoanActive are written here and read back by the button and change handlers. While a loan is
 * active, a listener on mallMoney's valueChanged enables the repay button only when the balance
 * covers the outstanding amount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class DisplayLoans : MonoBehaviour
{
    [SerializeField] private VisualTreeAsset loanInfoTemplate;
    [SerializeField] private List<LoanInfoVariable> loanInfos;

    [SerializeField] private FloatVariable mallMoney;

    [FormerlySerializedAs("transactionList")]
    [SerializeField] private TransactionData transactionData;

    private VisualElement loanContainer;
    /// <summary>
    /// Holds each active loan's repayment-check delegate at that loan's index in loanInfos, because
    /// RemoveListener needs the exact instance that was added.
    /// </summary>
    private List<UnityAction> checkLoanRepayments;

    private IEnumerator Start()
    {
        // Waits until the end of the first frame before querying the UIDocument's root for
        // LoanContainer.
        yield return new WaitForEndOfFrame();
        var document = GetComponentInParent<UIDocument>();
        loanContainer = document.rootVisualElement.Q<VisualElement>("LoanContainer");
        // Starts with one null entry per loan, so writing by loan index works before any loan has
        // been taken.
        checkLoanRepayments = new List<UnityAction>(new UnityAction[loanInfos.Count]);
        SetupLoanInfos();
    }

    private void SetupLoanInfos()
    {
        foreach (var loanInfo in loanInfos)
        {
            var infoContainer = loanInfoTemplate.Instantiate();

            infoContainer.Q<Label>("LoanCompanyNameLabel").text = loanInfo.CompanyName;
            infoContainer.Q<VisualElement>("LoanCompanyLogo").style.backgroundImage = new StyleBackground(loanInfo.CompanyLogo);
            // Uses the de-AT currency format with no decimals, like every amount shown on the
            // card.
            infoContainer.Q<Label>("LoanAmountLabel").text = loanInfo.MaximumAmount.ToString("C0", System.Globalization.CultureInfo.CreateSpecificCulture("de-AT"));
            infoContainer.Q<Label>("InterestLabel").text = "@ " + loanInfo.Interest + " % p.a.";
            infoContainer.Q<Label>("DurationLabel").text = "per month for " + loanInfo.Duration + " months";

            // Lets LoanButtonClicked recover the loan from the card it receives.
            infoContainer.userData = loanInfo;

            infoContainer.Q<SliderInt>("MoneySlider").RegisterValueChangedCallback((evt) =>
            {
                // The slider value is a percentage of the maximum, truncated to int: a maximum of
                // 50000 at 40 gives 20000.
                var loanAmount = (int)(loanInfo.MaximumAmount * evt.newValue * 0.01);
                var monthlyRate = CalculateMonthlyRate(loanAmount, loanInfo.Interest, loanInfo.Duration);
                infoContainer.Q<Label>("LoanAmountLabel").text = loanAmount.ToString("C0", System.Globalization.CultureInfo.CreateSpecificCulture("de-AT"));
                infoContainer.Q<Label>("MonthlyRate").text = monthlyRate.ToString("C0", System.Globalization.CultureInfo.CreateSpecificCulture("de-AT"));

                // A taken loan therefore uses the amount and rate of the last slider position.
                UpdateLoanInfo(loanInfo, loanAmount, monthlyRate);

                infoContainer.Q<Button>("TakeLoanButton").SetEnabled(loanAmount > 0);
            });

            // The first card state assumes the full maximum, which is also the value
            // ResetLoanInfos puts back on the slider.
            var monthlyRate = CalculateMonthlyRate(loanInfo.MaximumAmount, loanInfo.Interest, loanInfo.Duration);
            infoContainer.Q<Label>("MonthlyRate").text = monthlyRate.ToString("C0", System.Globalization.CultureInfo.CreateSpecificCulture("de-AT"));

            infoContainer.Q<Button>("TakeLoanButton").RegisterCallback<ClickEvent, TemplateContainer>(LoanButtonClicked, infoContainer);

            UpdateLoanInfo(loanInfo, loanInfo.MaximumAmount, monthlyRate);

            // Reacts to changes of this loan's data and does nothing unless the loan is active.
            loanInfo.LoanAmountChanged.AddListener(() =>
            {
                if (!loanInfo.LoanActive)
                    return;

                // The loan ends when no months remain or nothing is owed. Its repayment listener
                // is then removed, and the card and loan return to the full-maximum defaults.
                if(loanInfo.RemainingMonths < 1 || loanInfo.SetAmount <= 0)
                {
                    loanInfo.LoanActive = false;

                    var loanIndex = loanInfos.IndexOf(loanInfo);
                    mallMoney.valueChanged.RemoveListener(checkLoanRepayments[loanIndex]);

                    ResetLoanInfos(loanInfo, infoContainer);

                    var newMonthlyRate = CalculateMonthlyRate
                    (
                        loanInfo.MaximumAmount, 
                        loanInfo.Interest, 
                        loanInfo.Duration
                    );

                    UpdateLoanInfo(loanInfo, loanInfo.MaximumAmount, newMonthlyRate);
                }
                else
                {
                    infoContainer.Q<Label>("LoanAmountLabel").text = loanInfo.SetAmount.ToString("C0", System.Globalization.CultureInfo.CreateSpecificCulture("de-AT"));
                    infoContainer.Q<Label>("DurationLabel").text = "per month for " + loanInfo.RemainingMonths + " months";
                }
            });

            loanContainer.Add(infoContainer);
        }
    }

    /// <summary>
    /// Besides the amount and rate, this resets RemainingMonths to the full Duration and marks the
    /// loan inactive. It is used for slider changes and for ending a loan.
    /// </summary>
    private void UpdateLoanInfo(LoanInfoVariable loanInfo, int amount, int monthlyRate)
    {
        loanInfo.SetAmount = amount;
        loanInfo.MonthlyRate = monthlyRate;
        loanInfo.RemainingMonths = loanInfo.Duration;
        loanInfo.LoanActive = false;
    }

    private void LoanButtonClicked(ClickEvent evt, TemplateContainer infoContainer)
    {
        var loanInfo = infoContainer.userData as LoanInfoVariable;

        // Repaying subtracts the whole outstanding SetAmount from mallMoney and records it as a
        // negative Loan transaction.
        if (loanInfo.LoanActive)
        {
            loanInfo.LoanActive = false;
   
            mallMoney.Value -= loanInfo.SetAmount;
            transactionData.AddTransaction(TransactionType.Loan, loanInfo.SetAmount * -1);

            var loanIndex = loanInfos.IndexOf(loanInfo);
            mallMoney.valueChanged.RemoveListener(checkLoanRepayments[loanIndex]);

            ResetLoanInfos(loanInfo, infoContainer);

            // Restores the loan to the full maximum with its default rate, the same state as after
            // setup.
            var monthlyRate = CalculateMonthlyRate(loanInfo.MaximumAmount, loanInfo.Interest, loanInfo.Duration);
            UpdateLoanInfo(loanInfo, loanInfo.MaximumAmount, monthlyRate);
        }
        else
        {
            // Taking the loan credits SetAmount to mallMoney and records a positive Loan
            // transaction. It then locks the slider and switches the card to the active style.
            loanInfo.LoanActive = true;

            mallMoney.Value += loanInfo.SetAmount;
            transactionData.AddTransaction(TransactionType.Loan, loanInfo.SetAmount);

            infoContainer.Q<Label>("LoanDescription").text = "Total remaining balance";
            infoContainer.Q<SliderInt>("MoneySlider").SetEnabled(false);
            infoContainer.Q<VisualElement>("LoanInfoContainer").AddToClassList("activeLoan");

            var repayLoanButton = infoContainer.Q<Button>("TakeLoanButton");
            repayLoanButton.text = "Repay loan";

            // Runs on each later mallMoney change. The credit above happens before it is added, so
            // the button is not re-checked until the next change.
            UnityAction checkRepayLoan = () =>
            {
                SetRepayLoanButton(loanInfo, repayLoanButton);
            };

            var loanIndex = loanInfos.IndexOf(loanInfo);
            checkLoanRepayments[loanIndex] = checkRepayLoan;
            mallMoney.valueChanged.AddListener(checkRepayLoan);
        }
    }

    private void ResetLoanInfos(LoanInfoVariable loanInfo, TemplateContainer infoContainer)
    {
        infoContainer.Q<VisualElement>("LoanInfoContainer").RemoveFromClassList("activeLoan");

        infoContainer.Q<Label>("LoanDescription").text = "Total amount";
        infoContainer.Q<SliderInt>("MoneySlider").SetEnabled(true);
        // If the slider was not already at 100, this raises its change event, and the slider
        // callback recomputes the amount as the full maximum.
        infoContainer.Q<SliderInt>("MoneySlider").value = 100;

        infoContainer.Q<Label>("DurationLabel").text = "per month for " + loanInfo.Duration + " months";
        infoContainer.Q<Label>("LoanAmountLabel").text = loanInfo.MaximumAmount.ToString("C0", System.Globalization.CultureInfo.CreateSpecificCulture("de-AT"));

        var loanButton = infoContainer.Q<Button>("TakeLoanButton");
        loanButton.text = "Take loan";
        loanButton.SetEnabled(true);
    }

    /// <summary>
    /// With 15000 in the balance and 20000 owed, the button is disabled.
    /// </summary>
    private void SetRepayLoanButton(LoanInfoVariable loanInfo, Button loanButton)
    {
        if(mallMoney.Value >= loanInfo.SetAmount)
        {
            loanButton.SetEnabled(true);
        }
        else
        {
            loanButton.SetEnabled(false);
        }
    }

    /// <summary>
    /// Compounds the yearly interest over the loan's years, spreads the total evenly over the
    /// months and truncates. For example, 12000 at 5 % over 12 months gives 12000 × 1.05 / 12 =
    /// 1050. Expects a positive duration.
    /// </summary>
    private int CalculateMonthlyRate(int amount, int interestRate, int duration)
    {
        return (int)(amount * Mathf.Pow((float)(1 + interestRate * 0.01), duration / 12f) / duration);
    }
}
