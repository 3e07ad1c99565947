/*
 * A search node for the planner that links to its parent and holds the total cost so far, the
 * state it reaches and the action taken to get there. Each node owns a copy of its state, so
 * changing one node never alters another's.
 */
using System.Collections.Generic;

public class Node
{
    public Node parent;
    public float cost;
    public Dictionary<string, int> state;
    public GAction action;

    public Node(Node parent, float cost, Dictionary<string, int> allstates, GAction action)
    {
        this.parent = parent;
        this.cost = cost;
        // Copied so later changes to this node's state leave the caller's dictionary untouched.
        this.state = new Dictionary<string, int>(allstates);
        this.action = action;
    }

    public Node(Node parent, float cost, Dictionary<string, int> allstates, Dictionary<string, int> beliefStates, GAction action)
    {
        this.parent = parent;
        this.cost = cost;
        this.state = new Dictionary<string, int>(allstates);
        // Beliefs fill only missing keys, so world state wins: world atMall 5 with belief atMall 1
        // keeps 5.
        foreach (KeyValuePair<string, int> b in beliefStates)
        {
            if (!this.state.ContainsKey(b.Key)) {
                this.state.Add(b.Key, b.Value);
            }
        }
        this.action = action;
    }
}
