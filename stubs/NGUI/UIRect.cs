// Small working replacement for NGUI: UIRect (anchors, alpha) and UIWidget (colour, size, depth, pivot).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>One edge's anchor: the edge sits at `relative` (0..1) across the target's rect plus `absolute` units.</summary>
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        [NonSerialized] public UIRect rect;
        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }
        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public GameObject cachedGameObject => gameObject;
    public Transform cachedTransform => transform;
    public abstract float alpha { get; set; }
    public bool isAnchored => Has(leftAnchor) || Has(rightAnchor) || Has(bottomAnchor) || Has(topAnchor);
    static bool Has(AnchorPoint a) => a != null && a.target;

    /// <summary>Local corners (left, bottom, right, top) in this rect's own space.</summary>
    public abstract Vector4 localRect { get; }
    public abstract void SetRect(float x, float y, float width, float height);

    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go ? go.transform : null;
        leftAnchor.Set(t, 0f, left);
        rightAnchor.Set(t, 1f, right);
        bottomAnchor.Set(t, 0f, bottom);
        topAnchor.Set(t, 1f, top);
        ResetAndUpdateAnchors();
    }

    public void ResetAnchors()
    {
        foreach (var a in new[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor })
            if (a != null) a.rect = a.target ? a.target.GetComponent<UIRect>() : null;
    }

    public void ResetAndUpdateAnchors() { ResetAnchors(); UpdateAnchors(); }

    public void UpdateAnchors() { if (isAnchored) OnAnchor(); }

    /// <summary>Anchors follow their targets every frame, as NGUI's default OnUpdate mode does.</summary>
    public void Update() { UpdateAnchors(); }

    protected virtual void OnAnchor() { }

    /// <summary>An anchor target's rect (left, bottom, right, top) in this rect's parent space; a plain transform is a point.</summary>
    protected Vector4 TargetRect(AnchorPoint a)
    {
        if (a.rect == null || a.rect.transform != a.target) a.rect = a.target.GetComponent<UIRect>();
        Vector4 r = a.rect != null ? a.rect.localRect : Vector4.zero;
        Transform parent = transform.parent;
        Vector3 bl = new Vector3(r.x, r.y), tr = new Vector3(r.z, r.w);
        if (a.target != parent)
        {
            bl = a.target.TransformPoint(bl); tr = a.target.TransformPoint(tr);
            if (parent != null) { bl = parent.InverseTransformPoint(bl); tr = parent.InverseTransformPoint(tr); }
        }
        return new Vector4(bl.x, bl.y, tr.x, tr.y);
    }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    public bool autoResizeBoxCollider;
    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public float aspectRatio = 1f;

    /// <summary>
    /// Setting colour or alpha only stores the value in this stub, while NGUI also marks the widget
    /// as changed so that it is redrawn.
    /// </summary>
    public Color color { get => mColor; set => mColor = value; }
    public override float alpha { get => mColor.a; set => mColor.a = value; }
    /// <summary>
    /// Setting depth only stores the value here, while NGUI also moves the widget to its new place
    /// in the panel's draw order.
    /// </summary>
    public int depth { get => mDepth; set => mDepth = value; }
    public Pivot pivot { get => mPivot; set => mPivot = value; }
    public Vector2 pivotOffset => NGUIMath.GetPivotOffset(mPivot);
    /// <summary>The panel this widget draws in: the nearest UIPanel on it or above it.</summary>
    public UIPanel panel => NGUITools.FindInParents<UIPanel>(gameObject);
    public Vector2 localSize => new Vector2(mWidth, mHeight);

    public override Vector4 localRect
    {
        get { Vector2 p = pivotOffset; float x = -p.x * mWidth, y = -p.y * mHeight; return new Vector4(x, y, x + mWidth, y + mHeight); }
    }

    public int width
    {
        get => mWidth;
        set { if (keepAspectRatio != AspectRatioSource.BasedOnHeight) SetDimensions(value, mHeight); }
    }

    public int height
    {
        get => mHeight;
        set { if (keepAspectRatio != AspectRatioSource.BasedOnWidth) SetDimensions(mWidth, value); }
    }

    void SetDimensions(int w, int h)
    {
        mWidth = Mathf.Max(2, w);
        mHeight = Mathf.Max(2, h);
        if (aspectRatio > 0f)
        {
            if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.Max(2, Mathf.RoundToInt(mWidth / aspectRatio));
            else if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.Max(2, Mathf.RoundToInt(mHeight * aspectRatio));
        }
        if (autoResizeBoxCollider) ResizeCollider();
    }

    /// <summary>Fits the object's BoxCollider to the widget's rect.</summary>
    public void ResizeCollider()
    {
        // Only a 3D BoxCollider is fitted in this stub, while NGUI's collider update also fits a
        // BoxCollider2D.
        var box = GetComponent<BoxCollider>();
        if (box == null) return;
        Vector4 r = localRect;
        box.center = new Vector3((r.x + r.z) * 0.5f, (r.y + r.w) * 0.5f, box.center.z);
        box.size = new Vector3(mWidth, mHeight, box.size.z);
    }

    /// <summary>Places the widget so its rect covers x..x+width, y..y+height in its parent's space.</summary>
    public override void SetRect(float x, float y, float width, float height)
    {
        Vector2 p = pivotOffset;
        Vector3 pos = transform.localPosition;
        pos.x = Mathf.Floor(Mathf.Lerp(x, x + width, p.x) + 0.5f);
        pos.y = Mathf.Floor(Mathf.Lerp(y, y + height, p.y) + 0.5f);
        transform.localPosition = pos;
        SetDimensions(Mathf.FloorToInt(width + 0.5f), Mathf.FloorToInt(height + 0.5f));
    }

    protected override void OnAnchor()
    {
        Vector3 pos = transform.localPosition;
        Vector4 r = localRect;
        float left = pos.x + r.x, bottom = pos.y + r.y, right = pos.x + r.z, top = pos.y + r.w;
        if (leftAnchor.target) { Vector4 t = TargetRect(leftAnchor); left = Mathf.Lerp(t.x, t.z, leftAnchor.relative) + leftAnchor.absolute; }
        if (rightAnchor.target) { Vector4 t = TargetRect(rightAnchor); right = Mathf.Lerp(t.x, t.z, rightAnchor.relative) + rightAnchor.absolute; }
        if (bottomAnchor.target) { Vector4 t = TargetRect(bottomAnchor); bottom = Mathf.Lerp(t.y, t.w, bottomAnchor.relative) + bottomAnchor.absolute; }
        if (topAnchor.target) { Vector4 t = TargetRect(topAnchor); top = Mathf.Lerp(t.y, t.w, topAnchor.relative) + topAnchor.absolute; }
        Vector2 p = pivotOffset;
        int w = Mathf.Max(2, Mathf.FloorToInt(right - left + 0.5f)), h = Mathf.Max(2, Mathf.FloorToInt(top - bottom + 0.5f));
        if (keepAspectRatio == AspectRatioSource.BasedOnHeight && aspectRatio > 0f) w = Mathf.Max(2, Mathf.RoundToInt(h * aspectRatio));
        else if (keepAspectRatio == AspectRatioSource.BasedOnWidth && aspectRatio > 0f) h = Mathf.Max(2, Mathf.RoundToInt(w / aspectRatio));
        transform.localPosition = new Vector3(Mathf.Lerp(left, right, p.x), Mathf.Lerp(bottom, top, p.y), pos.z);
        if (w != mWidth || h != mHeight)
        {
            mWidth = w; mHeight = h;
            if (autoResizeBoxCollider) ResizeCollider();
        }
    }
}
