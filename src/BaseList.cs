using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
///     A ScriptableObject Container for storing a list of T object.
/// </summary>
public abstract class BaseList<T> : ScriptableObject
{
    private List<T> entries;
    public UnityEvent DataChanged { get; private set; }
    public UnityEvent<T> ElementAdded { get; private set; }
    public UnityEvent<T> ElementRemoved { get; private set; }

    protected virtual void OnEnable()
    {
        entries = new List<T>();
        DataChanged = new UnityEvent();
        ElementAdded = new UnityEvent<T>();
        ElementRemoved = new UnityEvent<T>();
    }

    /// <summary>
    ///     Adds a new element to the list.
    /// </summary>
    /// <param name="entry">The new element.</param>
    public void Add(T entry)
    {
        entries.Add(entry);
        DataChanged.Invoke();
        ElementAdded.Invoke(entry);
    }

    /// <summary>
    ///     Returns the list with all elements
    /// </summary>
    /// <returns>The list with all elements.</returns>
    public List<T> GetEntries()
    {
        return entries;
    }

    /// <summary>
    ///     Removes an element of it's in the list.
    /// </summary>
    /// <param name="entry">The element to be deleted.</param>
    public void Remove(T entry)
    {
        entries.Remove(entry);
        DataChanged.Invoke();
        ElementRemoved.Invoke(entry);
    }

    /// <summary>
    ///     Returns the number of elements in the list.
    /// </summary>
    /// <returns>The number of elements in the list.</returns>
    public int Count()
    {
        return entries.Count;
    }
}
