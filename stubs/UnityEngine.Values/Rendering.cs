// Stand-in for the Unity engine (UnityEngine): renderers, materials and art assets holding the values set on them; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Unlike Unity, which gives null for a shader name it cannot find, this stub always
        /// returns a new Shader carrying whatever name was asked for, so a null check after Find
        /// never fires here.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>Named colour, float, texture and offset/scale properties; color is "_Color", mainTexture "_MainTex".</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }
        /// <summary>A material with no shader, as Resources gives for a material placeholder.</summary>
        public Material() : this((Shader)null) { }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        /// <summary>
        /// In Unity this asks the material's shader whether it declares the property; here it only
        /// reports colour, float and texture properties already set on this material, so a property
        /// the shader would declare but nobody set reads as absent, and offsets and scales never
        /// count.
        /// </summary>
        public bool HasProperty(string propertyName) =>
            colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || textures.ContainsKey(propertyName);
        public void SetColor(string propertyName, Color color) => colors[propertyName] = color;
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : default(Color);
        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
        public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out float f) ? f : 0f;
        public void SetInt(string propertyName, int value) => floats[propertyName] = value;
        public int GetInt(string propertyName) => (int)GetFloat(propertyName);
        public void SetTexture(string propertyName, Texture texture) => textures[propertyName] = texture;
        public Texture GetTexture(string propertyName) => textures.TryGetValue(propertyName, out Texture t) ? t : null;
        public void SetTextureOffset(string propertyName, Vector2 offset) => offsets[propertyName] = offset;
        public Vector2 GetTextureOffset(string propertyName) => offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureScale(string propertyName, Vector2 scale) => scales[propertyName] = scale;
        public Vector2 GetTextureScale(string propertyName) => scales.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.one;
    }

    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    /// <summary>Pixels kept in an array (row by row from the bottom); a placeholder texture is 0 x 0.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels = new Color[0];

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        public Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            Resize(width, height);
        }

        public override int width { get => m_Width; set => throw new NotSupportedException("Texture2D.width is read-only"); }
        public override int height { get => m_Height; set => throw new NotSupportedException("Texture2D.height is read-only"); }

        public bool Resize(int width, int height)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            pixels = new Color[m_Width * m_Height];
            return true;
        }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) pixels[y * m_Width + x] = color; }
        /// <summary>Coordinates outside the texture wrap round (wrapMode Repeat) or clamp to the edge (Clamp).</summary>
        public Color GetPixel(int x, int y) =>
            m_Width == 0 || m_Height == 0 ? default(Color) : pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
        int Wrap(int i, int n) => wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(i, 0, n - 1) : ((i % n) + n) % n;
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Texture2D.SetPixels: array size does not match the texture");
            colors.CopyTo(pixels, 0);
        }
        public Color32[] GetPixels32() => Array.ConvertAll(pixels, c => (Color32)c);
        public void SetPixels32(Color32[] colors) => SetPixels(Array.ConvertAll(colors, c => (Color)c));
        /// <summary>
        /// Both Apply overloads do nothing here, whereas Unity uploads the changed pixels to the
        /// GPU; GetPixel and GetPixels read the same array SetPixel writes, so values read back
        /// match with or without a call to Apply.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        /// <summary>Reads the size from PNG (IHDR) or JPEG (SOF) data; the pixels are left blank (no decoder here).</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                Resize(BigEndian(data, 16), BigEndian(data, 20));
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]);
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
        static int BigEndian(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary>Local bounds in world units (pixel rect / pixelsPerUnit around the pivot).</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 centre = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(centre, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        /// <summary>pivot is relative to the rect (0..1), as Unity takes it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        public string text { get; set; } = "";
        public byte[] bytes => Encoding.UTF8.GetBytes(text ?? "");
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public class Renderer : Component
    {
        Material[] shared;
        bool instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool receiveShadows { get; set; } = true;
        /// <summary>
        /// Unity's isVisible is true only when some camera renders the object; this stub has no
        /// cameras, so it reports the renderer as visible whenever it is enabled and its GameObject
        /// is active in the hierarchy.
        /// </summary>
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;

        /// <summary>The asset material. A renderer that was given none has a plain default one, as a scene renderer would.</summary>
        public Material sharedMaterial
        {
            get { if (shared == null || shared.Length == 0) { shared = new[] { new Material { name = "Default-Material" } }; } return shared[0]; }
            set { shared = new[] { value }; instanced = false; }
        }
        public Material[] sharedMaterials { get => (Material[])(shared ?? new Material[0]).Clone(); set { shared = (Material[])value?.Clone(); instanced = false; } }

        /// <summary>This renderer's own copy of its material, made on first use (the shared one stays as it was).</summary>
        public Material material
        {
            get { MakeInstances(); return shared[0]; }
            set { shared = new[] { value }; instanced = true; }
        }
        public Material[] materials
        {
            get { MakeInstances(); return (Material[])shared.Clone(); }
            set { shared = (Material[])value?.Clone(); instanced = true; }
        }

        void MakeInstances()
        {
            if (instanced) return;
            _ = sharedMaterial;
            for (int i = 0; i < shared.Length; i++)
                if (shared[i] != null) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
            instanced = true;
        }

        /// <summary>World-space box: the local bounds (a unit cube for a plain mesh) turned and scaled by the transform.</summary>
        public Bounds bounds => worldBounds;
        protected virtual Bounds localBounds => new Bounds(Vector3.zero, Vector3.one);
        protected virtual Bounds worldBounds => TransformBounds(localBounds);

        protected Bounds TransformBounds(Bounds local)
        {
            Transform t = transform;
            if ((object)t == null) return local;
            Vector3 c = local.center, e = local.extents;
            Bounds world = new Bounds(t.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                world.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return world;
        }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        protected override Bounds localBounds => sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }

    /// <summary>Keeps its points, widths and colours; bounds enclose the points.</summary>
    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount { get => points.Length; set => Array.Resize(ref points, Math.Max(0, value)); }
        public int numPositions { get => positionCount; set => positionCount = value; }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            points[index] = position;
        }
        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= points.Length) { Debug.LogError("LineRenderer.GetPosition index out of bounds!"); return Vector3.zero; }
            return points[index];
        }
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < points.Length; i++) points[i] = positions[i]; }
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, points.Length); Array.Copy(points, positions, n); return n; }

        protected override Bounds localBounds
        {
            get
            {
                if (points.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Bounds b = new Bounds(points[0], Vector3.zero);
                foreach (Vector3 p in points) b.Encapsulate(p);
                return b;
            }
        }
        protected override Bounds worldBounds => useWorldSpace ? localBounds : TransformBounds(localBounds);
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool autodestruct { get; set; }
        /// <summary>
        /// Unity's Clear removes the trail's points; this stub keeps no trail points, so the empty
        /// body leaves nothing behind either way.
        /// </summary>
        public void Clear() { }
    }
}
