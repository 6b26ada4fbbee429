using System.Collections.Generic;

public static class IListExtensions
{
    /// <summary>
    /// Removes the item at index and returns it; an index out of range throws.
    /// </summary>
    public static T PopAt<T>(this IList<T> list, int index)
    {
        T item = list[index];
        list.RemoveAt(index);
        return item;
    }
}
