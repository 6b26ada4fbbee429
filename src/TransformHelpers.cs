using System.Collections.Generic;
using UnityEngine;

public static class TransformHelpers
{
    /// <summary>
    /// Puts t under parent (or at the root for null) with an identity local transform: zero
    /// position, no rotation, unit scale.
    /// </summary>
    public static void ReparentAndReset(this Transform t, Transform parent)
    {
        t.parent = parent;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }

    /// <summary>
    /// A new empty object named name under t, at t's own position, rotation and scale.
    /// </summary>
    public static GameObject CreateChild(this Transform t, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.ReparentAndReset(t);
        return child;
    }

    /// <summary>
    /// The direct children of t in sibling order, copied so the caller may reparent them while
    /// walking the list.
    /// </summary>
    public static IEnumerable<Transform> GetChildren(this Transform t)
    {
        List<Transform> children = new List<Transform>(t.childCount);
        for (int i = 0; i < t.childCount; i++)
        {
            children.Add(t.GetChild(i));
        }
        return children;
    }
}
