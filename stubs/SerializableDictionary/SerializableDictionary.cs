// Small working replacement for the SerializableDictionary helper: a Dictionary that Unity keeps as
// two parallel lists, "keys" and "values".
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    [SerializeField] List<TKey> keys = new List<TKey>();
    [SerializeField] List<TValue> values = new List<TValue>();

    /// <summary>Before saving: copies the entries into the two lists.</summary>
    public void OnBeforeSerialize()
    {
        keys.Clear();
        values.Clear();
        foreach (var pair in this)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }

    /// <summary>After loading the two lists: rebuilds the entries from them (pairs by index; a
    /// later duplicate key wins).</summary>
    public void OnAfterDeserialize()
    {
        Clear();
        if (keys == null || values == null) return;
        if (keys.Count != values.Count)
            Debug.LogError("SerializableDictionary: " + keys.Count + " keys but " + values.Count + " values");
        for (int i = 0; i < Math.Min(keys.Count, values.Count); i++) this[keys[i]] = values[i];
    }
}
