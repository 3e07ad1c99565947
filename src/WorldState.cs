/*
 * Stores planner facts as string keys with integer values. WorldState is a serializable key-value
 * pair, and WorldStates wraps a dictionary with add, modify, set and remove operations.
 * ModifyState treats values as counts, adding to them and dropping a key once its value falls to
 * zero or below.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class WorldState
{
    public string key;
    public int value;
}

public class WorldStates
{
    public Dictionary<string, int> states;

    public WorldStates()
    {
        states = new Dictionary<string, int>();
    }

    public bool HasState(string key)
    {
        return states.ContainsKey(key);
    }

    public void AddState(string key, int value)
    {
        // Throws if the key already exists; use SetState to overwrite.
        states.Add(key, value);
    }

    public void ModifyState(string key, int value)
    {
        if (states.ContainsKey(key))
        {
            // Adds the change to the count, so atMall 5 modified by -5 gives 0, and the key is
            // removed.
            states[key] += value;
            if(states[key] <= 0)
            {
                RemoveState(key);
            }
        }
        else
        {
            // A missing key is added with the value exactly as given.
            states.Add(key, value);
        }
    }

    public void RemoveState(string key)
    {
        // Removing a missing key does nothing.
        if (states.ContainsKey(key))
        {
            states.Remove(key);
        }
    }

    public void SetState(string key, int value)
    {
        if (states.ContainsKey(key))
        {
            states[key] = value;
        }
        else
        {
            states.Add(key, value);
        }
    }

    public Dictionary<string, int> GetStates()
    {
        // Returns the live dictionary, so callers' changes alter this state directly.
        return states;
    }
}
