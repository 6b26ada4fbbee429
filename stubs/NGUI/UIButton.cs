// Small working replacement for NGUI: buttons, click listeners, progress bars and inputs.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

/// <summary>Colours the target widget by button state (normal or disabled; no hover or press input here).</summary>
public class UIButtonColor : UIWidgetContainer
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;

    [HideInInspector, SerializeField] GameObject mTweenTarget;
    [NonSerialized] protected bool mInitDone;
    [NonSerialized] protected State mState = State.Normal;
    [NonSerialized] protected UIWidget mWidget;
    [NonSerialized] Color mDefaultColor = Color.white;

    /// <summary>The object whose widget is coloured; this object unless set.</summary>
    public GameObject tweenTarget
    {
        get => mTweenTarget ? mTweenTarget : gameObject;
        set { mTweenTarget = value; mInitDone = false; }
    }

    /// <summary>The normal-state colour; taken from the target widget the first time it is needed.</summary>
    public Color defaultColor
    {
        get { if (!mInitDone) OnInit(); return mDefaultColor; }
        set { if (!mInitDone) OnInit(); mDefaultColor = value; SetState(mState); }
    }

    protected virtual void OnInit()
    {
        mInitDone = true;
        mWidget = tweenTarget.GetComponent<UIWidget>();
        if (mWidget != null) mDefaultColor = mWidget.color;
    }

    public virtual void SetState(State s)
    {
        if (!mInitDone) OnInit();
        mState = s;
        // The colour is set at once, whereas NGUI's UIButtonColor fades to it with a colour tween.
        if (mWidget != null)
            mWidget.color = s == State.Hover ? hover : s == State.Pressed ? pressed : s == State.Disabled ? disabledColor : mDefaultColor;
    }

    void Awake() { if (!mInitDone) OnInit(); }
}

public class UIButton : UIButtonColor
{
    /// <summary>The button whose onClick is running.</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string hoverSprite, pressedSprite, disabledSprite;
    public Sprite hoverSprite2D, pressedSprite2D, disabledSprite2D;
    [NonSerialized] string mNormalSprite;
    [NonSerialized] Sprite mNormalSprite2D;

    /// <summary>Enabled when the component and its collider (if any) are; clicks only act on an enabled button.</summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            var col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value) return;
            var col = GetComponent<Collider>();
            if (col != null) col.enabled = value; else enabled = value;
            SetState(value ? State.Normal : State.Disabled);
        }
    }

    public string normalSprite
    {
        get { if (!mInitDone) OnInit(); return mNormalSprite; }
        set { if (!mInitDone) OnInit(); mNormalSprite = value; if (mState == State.Normal) SetSprite(value, null); }
    }

    public Sprite normalSprite2D
    {
        get { if (!mInitDone) OnInit(); return mNormalSprite2D; }
        set { if (!mInitDone) OnInit(); mNormalSprite2D = value; if (mState == State.Normal) SetSprite(null, value); }
    }

    protected override void OnInit()
    {
        base.OnInit();
        if (mWidget is UISprite s) mNormalSprite = s.spriteName;
        if (mWidget is UI2DSprite s2) mNormalSprite2D = s2.sprite2D;
    }

    public override void SetState(State s)
    {
        base.SetState(s);
        switch (s)
        {
            case State.Hover: SetSprite(hoverSprite, hoverSprite2D); break;
            case State.Pressed: SetSprite(pressedSprite, pressedSprite2D); break;
            case State.Disabled: SetSprite(disabledSprite, disabledSprite2D); break;
            default: SetSprite(mNormalSprite, mNormalSprite2D); break;
        }
    }

    /// <summary>Shows the state's sprite, or the normal one when the state has none.</summary>
    void SetSprite(string sprite, Sprite sprite2D)
    {
        if (mWidget is UISprite s)
        {
            string name = string.IsNullOrEmpty(sprite) ? mNormalSprite : sprite;
            if (!string.IsNullOrEmpty(name)) s.spriteName = name;
        }
        else if (mWidget is UI2DSprite s2)
        {
            Sprite sp = sprite2D != null ? sprite2D : mNormalSprite2D;
            if (sp != null) s2.sprite2D = sp;
        }
    }

    void OnEnable() { SetState(isEnabled ? State.Normal : State.Disabled); }

    /// <summary>NGUI's click message: runs onClick when the button is active and enabled.</summary>
    void OnClick()
    {
        if (current != null || !isEnabled || !gameObject.activeInHierarchy) return;
        current = this;
        try { EventDelegate.Execute(onClick); } finally { current = null; }
    }
}

/// <summary>Forwards NGUI's click message to a delegate.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;

    void OnClick() { if (onClick != null) onClick(gameObject); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }
}

/// <summary>A 0..1 value; a filled foreground sprite shows it.</summary>
public class UIProgressBar : UIWidgetContainer
{
    public static UIProgressBar current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] float mValue = 1f;
    [HideInInspector, SerializeField] UIWidget mFG;

    public UIWidget foregroundWidget { get => mFG; set { mFG = value; Show(); } }

    public float value
    {
        get => mValue;
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            Show();
            if (current != null) return;
            current = this;
            try { EventDelegate.Execute(onChange); } finally { current = null; }
        }
    }

    /// <summary>
    /// Only a UIBasicSprite foreground shows the value, through its fill amount; NGUI also shows it
    /// on foregrounds that are not filled sprites.
    /// </summary>
    void Show() { if (mFG is UIBasicSprite s) s.fillAmount = mValue; }
}

public class UIInput : UIWidgetContainer
{
    [SerializeField] string mValue = "";
    /// <summary>
    /// This only stores the text; NGUI's UIInput also updates its label and runs its change
    /// delegates when the value changes.
    /// </summary>
    public string value { get => mValue; set => mValue = value ?? ""; }
}
