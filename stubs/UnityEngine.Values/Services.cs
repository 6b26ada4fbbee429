// Stand-in for the Unity engine (UnityEngine): UI.Image, Advertisements (shows nothing, reports ads watched on a later frame), Analytics (recorded, logged).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    /// <summary>The hidden object ads play on (made on first use, kept across scenes), so they answer on later frames.</summary>
    internal class AdPlayer : MonoBehaviour
    {
        static AdPlayer instance;

        internal static void Play(IEnumerator ad)
        {
            if (!instance)
            {
                var go = new GameObject("AdPlayer");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AdPlayer>();
            }
            instance.StartCoroutine(ad);
        }
    }

    /// <summary>Ready once initialised; Show reports Finished on the next frame (Failed at once when not initialised).</summary>
    public static class Advertisement
    {
        static Advertisement() { Engine.ResetEvent += Reset; }

        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }
        public static bool isShowing { get; private set; }
        public static bool testMode { get; private set; }
        public static string gameId { get; private set; }

        public static void Initialize(string appId) => Initialize(appId, false);
        public static void Initialize(string appId, bool testMode)
        {
            gameId = appId;
            Advertisement.testMode = testMode;
            // Initialisation finishes at once here, so isInitialized and IsReady are true straight
            // after this call, while Unity Ads finishes it asynchronously.
            isInitialized = true;
        }

        public static bool IsReady() => IsReady(null);
        /// <summary>
        /// The placement id is ignored, so any placement is ready once initialised and while
        /// nothing is showing, while Unity Ads tracks readiness per placement.
        /// </summary>
        public static bool IsReady(string placementId) => isInitialized && !isShowing;

        public static void Show() => Show(null, null);
        public static void Show(string placementId) => Show(placementId, null);
        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (!IsReady(placementId))
            {
                Debug.LogWarning("Advertisement: not ready to show " + (placementId ?? "the default placement"));
                showOptions?.resultCallback?.Invoke(ShowResult.Failed);
                return;
            }
            // Nothing is displayed: the result is always Finished one frame later, never Skipped,
            // and gamerSid is never read.
            isShowing = true;
            AdPlayer.Play(Finish(showOptions));
        }

        static IEnumerator Finish(ShowOptions showOptions)
        {
            yield return null;
            isShowing = false;
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }

        /// <summary>Back to not initialised (for tests and Engine resets).</summary>
        public static void Reset() { isInitialized = false; isShowing = false; gameId = null; testMode = false; }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    /// <summary>One recorded call: the event name ("Transaction" for a transaction) and a copy of its data.</summary>
    public class AnalyticsEvent
    {
        public string name;
        public Dictionary<string, object> data;
        public override string ToString() =>
            name + " {" + string.Join(", ", data.Select(kv => kv.Key + ": " + kv.Value)) + "}";
    }

    public static class Analytics
    {
        /// <summary>Every CustomEvent and Transaction call, oldest first (cleared by Engine.Reset).</summary>
        public static readonly List<AnalyticsEvent> Events = new List<AnalyticsEvent>();

        static Analytics() { Engine.ResetEvent += Events.Clear; }

        public static AnalyticsResult CustomEvent(string customEventName) => CustomEvent(customEventName, null);
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Record(customEventName, eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData));

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency) =>
            Transaction(productId, amount, currency, null, null);
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) =>
            Record("Transaction", new Dictionary<string, object>
            {
                { "productId", productId }, { "amount", amount }, { "currency", currency },
                { "receiptPurchaseData", receiptPurchaseData }, { "signature", signature },
            });

        static AnalyticsResult Record(string name, Dictionary<string, object> data)
        {
            var e = new AnalyticsEvent { name = name, data = data };
            Events.Add(e);
            Debug.Log("Analytics: " + e);
            // Always Ok here: nothing is sent and no item count or size limit is checked, while
            // Unity Analytics can return TooManyItems, SizeLimitReached or NotInitialized.
            return AnalyticsResult.Ok;
        }
    }
}
