/*
 * Checks how goals report progress. Each goal is initialized with an index, a listener records
 * every (index, reached, percent) it raises, and FirstUpdate reports the starting state before the
 * watched values change. Int and float goals compare a variable with a target, and the other goals
 * track active loans and lot states. The last test runs the full game to count success raises.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GoalRulesTests
{
    private static List<(int index, bool reached, int percent)> Watch(GoalData goal, int index)
    {
        var seen = new List<(int, bool, int)>();
        // The listener is added before FirstUpdate so the starting report is recorded too.
        goal.Initialize(index);
        goal.ReachedEvent().AddListener((i, reached, percent) => seen.Add((i, reached, percent)));
        goal.FirstUpdate();
        return seen;
    }

    [Theory]
    [InlineData(ComparisonType.Lower, true, false, false)]
    [InlineData(ComparisonType.LowerEqual, true, true, false)]
    [InlineData(ComparisonType.Equal, false, true, false)]
    [InlineData(ComparisonType.Higher, false, false, true)]
    [InlineData(ComparisonType.HigherEqual, false, true, true)]
    public void IntAndFloatGoalsCompareTheWatchedValueWithTheTarget(ComparisonType type, bool at9, bool at10, bool at11)
    {
        // Percent is the value over the target of 10, so 9, 10 and 11 give 90, 100 and 110 for
        // every comparison; only reached depends on it.
        var expected = new[] { (4, at9, 90), (4, at10, 100), (4, at11, 110) };

        var intVariable = ScriptableObject.CreateInstance<IntVariable>();
        intVariable.Value = 9;
        var intGoal = ScriptableObject.CreateInstance<IntGoalData>();
        (intGoal.comparisonType, intGoal.value, intGoal.variableToWatch) = (type, 10, intVariable);
        var intSeen = Watch(intGoal, 4);
        intVariable.Value = 10;
        intVariable.Value = 11;
        Assert.Equal(expected, intSeen);
        // Achieved matches the last report, at value 11.
        Assert.Equal(at11, intGoal.Achieved);

        var floatVariable = ScriptableObject.CreateInstance<FloatVariable>();
        floatVariable.Value = 9;
        var floatGoal = ScriptableObject.CreateInstance<FloatGoalData>();
        (floatGoal.comparisonType, floatGoal.value, floatGoal.variableToWatch) = (type, 10, floatVariable);
        var floatSeen = Watch(floatGoal, 4);
        floatVariable.Value = 10;
        floatVariable.Value = 11;
        Assert.Equal(expected, floatSeen);
        Assert.Equal(at11, floatGoal.Achieved);
    }

    [Fact]
    public void ActiveLoansGoalIsReachedWithNoActiveLoan()
    {
        var loans = new List<LoanInfoVariable>
        {
            ScriptableObject.CreateInstance<LoanInfoVariable>(), ScriptableObject.CreateInstance<LoanInfoVariable>()
        };
        var goal = ScriptableObject.CreateInstance<ActiveLoansGoalData>();
        goal.loanInfos = loans;
        var seen = Watch(goal, 1);
        loans[0].LoanActive = true;
        loans[1].LoanActive = true;
        loans[0].LoanActive = false;
        loans[1].LoanActive = false;

        // Percent is the share of loans not active: with none of two active it is 100, with one
        // 50, with both 0. The goal counts as reached only at 100.
        Assert.Equal(new[] { (1, true, 100), (1, false, 50), (1, false, 0), (1, false, 50), (1, true, 100) }, seen);
    }

    [Fact]
    public void DisasterGoalIsReachedWithNoLotInDisasterIncludingLotsAddedLater()
    {
        var lots = ScriptableObject.CreateInstance<LotInformationList>();
        var first = new LotInformation { ContractData = new ContractData() };
        lots.Add(first);
        lots.Add(new LotInformation { ContractData = new ContractData() });
        var goal = ScriptableObject.CreateInstance<DisasterBuildingsGoalData>();
        Player.Set(goal, "lotInformationList", lots);
        var seen = Watch(goal, 2);

        // Adding the third lot raises no report, but its later state changes do, so the goal
        // follows lots added after FirstUpdate.
        first.LotState = LotState.Disaster;
        var late = new LotInformation { ContractData = new ContractData() };
        lots.Add(late);
        late.LotState = LotState.Disaster;
        first.LotState = LotState.Renovating;
        late.LotState = LotState.Contract;

        // Percent is the share of lots not in disaster, rounded up: one of three gives 34, two of
        // three 67. Renovating and Contract both count as clear.
        Assert.Equal(new[] { (2, true, 100), (2, false, 50), (2, false, 34), (2, false, 67), (2, true, 100) }, seen);
    }

    [Fact]
    public void GoalsReachedInOneFrameRaiseSuccessOnce()
    {
        var game = new Game();
        int raised = 0;
        MoneyJobTests.Field<GameEvent>("Goals", "successEvent").RegisterListener(() => raised++);
        // Both values are set before a single wait, so the goals they meet are reached in one
        // frame, yet success must fire only once.
        MoneyJobTests.Field<IntVariable>("RatingManager", "mallRating").Value = 3;
        MoneyJobTests.Field<FloatVariable>("MoneyManager", "mallMoney").Value = 100000;
        game.Run("wait 0.1");
        Assert.Equal(1, raised);
    }
}
