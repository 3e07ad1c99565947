/*
 * ScriptableObject event channels. Raise calls every registered listener: the interface listeners
 * first, then the delegate callbacks. The generic variant carries a payload of type T and keeps
 * its own pair of lists, separate from the base class lists. So Raise(T) reaches only listeners
 * registered with a T signature, and Raise() reaches only the parameterless ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseEvent<T> : BaseEvent
{
    private List<IEventListener<T>> listeners = new List<IEventListener<T>>();
    private readonly List<Action<T>> typedActions = new List<Action<T>>();

    public void Raise(T data)
    {
        // Both loops run from the end backwards, so a listener that unregisters itself while being
        // called does not cause the next one to be skipped.
        for (var i = listeners.Count - 1; i >= 0; i--)
            listeners[i].OnEventRaised(data);

        for (var i = typedActions.Count - 1; i >= 0; i--) 
            typedActions[i].Invoke(data);
    }

    /// <summary>
    /// Interface listeners are added without a duplicate check, so one registered twice is called
    /// twice; the delegate overload below ignores duplicates.
    /// </summary>
    public void RegisterListener(IEventListener<T> listener){listeners.Add(listener);}

    public void UnregisterListener(IEventListener<T> listener){listeners.Remove(listener);}

    public void RegisterListener(Action<T> action)
    {
        if (!typedActions.Contains(action))
            typedActions.Add(action);
    }

    public void UnregisterListener(Action<T> action)
    {
        if (typedActions.Contains(action))
            typedActions.Remove(action);
    }

    /// <summary>
    /// This hides the base method instead of overriding it. Called through a BaseEvent reference,
    /// it clears the untyped lists, not these.
    /// </summary>
    public new void RemoveAllListeners()
    {
        listeners.Clear();
        typedActions.Clear();
    }
}

public abstract class BaseEvent : ScriptableObject
{
    private List<IEventListener> listeners = new List<IEventListener>();
    private readonly List<Action> typedActions = new List<Action>();

    public void Raise()
    {
        for (var i = listeners.Count - 1; i >= 0; i--)
            listeners[i].OnEventRaised();

        for (var i = typedActions.Count - 1; i >= 0; i--) 
            typedActions[i].Invoke();
    }

    public void RegisterListener(IEventListener listener){ listeners.Add(listener);}

    public void UnregisterListener(IEventListener listener){ listeners.Remove(listener); }
    
    public void RegisterListener(Action action)
    {
        if (!typedActions.Contains(action))
            typedActions.Add(action);
    }
    public void UnregisterListener(Action action)
    {
        if (typedActions.Contains(action))
            typedActions.Remove(action);
    }

    public void RemoveAllListeners()
    {
        listeners.Clear();
        typedActions.Clear();
    }
}
