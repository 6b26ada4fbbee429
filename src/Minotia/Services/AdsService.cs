using System;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Minotia.Services;

namespace Minotia.Services
{
    /// <summary>
    /// Plays rewarded video from Vungle first and falls back to Unity Ads, reporting how each ad
    /// ended through a single stored callback.
    /// </summary>
    public class AdsService : IInitializable {
        public enum AdResult {
            Failed,
            Skipped,
            Finished
        }

        // Global variables.
        private System.Action<AdsService.AdResult> userOnAdComplete;
        private bool vungleAdStarted = false;
        private bool testModeEnabled = false;

        // Vungle id.
        private string vungleIdAndroid = "VUNGLE_ANDROID_APP_ID";
        private string vungleIdIOS = "VUNGLE_IOS_APP_ID";

        // Unity ads id.
        private string gameId = "UNITY_ADS_GAME_ID";

        public AdsService() {

        }

        [PostInject]
        public void Initialize() {
            if (Advertisement.isSupported) {
                Advertisement.Initialize(gameId, testModeEnabled);
            } else {
                Debug.Log("Platform not supported");
            }

            // Initiale the advert.
            Vungle.init(vungleIdAndroid, vungleIdIOS);
        }

        public bool IsAdAvailable() {
            // Priority Vungle, as we receive carrier data.
            if (Vungle.isAdvertAvailable()) {
                return true;
            }

            // Unity ads.
            if (Advertisement.IsReady()) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false when neither network has an ad ready, and then the callback is never
        /// called. Only one callback is kept, so a second call before the first ad ends replaces
        /// it.
        /// </summary>
        public bool PlayAd(System.Action<AdsService.AdResult> userCallback) {
            // Priority Vungle, as we receive carrier data.
            if (Vungle.isAdvertAvailable()) {
                userOnAdComplete = userCallback;

                // Initialise vars.
                vungleAdStarted = false;

                // Attach the event for when an ad has finished.
                Vungle.onAdViewedEvent += OnHandleVungleAdViewedEvent;
                Vungle.onAdStartedEvent += HandleOnAdStartedEvent;
                Vungle.onAdEndedEvent += HandleOnAdEndedEvent;

                Vungle.playAd();

                return true;
            }

            // Unity ads.
            if (Advertisement.IsReady()) {
                userOnAdComplete = userCallback;

                ShowOptions adOptions = new ShowOptions();
                // The callback is cleared after the first call, so a repeated result from Unity
                // Ads cannot reach the caller twice.
                adOptions.resultCallback = (result) => {
                    if (userOnAdComplete != null) {
                        userOnAdComplete(GetAdResult(result));
                        userOnAdComplete = null;
                    }
                };
                Advertisement.Show(null, adOptions);

                return true;
            }

            return false;
        }

        // Return the ad closing reason.
        private AdsService.AdResult GetAdResult(ShowResult result) {
            switch (result) {
                case ShowResult.Failed:
                    return AdsService.AdResult.Failed;
                case ShowResult.Finished:
                    return AdsService.AdResult.Finished;
                case ShowResult.Skipped:
                    return AdsService.AdResult.Skipped;
            }

            // Any result outside the three known values counts as Finished.
            return AdsService.AdResult.Finished;
        }

        /**
        * Handle ad events.
        */
        private void HandleOnAdStartedEvent() {
            Debug.Log("Vungle ad started.");

            this.vungleAdStarted = true;

            // Remove the event.
            Vungle.onAdStartedEvent -= HandleOnAdStartedEvent;
        }

        private void HandleOnAdEndedEvent() {
            Debug.Log("Vungle ad finished.");

            this.vungleAdStarted = false;

            // Remove the event.
            Vungle.onAdEndedEvent -= HandleOnAdEndedEvent;

            // The result is reported from the viewed event, which carries the watch duration.
        }

        private void OnHandleVungleAdViewedEvent(double watched, double duraton) {
            // A zero duration makes this a double division, giving NaN or Infinity rather than an
            // exception, and neither is less than 1. For example, 15 of 30 seconds gives 0.5 and
            // counts as an early close.
            double percentageWatched = watched / duraton;

            Debug.Log("Watch duration: " + percentageWatched);

            // Closing early after the ad started counts as Skipped. If the ad never started, it
            // counts as Failed. A full watch counts as Finished.
            if (percentageWatched < 1) {
                if (userOnAdComplete != null) {
                    if (vungleAdStarted) {
                        userOnAdComplete(AdsService.AdResult.Skipped);
                    } else {
                        userOnAdComplete(AdsService.AdResult.Failed);
                    }
                }
            } else if (userOnAdComplete != null) {
                userOnAdComplete(AdsService.AdResult.Finished);
            }

            // Setting this after the check has no effect on the result just sent. PlayAd resets it
            // before the next ad.
            this.vungleAdStarted = true;

            // Clear user callback.
            userOnAdComplete = null;
        }

        /// <summary>
        /// OnGUI is only called on MonoBehaviour components, and this class is not one, so the
        /// button only shows if something else calls this method.
        /// </summary>
        private void OnGUI() {
            // Debugging for the editor.
            if (Application.isEditor) {
                if (GUI.Button(new Rect(10, 10, 150, 50), (Advertisement.IsReady() ? "Show Ad" : "Waiting..."))) {
                    ShowOptions adOptions = new ShowOptions();
                    adOptions.resultCallback = (result) => {
                        Debug.Log(result);
                    };
                    Advertisement.Show(null, adOptions);
                }
            }
        }
    }
}
