/*
 * A planner action with no precondition that marks the agent as arrived at the mall once it
 * finishes.
 */
using UnityEngine;

public class GoToMall : GAction
{
    public override bool PrePerform()
    {
        return true;
    }

    public override bool PostPerform()
    {
        Debug.Log("Reached mall");
        // Adds 5 to the agent's atMall belief rather than setting it.
        agentBeliefs.ModifyState("atMall", 5);
        return true;
    }
}
