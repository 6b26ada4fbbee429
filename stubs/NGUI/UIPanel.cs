// Small working replacement for NGUI: panels, the UI root, scroll views and the spring that moves them.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
}

public class UIPanel : UIRect
{
    public delegate void OnClippingMoved(UIPanel panel);
    /// <summary>Called whenever clipOffset changes.</summary>
    public OnClippingMoved onClipMove;

    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipOffset = Vector2.zero;

    public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
    public int depth { get => mDepth; set => mDepth = value; }
    public UIDrawCall.Clipping clipping { get => mClipping; set => mClipping = value; }
    /// <summary>Clip centre (x, y) and size (z, w) before clipOffset.</summary>
    public Vector4 baseClipRegion { get => mClipRange; set => mClipRange = value; }

    public Vector2 clipOffset
    {
        get => mClipOffset;
        set
        {
            if (Mathf.Abs(mClipOffset.x - value.x) <= 0.001f && Mathf.Abs(mClipOffset.y - value.y) <= 0.001f) return;
            mClipOffset = value;
            if (onClipMove != null) onClipMove(this);
        }
    }

    /// <summary>The clip size, or the screen in UI units when the panel does not clip.</summary>
    public Vector2 GetViewSize()
    {
        if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
        float adj = UIRoot.GetPixelSizeAdjustment(gameObject);
        return new Vector2(Screen.width * adj, Screen.height * adj);
    }
    public float width => GetViewSize().x;
    public float height => GetViewSize().y;

    /// <summary>The viewed region (left, bottom, right, top) in the panel's space.</summary>
    public override Vector4 localRect
    {
        get
        {
            Vector2 s = GetViewSize(), c = mClipping != UIDrawCall.Clipping.None ? new Vector2(mClipRange.x, mClipRange.y) + mClipOffset : Vector2.zero;
            return new Vector4(c.x - s.x * 0.5f, c.y - s.y * 0.5f, c.x + s.x * 0.5f, c.y + s.y * 0.5f);
        }
    }

    public override void SetRect(float x, float y, float width, float height)
    {
        mClipRange = new Vector4(x + width * 0.5f - mClipOffset.x, y + height * 0.5f - mClipOffset.y, width, height);
    }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    /// <summary>The screen height in UI units.</summary>
    public int activeHeight
    {
        get
        {
            if (scalingStyle != Scaling.Flexible) return manualHeight;
            return Mathf.Clamp(Mathf.Max(2, Screen.height), minimumHeight, maximumHeight);
        }
    }

    public float pixelSizeAdjustment => (float)activeHeight / Mathf.Max(2, Screen.height);

    /// <summary>UI units per screen pixel for an object under a root; 1 when there is none.</summary>
    public static float GetPixelSizeAdjustment(GameObject go)
    {
        UIRoot root = go ? NGUITools.FindInParents<UIRoot>(go) : null;
        return root != null ? root.pixelSizeAdjustment : 1f;
    }

    /// <summary>Scales the root so the screen height spans two world units, as the UI camera expects.</summary>
    void Update()
    {
        float s = 2f / activeHeight;
        transform.localScale = new Vector3(s, s, s);
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public OnDragNotification onDragFinished, onMomentumMove, onStoppedMoving;

    public UIPanel panel => GetComponent<UIPanel>();

    /// <summary>Moves the panel so the content's top-left corner sits at the view's top-left corner.</summary>
    public void ResetPosition()
    {
        UIPanel p = panel;
        if (p == null) return;
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
        Vector4 view = p.localRect;
        Vector2 d = Vector2.zero;
        if (movement != Movement.Vertical) d.x = view.x - b.min.x;
        if (movement != Movement.Horizontal) d.y = view.w - b.max.y;
        transform.localPosition += new Vector3(d.x, d.y, 0f);
        p.clipOffset -= d;
    }
}

/// <summary>Eases a panel's local position to a target each frame, moving its clip region the opposite way.</summary>
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();
    public static SpringPanel current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, NGUIMath.SpringLerp(strength, Time.unscaledDeltaTime));
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done) { after = target; enabled = false; }
        transform.localPosition = after;
        UIPanel p = GetComponent<UIPanel>();
        if (p != null) p.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
        if (done && onFinished != null)
        {
            var before2 = current;
            current = this;
            try { onFinished(); } finally { current = before2; }
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

/// <summary>Marks a widget whose drags move the enclosing scroll view (no drag input here).</summary>
public class UIDragScrollView : MonoBehaviour { }

/// <summary>Keeps an object at a screen side (the stand-in screen never changes size).</summary>
public class UIAnchor : MonoBehaviour { }

/// <summary>Stretches a widget to the screen (the stand-in screen never changes size).</summary>
public class UIStretch : MonoBehaviour { }
