using System;
using System.Collections.Generic;

/// <summary>
/// Lists used as stacks and queues (Push/Pop/StackPeek at the end, Dequeue/QueuePeek at the front),
/// dictionary and array helpers.
/// </summary>
public static class CollectionExtension
{
    public static void Push<T>(this List<T> list, T item)
    {
        list.Add(item);
    }

    public static T Pop<T>(this List<T> list)
    {
        T item = list[list.Count - 1];
        list.RemoveAt(list.Count - 1);
        return item;
    }

    public static T StackPeek<T>(this List<T> list)
    {
        return list[list.Count - 1];
    }

    public static T Dequeue<T>(this List<T> list)
    {
        T item = list[0];
        list.RemoveAt(0);
        return item;
    }

    public static T QueuePeek<T>(this List<T> list)
    {
        return list[0];
    }

    /// <summary>
    /// Adds the key, or replaces its value when it is already there.
    /// </summary>
    public static void AddOrModify<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
    {
        dictionary[key] = value;
    }

    /// <summary>
    /// The first element that matches, or default (also for a null array).
    /// </summary>
    public static T ArrayFind<T>(this T[] array, Func<T, bool> match)
    {
        if (array == null)
        {
            return default(T);
        }
        for (int i = 0; i < array.Length; i++)
        {
            if (match(array[i]))
            {
                return array[i];
            }
        }
        return default(T);
    }
}
