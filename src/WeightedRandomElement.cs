using System.Collections.Generic;
using UnityEngine;

public static class WeightedRandomElement
{
    /// <summary>
    /// Picks items[i] with chance weights[i] / (sum of weights). Weights pair with items by index:
    /// an item without a weight, or with a weight of 0 or less, is never picked. When no item has a
    /// positive weight every item is equally likely.
    /// </summary>
    public static T RandomElement<T>(IList<T> items, IList<int> weights)
    {
        int count = Mathf.Min(items.Count, weights.Count);
        int total = 0;
        for (int i = 0; i < count; i++)
        {
            total += Mathf.Max(weights[i], 0);
        }
        if (total <= 0)
        {
            return items[Random.Range(0, items.Count)];
        }
        int roll = Random.Range(0, total);
        for (int i = 0; i < count; i++)
        {
            roll -= Mathf.Max(weights[i], 0);
            if (roll < 0)
            {
                return items[i];
            }
        }
        return items[count - 1];
    }
}
