// Small working replacement for NGUI: NGUITools (children, activation, lookup) and NGUIMath (bounds, pivots, springs).
using UnityEngine;

public static class NGUITools
{
    /// <summary>Instantiates the prefab under the parent with a reset local transform and the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>Activates the object and, if none of its children is active, all of them (recursively); or deactivates it.</summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (!go) return;
        if (state) Activate(go.transform); else SetActiveSelf(go, false);
    }

    static void Activate(Transform t)
    {
        SetActiveSelf(t.gameObject, true);
        for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).gameObject.activeSelf) return;
        for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
    }

    public static void SetActiveSelf(this GameObject go, bool state) { if (go.activeSelf != state) go.SetActive(state); }
    public static bool GetActive(this Behaviour mb) => mb && mb.enabled && mb.gameObject.activeInHierarchy;
    public static bool GetActive(this GameObject go) => go && go.activeInHierarchy;

    /// <summary>The component on the object or the nearest one above it.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (!go) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    /// <summary>Destroys at the end of the frame; a GameObject leaves its parent at once so layouts skip it.</summary>
    public static void Destroy(Object obj)
    {
        if (!obj) return;
        if (obj is GameObject go) go.transform.SetParent(null, true);
        Object.Destroy(obj);
    }
}

public static class NGUIMath
{
    /// <summary>Bounds of the active, enabled widgets at or under trans, in trans's own space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        bool any = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            Vector4 r = w.localRect;
            for (int i = 0; i < 4; i++)
            {
                Vector3 p = new Vector3((i & 1) == 0 ? r.x : r.z, (i & 2) == 0 ? r.y : r.w, 0f);
                if (w.transform != trans) p = trans.InverseTransformPoint(w.transform.TransformPoint(p));
                if (!any) { min = max = p; any = true; }
                else { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
            }
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        int i = (int)pv;
        return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
    }

    /// <summary>Share of the remaining distance a spring of this strength covers in deltaTime (stepped per millisecond).</summary>
    public static float SpringLerp(float strength, float deltaTime)
    {
        int ms = Mathf.RoundToInt(Mathf.Min(deltaTime, 1f) * 1000f);
        return 1f - Mathf.Pow(1f - Mathf.Clamp01(0.001f * strength), ms);
    }
}
