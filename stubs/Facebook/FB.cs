// Stand-in for the Facebook Unity SDK 6.x (global FB, FBResult; Facebook delegates and enums): an in-memory sign-in and Graph stand-in (see FBStandIn).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using Facebook;
using UnityEngine;

namespace Facebook
{
    public delegate void FacebookDelegate(FBResult result);
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public enum HttpMethod { GET, POST, DELETE }
    public enum OGActionType { Send, AskFor }
}

// Named in a using only: the marker makes the assembly export the namespace.
namespace Facebook.Unity { internal static class NamespaceMarker { } }

/// <summary>The answer to an FB call: Text holds the Graph JSON, Error is null on success.</summary>
public class FBResult
{
    public FBResult(string text, string error = null, Texture2D texture = null)
    {
        Text = text ?? string.Empty;
        Error = error;
        Texture = texture;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
    public Texture2D Texture { get; private set; }
}

/// <summary>The SDK's static entry point. Every call answers at once, from FBStandIn's in-memory data.</summary>
public static class FB
{
    // Engine.Reset is a new run of the app: the session ends; friends and requests (the server's data) stay.
    static FB() { Engine.ResetEvent += () => { IsInitialized = false; Logout(); }; }

    public static bool IsInitialized { get; internal set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; } = string.Empty;
    public static string AccessToken { get; private set; } = string.Empty;

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        IsInitialized = true;
        if (onInitComplete != null) onInitComplete();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        if (!IsInitialized)
        {
            Answer(callback, null, "FB.Login called before FB.Init");
            return;
        }
        IsLoggedIn = true;
        UserId = FBStandIn.UserId;
        AccessToken = "standin-" + Guid.NewGuid().ToString("N");
        Answer(callback, new Dictionary<string, object> {
            { "is_logged_in", true }, { "user_id", UserId }, { "access_token", AccessToken },
            { "granted_permissions", (scope ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries) } });
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        UserId = string.Empty;
        AccessToken = string.Empty;
    }

    /// <summary>Graph queries: "me" or a user id (fields), ".../friends", ".../apprequests",
    /// ".../picture", a request id (GET, or DELETE to remove it). An optional "/vX.Y/" prefix is skipped.</summary>
    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        string path = query ?? "", args = "";
        int q = path.IndexOf('?');
        if (q >= 0) { args = path.Substring(q + 1); path = path.Substring(0, q); }
        var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
        if (parts.Count > 0 && parts[0].Length > 1 && parts[0][0] == 'v' && char.IsDigit(parts[0][1])) parts.RemoveAt(0);
        if (parts.Count == 0 || parts.Count > 2) { Answer(callback, null, "Unsupported request: " + query); return; }
        string node = parts[0] == "me" ? UserId : parts[0];
        string edge = parts.Count > 1 ? parts[1] : null;

        if (edge == "picture" && method == HttpMethod.GET)
        {
            // Pictures are public on the Graph, so they answer without a session.
            if (callback != null) callback(new FBResult(string.Empty, null, FBStandIn.BlankPicture(node)));
            return;
        }
        if (!IsLoggedIn) { Answer(callback, null, "An active access token must be used to query information about the current user."); return; }

        if (method == HttpMethod.DELETE && edge == null)
        {
            bool removed = FBStandIn.Requests.RemoveAll(r => r.id == node && r.toId == UserId) > 0;
            if (removed) Answer(callback, new Dictionary<string, object> { { "success", true } });
            else Answer(callback, null, "Unsupported delete request: " + node);
            return;
        }
        if (method != HttpMethod.GET) { Answer(callback, null, "Unsupported " + method + " request: " + query); return; }

        var user = FindUser(node);
        if (edge == null && user != null)
        {
            var fields = ArgValue(args, "fields");
            var all = new Dictionary<string, object> {
                { "id", user.id }, { "name", user.name },
                { "first_name", user.name.Split(' ')[0] }, { "last_name", user.name.Contains(' ') ? user.name.Substring(user.name.IndexOf(' ') + 1) : "" } };
            var wanted = fields == null ? new[] { "id", "name" } : ("id," + fields).Split(',', StringSplitOptions.RemoveEmptyEntries);
            Answer(callback, all.Where(kv => wanted.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value));
        }
        else if (edge == null && FBStandIn.Requests.Any(r => r.id == node && r.toId == UserId))
            Answer(callback, RequestJson(FBStandIn.Requests.First(r => r.id == node && r.toId == UserId)));
        else if (edge == "friends" && node == UserId)
            Answer(callback, new Dictionary<string, object> {
                { "data", FBStandIn.Friends.Select(f => (object)new Dictionary<string, object> { { "id", f.id }, { "name", f.name } }).ToList() },
                { "summary", new Dictionary<string, object> { { "total_count", FBStandIn.Friends.Count } } } });
        else if (edge == "apprequests" && node == UserId)
            Answer(callback, new Dictionary<string, object> {
                { "data", FBStandIn.Requests.Where(r => r.toId == UserId).Select(r => (object)RequestJson(r)).ToList() } });
        else
            Answer(callback, null, "Unsupported get request: " + query);
    }

    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
        int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        SendRequest(message, null, null, to, filters, excludeIds, maxRecipients, data, title, callback);
    }

    public static void AppRequest(string message, OGActionType actionType, string objectId, List<object> filters = null,
        string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        SendRequest(message, actionType, objectId, null, filters, excludeIds, maxRecipients, data, title, callback);
    }

    public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to,
        string data = "", string title = "", FacebookDelegate callback = null)
    {
        SendRequest(message, actionType, objectId, to, null, null, null, data, title, callback);
    }

    /// <summary>With no "to", the friend picker picks FBStandIn.PickRecipients when set, else every
    /// friend (none for the "app_non_users" filter: all stand-in friends use the app). Nobody
    /// picked answers as a cancelled dialog.</summary>
    static void SendRequest(string message, OGActionType? actionType, string objectId, string[] to, List<object> filters,
        string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
    {
        if (!IsLoggedIn) { Answer(callback, null, "AppRequest needs a logged-in user"); return; }
        IEnumerable<string> picked = to;
        if (picked == null)
            picked = FBStandIn.PickRecipients ?? (filters != null && filters.Contains("app_non_users")
                ? new List<string>() : FBStandIn.Friends.Select(f => f.id).ToList());
        var recipients = picked.Where(id => excludeIds == null || !excludeIds.Contains(id)).Distinct()
            .Take(maxRecipients ?? int.MaxValue).ToList();
        if (recipients.Count == 0) { Answer(callback, new Dictionary<string, object> { { "cancelled", true } }); return; }

        string requestId = (++FBStandIn.lastRequestId).ToString();
        foreach (var id in recipients)
            FBStandIn.Requests.Add(new FBStandIn.Request {
                id = requestId + "_" + id, fromId = UserId, fromName = FBStandIn.UserName, toId = id, message = message,
                data = data, title = title, actionType = actionType, objectId = objectId });
        Answer(callback, new Dictionary<string, object> { { "request", requestId }, { "to", recipients } });
    }

    static FBStandIn.User FindUser(string id)
    {
        if (id == UserId) return new FBStandIn.User(UserId, FBStandIn.UserName);
        return FBStandIn.Friends.FirstOrDefault(f => f.id == id);
    }

    static Dictionary<string, object> RequestJson(FBStandIn.Request r)
    {
        var json = new Dictionary<string, object> {
            { "id", r.id }, { "from", new Dictionary<string, object> { { "id", r.fromId }, { "name", r.fromName } } },
            { "to", new Dictionary<string, object> { { "id", r.toId }, { "name", FindUser(r.toId)?.name ?? "" } } },
            { "message", r.message ?? "" }, { "created_time", r.createdTime.ToString("yyyy-MM-ddTHH:mm:ss+0000") } };
        // The Graph leaves out an empty data field.
        if (!string.IsNullOrEmpty(r.data)) json["data"] = r.data;
        return json;
    }

    static string ArgValue(string args, string name)
    {
        foreach (var pair in args.Split('&'))
            if (pair.StartsWith(name + "=")) return Uri.UnescapeDataString(pair.Substring(name.Length + 1));
        return null;
    }

    static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    static void Answer(FacebookDelegate callback, object json, string error = null)
    {
        if (callback == null) return;
        callback(error != null
            ? new FBResult(JsonSerializer.Serialize(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } }, jsonOptions), error)
            : new FBResult(JsonSerializer.Serialize(json, jsonOptions)));
    }
}

/// <summary>The stand-in's settings and in-memory Graph data, for the host and tests to read and fill.</summary>
public static class FBStandIn
{
    public class User
    {
        public string id, name;
        public User(string id, string name) { this.id = id; this.name = name; }
    }

    public class Request
    {
        public string id, fromId, fromName, toId, message, data, title, objectId;
        public OGActionType? actionType;
        public DateTime createdTime = DateTime.UtcNow;
    }

    /// <summary>The user Login signs in as: env MINOTIA_FB_USER_ID / MINOTIA_FB_USER_NAME, else "1000" / "Guest Player".</summary>
    public static string UserId = Environment.GetEnvironmentVariable("MINOTIA_FB_USER_ID") is { Length: > 0 } id ? id : "1000";
    public static string UserName = Environment.GetEnvironmentVariable("MINOTIA_FB_USER_NAME") is { Length: > 0 } n ? n : "Guest Player";

    /// <summary>The signed-in user's friends (who use the app). Starts from the MINOTIA_FB_GRAPH file, else empty.</summary>
    public static readonly List<User> Friends = new List<User>();

    /// <summary>App requests: one entry per recipient (id "requestId_recipientId"). The user sees those whose
    /// toId is theirs; the ones AppRequest sends are added here. Starts from the MINOTIA_FB_GRAPH file, else empty.</summary>
    public static readonly List<Request> Requests = new List<Request>();

    /// <summary>Reads the file env MINOTIA_FB_GRAPH names: {"friends":[{"id","name"}],"apprequests":[{"id","from":{"id","name"},"data"}]},
    /// the requests waiting for the user.</summary>
    static FBStandIn()
    {
        if (Environment.GetEnvironmentVariable("MINOTIA_FB_GRAPH") is not { Length: > 0 } path) return;
        var graph = JsonDocument.Parse(System.IO.File.ReadAllText(path)).RootElement;
        string Text(JsonElement e, string name) => e.TryGetProperty(name, out var v) ? v.GetString() : null;
        if (graph.TryGetProperty("friends", out var friends))
            foreach (var f in friends.EnumerateArray()) Friends.Add(new User(Text(f, "id"), Text(f, "name")));
        if (graph.TryGetProperty("apprequests", out var requests))
            foreach (var r in requests.EnumerateArray())
                Requests.Add(new Request { id = Text(r, "id"), fromId = Text(r.GetProperty("from"), "id"), fromName = Text(r.GetProperty("from"), "name"),
                    toId = UserId, data = Text(r, "data") });
    }

    /// <summary>Who the request dialog picks when a call names no recipients; null: every friend.</summary>
    public static List<string> PickRecipients;

    internal static long lastRequestId = 100000;

    /// <summary>A blank picture (art is not here), named after whose it is.</summary>
    public static Texture2D BlankPicture(string userId) { return new Texture2D { name = userId + "/picture" }; }

    /// <summary>Back to a fresh start: not initialised, logged out, no friends or requests.</summary>
    public static void Reset()
    {
        FB.Logout();
        FB.IsInitialized = false;
        Friends.Clear();
        Requests.Clear();
        PickRecipients = null;
    }
}
