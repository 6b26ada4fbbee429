// Small working replacement for NGUI: UIGrid (fixed cells) and UITable (cells sized by content) layouts.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Places children in cells of cellWidth x cellHeight, maxPerLine to a row (or column), from the pivot corner.</summary>
public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive;

    /// <summary>The children to lay out (active ones only when hideInactive), in the chosen order.</summary>
    internal static List<Transform> Children(Transform t, bool hideInactive, Sorting sorting)
    {
        var list = new List<Transform>();
        for (int i = 0; i < t.childCount; i++)
        {
            Transform c = t.GetChild(i);
            if (c && (!hideInactive || c.gameObject.activeSelf)) list.Add(c);
        }
        // Names are compared by ordinal character codes here, unlike NGUI's alphabetic sort, which
        // uses the culture-aware string.Compare, so mixed-case or accented names can come out in a
        // different order.
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        return list;
    }

    /// <summary>
    /// The layout runs only at Start and on explicit Reposition calls, unlike NGUI's grid, which
    /// also lays out again on a later frame when repositionNow is set.
    /// </summary>
    void Start() { Reposition(); }

    public void Reposition()
    {
        List<Transform> list = Children(transform, hideInactive, sorting);
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (Transform t in list)
        {
            Vector3 pos = t.localPosition;
            if (arrangement == Arrangement.CellSnap)
            {
                if (cellWidth > 0f) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
                if (cellHeight > 0f) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
            }
            else if (arrangement == Arrangement.Horizontal) pos = new Vector3(cellWidth * x, -cellHeight * y, pos.z);
            else pos = new Vector3(cellWidth * y, -cellHeight * x, pos.z);
            t.localPosition = pos;
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; y++; }
        }
        if (pivot == UIWidget.Pivot.TopLeft || arrangement == Arrangement.CellSnap) return;
        Vector2 po = NGUIMath.GetPivotOffset(pivot);
        int cols = arrangement == Arrangement.Horizontal ? maxX : maxY, rows = arrangement == Arrangement.Horizontal ? maxY : maxX;
        Vector3 shift = new Vector3(Mathf.Lerp(0f, cols * cellWidth, po.x), Mathf.Lerp(-rows * cellHeight, 0f, po.y), 0f);
        foreach (Transform t in list) t.localPosition -= shift;
    }
}

/// <summary>Places children in rows of `columns` (0: one row), each cell as big as the largest child in its row and column.</summary>
public class UITable : UIWidgetContainer
{
    public enum Direction { Down, Up }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical }

    public int columns;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;

    void Start() { Reposition(); }

    public void Reposition()
    {
        List<Transform> list = UIGrid.Children(transform, hideInactive, (UIGrid.Sorting)sorting);
        int n = list.Count, cols = columns > 0 ? Mathf.Min(columns, Mathf.Max(n, 1)) : Mathf.Max(n, 1), rows = (n + cols - 1) / cols;
        var bounds = new Bounds[n];
        var colWidth = new float[cols];
        var rowHeight = new float[Mathf.Max(rows, 1)];
        for (int i = 0; i < n; i++)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
        }
        float xOffset = 0f, yOffset = 0f;
        for (int i = 0; i < n; i++)
        {
            int c = i % cols;
            if (c == 0 && i > 0) { xOffset = 0f; yOffset += rowHeight[i / cols - 1] + padding.y * 2f; }
            Bounds b = bounds[i];
            Vector3 pos = list[i].localPosition;
            pos.x = xOffset - b.min.x + padding.x;
            pos.y = direction == Direction.Down ? -yOffset - b.max.y - padding.y : yOffset - b.min.y + padding.y;
            list[i].localPosition = pos;
            xOffset += colWidth[c] + padding.x * 2f;
        }
    }
}
