/*
 * Tests the planner's rules on small hand-built actions and on WorldStates directly. Actions
 * builds labelled TestAction components in a scene loaded for the purpose. Plan asks a fresh
 * GPlanner for a sequence and turns the result into labels, or null. The checks cover cost choice,
 * the lack of any plan, state counting and how beliefs merge with the shared world, whose added
 * keys are removed in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlannerRulesTests
{
    /// <summary>
    /// Its conditions always succeed, so a plan depends only on the declared states and costs. The
    /// label names the action in plan results.
    /// </summary>
    public class TestAction : GAction
    {
        public string label;
        public override bool PrePerform() => true;
        public override bool PostPerform() => true;
    }

    /// <summary>
    /// Every listed key gets the value 1.
    /// </summary>
    private static List<WorldState> States(params string[] keys) =>
        keys.Select(k => new WorldState { key = k, value = 1 }).ToList();

    /// <summary>
    /// The components need a GameObject, so they are created when the registered scene loads.
    /// Clearing the list first keeps a second run of the builder from adding duplicates.
    /// </summary>
    private static List<GAction> Actions(params (string name, float cost, string[] pre, string[] effects)[] specs)
    {
        var actions = new List<GAction>();
        Player.AddScene("PlannerRules", () =>
        {
            actions.Clear();
            var agent = new GameObject("agent");
            foreach (var (name, cost, pre, effects) in specs)
            {
                var action = agent.AddComponent<TestAction>();
                action.label = name;
                action.cost = cost;
                Player.Set(action, "preConditions", States(pre));
                Player.Set(action, "afterEffects", States(effects));
                actions.Add(action);
            }
        });
        Player.Load("PlannerRules");
        return actions;
    }

    /// <summary>
    /// Each goal key must reach 1, and a missing plan becomes null.
    /// </summary>
    private static string[] Plan(List<GAction> actions, WorldStates beliefs, params string[] goal) =>
        new GPlanner().plan(actions, goal.ToDictionary(g => g, _ => 1), beliefs)?.Select(a => ((TestAction)a).label).ToArray();

    [Fact]
    public void ModifyStateCountsAndDropsKeysAtZeroOrBelow()
    {
        // 2 + 3 gives 5, and subtracting 5 drops the key. 1 - 4 goes below zero and also removes
        // the key.
        var states = new WorldStates();
        states.ModifyState("free", 2);
        states.ModifyState("free", 3);
        Assert.Equal(5, states.GetStates()["free"]);
        states.ModifyState("free", -5);
        Assert.False(states.HasState("free"));
        states.ModifyState("seats", 1);
        states.ModifyState("seats", -4);
        Assert.False(states.HasState("seats"));
    }

    [Fact]
    public void PlannerChoosesTheCheapestSequenceInOrderWithoutChangingTheWorld()
    {
        var actions = Actions(
            ("Direct", 5, new string[0], new[] { "done" }),
            ("Finish", 1, new[] { "atMall" }, new[] { "done" }),
            ("Enter", 1, new string[0], new[] { "atMall" }));
        var beliefs = new WorldStates();

        // Enter and Finish cost 1 + 1 = 2, which beats Direct at 5, and they come out in execution
        // order. Neither the world nor the beliefs are changed by planning.
        Assert.Equal(new[] { "Enter", "Finish" }, Plan(actions, beliefs, "done"));
        Assert.False(GWorld.Instance.GetWorld().HasState("atMall"));
        Assert.Empty(beliefs.GetStates());
    }

    [Fact]
    public void PlannerFindsNoPlanWhenNoSequenceReachesTheGoal()
    {
        var actions = Actions(
            ("Finish", 1, new[] { "atMall" }, new[] { "done" }),
            ("Wander", 1, new string[0], new[] { "tired" }));
        // Only Finish produces done, and nothing produces its precondition atMall.
        Assert.Null(Plan(actions, new WorldStates(), "done"));
    }

    [Fact]
    public void BeliefsFillOnlyTheKeysTheWorldLacks()
    {
        var actions = Actions(("Finish", 1, new[] { "hungry" }, new[] { "done" }));
        var world = GWorld.Instance.GetWorld();
        var beliefs = new WorldStates();
        beliefs.SetState("hungry", 1);
        beliefs.SetState("atMall", 1);
        world.SetState("atMall", 5);
        try
        {
            // The belief hungry lets Finish run.
            Assert.Equal(new[] { "Finish" }, Plan(actions, beliefs, "done"));
            // The world's atMall of 5 wins over the belief's 1, so beliefs only fill keys the
            // world lacks.
            Assert.Equal(5, new Node(null, 0, world.GetStates(), beliefs.GetStates(), null).state["atMall"]);
        }
        finally
        {
            world.RemoveState("atMall");
        }
    }
}
