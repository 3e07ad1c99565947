using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the last items pushed, up to a fixed capacity; once full, each new item replaces the
/// oldest. Enumerates the items it holds from oldest to newest.
/// </summary>
public class CircularBuffer<T> : IEnumerable<T>
{
    private readonly T[] buffer;
    private int start;

    /// <summary>
    /// The number of items the buffer currently holds.
    /// </summary>
    public int Size { get; private set; }

    /// <summary>
    /// Creates an empty buffer that holds at most capacity items.
    /// </summary>
    public CircularBuffer(int capacity)
    {
        buffer = new T[capacity];
    }

    /// <summary>
    /// Adds an item as the newest, dropping the oldest when the buffer is full.
    /// </summary>
    public void PushBack(T item)
    {
        if (Size < buffer.Length)
        {
            buffer[(start + Size) % buffer.Length] = item;
            Size++;
        }
        else
        {
            buffer[start] = item;
            start = (start + 1) % buffer.Length;
        }
    }

    /// <summary>
    /// Returns the items from oldest to newest.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < Size; i++)
        {
            yield return buffer[(start + i) % buffer.Length];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
