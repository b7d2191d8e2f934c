/*
 * Growable array that appends items into a buffer and keeps the used count in size, so Clear only
 * resets the count and the allocated storage is reused.
 */
using System;
using UnityEngine;
using System.Diagnostics;

public class BufferedArray<T>
{
    public int size;
    public T[] buffer;

    [DebuggerHidden]
    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public void Clear() { size = 0; }

    public void Add(T item)
    {
        if (buffer == null || size == buffer.Length) AllocateMore();
        buffer[size++] = item;
    }

    void AllocateMore()
    {
        // Capacity doubles and never drops below 32: a full 32-slot buffer grows to 64, then to
        // 128.
        T[] newList = (buffer != null) ? new T[Mathf.Max(buffer.Length << 1, 32)] : new T[32];
        if (buffer != null && size > 0) buffer.CopyTo(newList, 0);
        buffer = newList;
    }
}
