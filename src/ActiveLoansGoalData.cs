/*
 * Marks the goal reached once no listed loan is active. Each change to a loan's active flag
 * re-runs the base ValueChanged check, which recounts the active loans, stores the count for
 * GetStatus and raises the progress event.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

/// <summary>
/// Checks that the player has no active loan for the goal to be reached.
/// </summary>
[CreateAssetMenu(menuName = "Variables/Goals/ActiveLoansGoalData")]
public class ActiveLoansGoalData : GoalData
{
   
    public System.Collections.Generic.List<LoanInfoVariable> loanInfos;
    private int activeLoans;

    public override void Initialize(int index)
    {
        reachedEvent = new UnityEvent<int, bool,int>();
        foreach (var loanInfoVariable in loanInfos)
        {
            loanInfoVariable.ActiveLoanChanged.AddListener(ValueChanged);
        }
        this.index = index;
    }

    public override string GetStatus()
    {
        return "Active loans: " + activeLoans;
    }

    protected override (bool, int) ReachedGoal()
    {
        activeLoans = loanInfos.Count(loanInfo => loanInfo.LoanActive);
        // With 1 of 4 loans active, progress is 100 - 25 = 75.
        return (activeLoans < 1, 100-(int)((float)activeLoans/loanInfos.Count*100));
    }
}
