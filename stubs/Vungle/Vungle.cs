// Stand-in for the Vungle SDK: an ad network that shows nothing; a played ad reports itself started, then ended and watched in full, on later frames.
using System;
using System.Collections;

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

    /// <summary>Shows nothing: raises started on the next frame, then ended and viewed (watched to the end) on the one after.</summary>
    public static void playAd()
    {
        UnityEngine.Debug.Log("Vungle stand-in: playing ad");
        UnityEngine.Advertisements.AdPlayer.Play(Play());
    }

    static IEnumerator Play()
    {
        yield return null;
        onAdStartedEvent?.Invoke();
        yield return null;
        onAdEndedEvent?.Invoke();
        onAdViewedEvent?.Invoke(adDuration, adDuration);
    }
}
