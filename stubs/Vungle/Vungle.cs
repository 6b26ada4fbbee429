// Stand-in for the Vungle SDK: an ad network that shows nothing; a played ad reports itself started, ended and watched in full.
using System;

public static class Vungle
{
    const double adDuration = 15; // seconds reported for every ad

    public static event Action onAdStartedEvent;
    public static event Action onAdEndedEvent;
    /// <summary>(seconds watched, ad length in seconds).</summary>
    public static event Action<double, double> onAdViewedEvent;

    public static void init(string androidAppId, string iosAppId)
    {
        UnityEngine.Debug.Log("Vungle stand-in initialised (" + androidAppId + ", " + iosAppId + ")");
    }

    public static bool isAdvertAvailable()
    {
        return true;
    }

    /// <summary>Shows nothing: at once raises started, ended, then viewed (watched to the end).</summary>
    public static void playAd()
    {
        UnityEngine.Debug.Log("Vungle stand-in: playing ad");
        onAdStartedEvent?.Invoke();
        onAdEndedEvent?.Invoke();
        onAdViewedEvent?.Invoke(adDuration, adDuration);
    }
}
