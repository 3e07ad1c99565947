/*
 * Compares a watched float variable against an integer target using the chosen comparison. Each
 * change of the variable re-runs the base ValueChanged check, which raises the progress event with
 * the result and the value as a percentage of the target.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
///     Checks if the given comparison type is true for the watched variable and the given value for the goal to be reached.
/// </summary>
[CreateAssetMenu(menuName = "Variables/Goals/FloatGoalData")]
public class FloatGoalData : GoalData
{
    public ComparisonType comparisonType;
    public string format = "";
    public int value;
    public BaseVariable<float> variableToWatch;

    public override void Initialize(int index)
    {
        reachedEvent = new UnityEvent<int, bool,int>();
        variableToWatch.valueChanged.AddListener(ValueChanged);
        this.index = index;
    }

    public override string GetStatus()
    {
        // Both numbers use the same format string and Austrian German separators.
        return variableToWatch.Value.ToString(format, CultureInfo.CreateSpecificCulture("de-AT")) + " / " + value.ToString(format, CultureInfo.CreateSpecificCulture("de-AT"));
    }

    protected override (bool, int) ReachedGoal()
    {
        // The share of the target is truncated, so 150 of 200 gives 75. It passes 100 once the
        // value exceeds the target.
        var percentValue = (int)(variableToWatch.Value / value * 100);
        switch (comparisonType)
        {
            case ComparisonType.Lower:
                return (variableToWatch.Value < value, percentValue);
            case ComparisonType.Equal:
                // A difference below 0.01 counts as equal, to absorb float rounding.
                return (Math.Abs(variableToWatch.Value - value) < 0.01, percentValue);
            case ComparisonType.Higher:
                return (variableToWatch.Value > value, percentValue);
            case ComparisonType.LowerEqual:
                return (variableToWatch.Value <= value, percentValue);
            case ComparisonType.HigherEqual:
                return (variableToWatch.Value >= value, percentValue);
            default:
                return (false, percentValue);
        }
    }
}
