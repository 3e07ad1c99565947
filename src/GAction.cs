using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// One step a planning agent can take: it needs its preconditions to hold, promises its effects to
/// the planner, costs <see cref="cost"/>, and is performed by walking to its target. Derived
/// actions decide in PrePerform whether they can start and do their work in PostPerform.
/// </summary>
public abstract class GAction : MonoBehaviour
{
    /// <summary>
    /// What choosing this action costs the planner.
    /// </summary>
    public float cost = 1.0f;
    /// <summary>
    /// Where the agent walks to perform this action.
    /// </summary>
    public GameObject target;
    [SerializeField] private List<WorldState> preConditions = new List<WorldState>();
    [SerializeField] private List<WorldState> afterEffects = new List<WorldState>();

    /// <summary>
    /// The preconditions as a dictionary, built in Awake.
    /// </summary>
    public Dictionary<string, int> Preconditions { get; private set; }

    /// <summary>
    /// The effects as a dictionary, built in Awake.
    /// </summary>
    public Dictionary<string, int> Effects { get; private set; }

    /// <summary>
    /// The beliefs of the agent performing this action, set by the agent.
    /// </summary>
    public WorldStates agentBeliefs;

    /// <summary>
    /// The NavMeshAgent that walks to the target.
    /// </summary>
    public NavMeshAgent Agent { get; private set; }

    /// <summary>
    /// Whether the agent is performing this action now.
    /// </summary>
    public bool Running { get; set; }

    protected virtual void Awake()
    {
        Agent = GetComponent<NavMeshAgent>();

        Preconditions = new Dictionary<string, int>();
        foreach (WorldState state in preConditions)
        {
            Preconditions.Add(state.key, state.value);
        }

        Effects = new Dictionary<string, int>();
        foreach (WorldState state in afterEffects)
        {
            Effects.Add(state.key, state.value);
        }
    }

    /// <summary>
    /// Whether the action can be used at all; every action can unless it says otherwise.
    /// </summary>
    public bool IsAchievable()
    {
        return true;
    }

    /// <summary>
    /// Whether every precondition's key is present in the given conditions.
    /// </summary>
    public bool IsAchievableGiven(Dictionary<string, int> conditions)
    {
        foreach (KeyValuePair<string, int> precondition in Preconditions)
        {
            if (!conditions.ContainsKey(precondition.Key))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Called before the agent walks to the target; returning false makes the agent plan again.
    /// </summary>
    public abstract bool PrePerform();

    /// <summary>
    /// Called when the agent has reached the target.
    /// </summary>
    public abstract bool PostPerform();
}
