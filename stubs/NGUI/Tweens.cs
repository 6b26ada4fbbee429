// Small working replacement for NGUI: UITweener and the alpha, colour, position, rotation and scale tweens.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Moves a value from `from` to `to` over `duration` seconds, once, looped or ping-ponged.</summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    /// <summary>The tween whose onFinished delegates are running.</summary>
    public static UITweener current;

    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
    public Style style = Style.Once;
    /// <summary>Runs on unscaled time (keeps going while the game is paused) unless cleared.</summary>
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool mStarted;
    float mDelayLeft;
    float mFactor;
    float mDirection = 1f;

    float amountPerDelta => (duration > 0f ? 1f / duration : 1000f) * mDirection;
    /// <summary>Progress 0..1 of the tween.</summary>
    public float tweenFactor { get => mFactor; set => mFactor = Mathf.Clamp01(value); }

    void OnDisable() { mStarted = false; }

    void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!mStarted) { mStarted = true; mDelayLeft = delay; }
        else if (mDelayLeft > 0f) mDelayLeft -= delta;
        if (mDelayLeft > 0f) return;

        mFactor += amountPerDelta * delta;
        if (style == Style.Loop) { if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor); }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mDirection = -mDirection; }
            else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mDirection = -mDirection; }
        }

        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            Finish();
        }
        else Sample(mFactor, false);
    }

    /// <summary>Runs onFinished with current set; delegates not marked oneShot stay for the next run.</summary>
    void Finish()
    {
        if (current == this) return;
        UITweener before = current;
        current = this;
        List<EventDelegate> ran = onFinished;
        onFinished = new List<EventDelegate>();
        try { EventDelegate.Execute(ran); }
        finally
        {
            foreach (var ed in ran) if (ed != null && !ed.oneShot) EventDelegate.Add(onFinished, ed);
            current = before;
        }
    }

    /// <summary>Applies the value at this factor (0..1) through the animation curve.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float v = Mathf.Clamp01(factor);
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(v) : v, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        if (!enabled) { enabled = true; mStarted = false; }
    }

    /// <summary>Rewinds to the start of the current direction and shows that value.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    /// <summary>The object's tween of this type (tween group 0), added if missing, set to play forward once from the start.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp != null && comp.tweenGroup != 0)
        {
            comp = null;
            foreach (T c in go.GetComponents<T>()) if (c != null && c.tweenGroup == 0) { comp = c; break; }
        }
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }
}

/// <summary>Tweens the alpha of the UIRect (widget or panel) on the object or below it.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    UIRect mRect;

    UIRect rect
    {
        get
        {
            if (mRect == null) { mRect = GetComponent<UIRect>(); if (mRect == null) mRect = GetComponentInChildren<UIRect>(); }
            return mRect;
        }
    }

    public float value
    {
        get => rect != null ? rect.alpha : 1f;
        set { if (rect != null) rect.alpha = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}

/// <summary>Tweens the colour of the widget on the object or below it.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;
    UIWidget mWidget;

    public Color value
    {
        get { Cache(); return mWidget != null ? mWidget.color : Color.white; }
        set { Cache(); if (mWidget != null) mWidget.color = value; }
    }

    void Cache() { if (mWidget == null) { mWidget = GetComponent<UIWidget>(); if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>(); } }

    protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }
}

/// <summary>Tweens the local position.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value { get => transform.localPosition; set => transform.localPosition = value; }

    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}

/// <summary>Tweens the local rotation through Euler angles, so 0 to 360 makes a full turn.</summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion value { get => transform.localRotation; set => transform.localRotation = value; }

    protected override void OnUpdate(float factor, bool isFinished) { value = Quaternion.Euler(from * (1f - factor) + to * factor); }
}

/// <summary>Tweens the local scale.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value { get => transform.localScale; set => transform.localScale = value; }

    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}
