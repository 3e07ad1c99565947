using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// An agent that meets its goals with the GAction components beside it. For its highest-priority
/// goal that has a plan it asks the planner for the cheapest sequence of actions, then walks to
/// each action's target and completes the action on arrival. A goal is met when its plan has run
/// out; a met goal whose SubGoal says remove is dropped. If an action cannot start, it plans again.
/// </summary>
public class GAgent : MonoBehaviour
{
    private const float ArrivalDistance = 1f;

    /// <summary>
    /// The agent's goals with their priorities; a higher priority is planned for first.
    /// </summary>
    public Dictionary<SubGoal, int> goals = new Dictionary<SubGoal, int>();

    /// <summary>
    /// What the agent believes; fills the keys the world state lacks when planning.
    /// </summary>
    public WorldStates beliefs = new WorldStates();

    private readonly List<GAction> actions = new List<GAction>();
    private readonly GPlanner planner = new GPlanner();
    private Queue<GAction> actionQueue;
    private GAction currentAction;
    private SubGoal currentGoal;

    protected virtual void Start()
    {
        foreach (GAction action in GetComponents<GAction>())
        {
            action.agentBeliefs = beliefs;
            actions.Add(action);
        }
    }

    private void LateUpdate()
    {
        if (currentAction != null && currentAction.Running)
        {
            if (Vector3.Distance(currentAction.target.transform.position, transform.position) < ArrivalDistance)
            {
                currentAction.PostPerform();
                currentAction.Running = false;
            }
            return;
        }

        if (actionQueue == null)
        {
            // OrderByDescending is stable: goals of equal priority keep the dictionary's order.
            foreach (KeyValuePair<SubGoal, int> goal in goals.OrderByDescending(g => g.Value))
            {
                actionQueue = planner.plan(actions, goal.Key.sgoals, beliefs);
                if (actionQueue != null)
                {
                    currentGoal = goal.Key;
                    break;
                }
            }
        }

        if (actionQueue != null && actionQueue.Count == 0)
        {
            if (currentGoal.remove)
            {
                goals.Remove(currentGoal);
            }
            actionQueue = null;
            return;
        }

        if (actionQueue != null)
        {
            currentAction = actionQueue.Dequeue();
            if (currentAction.PrePerform())
            {
                currentAction.Running = true;
                currentAction.Agent.SetDestination(currentAction.target.transform.position);
            }
            else
            {
                actionQueue = null;
            }
        }
    }
}
