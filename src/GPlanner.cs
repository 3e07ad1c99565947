using System.Collections.Generic;

/// <summary>
/// Finds the cheapest sequence of actions that leads from the world state, with the agent's
/// beliefs filling the missing keys, to a state holding every key of a goal.
/// </summary>
public class GPlanner
{
    /// <summary>
    /// Returns the actions of the cheapest plan in the order to perform them, or null when no
    /// sequence of the achievable actions reaches the goal.
    /// </summary>
    public Queue<GAction> plan(List<GAction> actions, Dictionary<string, int> goal, WorldStates beliefs)
    {
        List<GAction> usableActions = new List<GAction>();
        foreach (GAction action in actions)
        {
            if (action.IsAchievable())
            {
                usableActions.Add(action);
            }
        }

        List<Node> leaves = new List<Node>();
        Node start = new Node(null, 0, GWorld.Instance.GetWorld().GetStates(), beliefs.GetStates(), null);
        BuildGraph(start, leaves, usableActions, goal);

        Node cheapest = null;
        foreach (Node leaf in leaves)
        {
            if (cheapest == null || leaf.cost < cheapest.cost)
            {
                cheapest = leaf;
            }
        }

        if (cheapest == null)
        {
            return null;
        }

        // Walks back from the leaf to the start node, so the actions come out last first.
        List<GAction> result = new List<GAction>();
        for (Node node = cheapest; node.action != null; node = node.parent)
        {
            result.Insert(0, node.action);
        }

        return new Queue<GAction>(result);
    }

    /// <summary>
    /// Adds a child node for every usable action whose preconditions the parent's state holds;
    /// children that reach the goal are leaves, the others are searched further without the
    /// action just used.
    /// </summary>
    private void BuildGraph(Node parent, List<Node> leaves, List<GAction> usableActions, Dictionary<string, int> goal)
    {
        foreach (GAction action in usableActions)
        {
            if (!action.IsAchievableGiven(parent.state))
            {
                continue;
            }

            Node node = new Node(parent, parent.cost + action.cost, parent.state, action);
            foreach (KeyValuePair<string, int> effect in action.Effects)
            {
                node.state[effect.Key] = effect.Value;
            }

            if (GoalAchieved(goal, node.state))
            {
                leaves.Add(node);
            }
            else
            {
                List<GAction> remaining = new List<GAction>(usableActions);
                remaining.Remove(action);
                BuildGraph(node, leaves, remaining, goal);
            }
        }
    }

    private bool GoalAchieved(Dictionary<string, int> goal, Dictionary<string, int> state)
    {
        foreach (KeyValuePair<string, int> condition in goal)
        {
            if (!state.ContainsKey(condition.Key))
            {
                return false;
            }
        }

        return true;
    }
}
