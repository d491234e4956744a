/*
 * Removes every linked-list node whose value matches a predicate, in one forward pass.
 */
using System.Collections.Generic;

public static class LinkedListExtensions
{
    public static void RemoveAll<T>(this LinkedList<T> linkedList, System.Func<T, bool> predicate)
    {
        LinkedListNode<T> current = linkedList.First;
        while (current != null)
        {
            // Read before Remove, which detaches the node and clears its Next.
            LinkedListNode<T> next = current.Next;
            if (predicate(current.Value))
                linkedList.Remove(current);
            current = next;
        }
    }
}
