/*
 * Compares a watched integer variable against a fixed target using the chosen comparison. Each
 * change of the variable re-runs the base ValueChanged check, which raises the progress event with
 * the result and the value as a percentage of the target.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
///     Checks if the given comparison type is true for the watched variable and the given value for the goal to be reached.
/// </summary>
[CreateAssetMenu(menuName = "Variables/Goals/IntGoalData")]
public class IntGoalData : GoalData
{
    public ComparisonType comparisonType;
    public int value;
    public BaseVariable<int> variableToWatch;

    public override void Initialize(int index)
    {
        reachedEvent = new UnityEvent<int, bool,int>();
        variableToWatch.valueChanged.AddListener(ValueChanged);
        this.index = index;
    }

    public override string GetStatus()
    {
        return variableToWatch.Value.ToString() + " / " + value.ToString();
    }

    protected override (bool, int) ReachedGoal()
    {
        
        // The float cast avoids integer division: 3 of 4 gives 75, where int division would give
        // 0.
        var percentValue = (int)((float)variableToWatch.Value / value * 100);
        switch (comparisonType)
        {
            case ComparisonType.Lower:
                // CompareTo returns a negative, zero or positive number, so each case tests that
                // sign against zero.
                return (variableToWatch.Value.CompareTo(value) < 0, percentValue);
            case ComparisonType.Equal:
                return (variableToWatch.Value.CompareTo(value) == 0, percentValue);
            case ComparisonType.Higher:
                return (variableToWatch.Value.CompareTo(value) > 0, percentValue);
            case ComparisonType.LowerEqual:
                return (variableToWatch.Value.CompareTo(value) <= 0, percentValue);
            case ComparisonType.HigherEqual:
                return (variableToWatch.Value.CompareTo(value) >= 0, percentValue);
            // An unrecognised comparison type never counts as reached, but it still reports
            // progress.
            default:
                return (false, percentValue);
        }
    }
}
