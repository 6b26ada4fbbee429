// Stand-in for the Unity engine (UnityEngine): GUI, Gizmos, Profiler (nothing drawn or sampled) and WWW (fetches nothing: error "offline").
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace UnityEngine
{
    /// <summary>Immediate-mode GUI. No pointer reaches it here, so a button is never clicked.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool Button(Rect position, string text) => false;
        public static void Label(Rect position, string text) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Profiler
    {
        public static bool enabled { get; set; }
        public static int maxNumberOfSamplesPerFrame { get; set; }
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }

    /// <summary>A web request that never goes out: it is done at once with error "offline", empty text and no texture.</summary>
    public class WWW : IDisposable
    {
        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            this.postData = postData;
            this.headers = headers ?? new Dictionary<string, string>();
        }

        public string url { get; }
        public byte[] postData { get; }
        public Dictionary<string, string> headers { get; }
        public bool isDone => true;
        public float progress => 1f;
        public float uploadProgress => 1f;
        public string error => "offline";
        public string text => "";
        public byte[] bytes => new byte[0];
        public Texture2D texture => new Texture2D(8, 8);
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public void Dispose() { }

        /// <summary>URL-encodes s as UTF-8 ("+" for a space).</summary>
        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        public static string EscapeURL(string s, Encoding e) => s == null ? null : HttpUtility.UrlEncode(s, e);
        public static string UnEscapeURL(string s) => s == null ? null : HttpUtility.UrlDecode(s, Encoding.UTF8);
    }
}
