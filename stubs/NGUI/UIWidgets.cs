// Small working replacement for NGUI: the drawn widgets (sprites, textures, labels) that keep what they show.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected float mFillAmount = 1f;
    [SerializeField] protected Vector4 mBorder = Vector4.zero;

    public Type type { get => mType; set => mType = value; }
    public float fillAmount { get => mFillAmount; set => mFillAmount = Mathf.Clamp01(value); }
    public virtual Vector4 border { get => mBorder; set => mBorder = value; }
}

[Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x, y, width, height;
}

/// <summary>A sprite sheet: the named sprites and their sizes.</summary>
public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    public UISpriteData GetSprite(string name) => string.IsNullOrEmpty(name) ? null : spriteList.Find(s => s != null && s.name == name);
}

public class UISprite : UIBasicSprite
{
    [SerializeField] string mSpriteName = "";
    [HideInInspector, SerializeField] UIAtlas mAtlas;

    public UIAtlas atlas { get => mAtlas; set => mAtlas = value; }
    public string spriteName { get => mSpriteName; set => mSpriteName = value ?? ""; }
    /// <summary>The atlas entry for spriteName; null without an atlas or entry.</summary>
    public UISpriteData GetAtlasSprite() => mAtlas ? mAtlas.GetSprite(mSpriteName) : null;
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    public Texture mainTexture { get => mTexture; set => mTexture = value; }
}

public class UI2DSprite : UIBasicSprite
{
    [SerializeField] Sprite mSprite;
    public Sprite sprite2D { get => mSprite; set => mSprite = value; }
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;
    [SerializeField] Font mTrueTypeFont;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;

    /// <summary>
    /// Changing the text never resizes the label here, even under ResizeFreely or ResizeHeight
    /// overflow, whereas NGUI refits the widget to the new text.
    /// </summary>
    public string text { get => mText; set => mText = value ?? ""; }
    public int fontSize { get => mFontSize; set => mFontSize = Mathf.Clamp(value, 0, 256); }
    public Font trueTypeFont { get => mTrueTypeFont; set => mTrueTypeFont = value; }
    public Overflow overflowMethod { get => mOverflow; set => mOverflow = value; }
}
