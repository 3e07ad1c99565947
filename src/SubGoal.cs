/*
 * One planner goal made of a single condition and value, plus a flag for whether it is removed
 * once met.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubGoal
{
    public Dictionary<string, int> sgoals;
    public bool remove;

    public SubGoal(string condition, int value, bool remove)
    {
        this.remove = remove;
        sgoals = new Dictionary<string, int>();
        sgoals.Add(condition, value);
    }
}
