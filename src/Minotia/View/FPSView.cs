/*
 * Measures frames per second only while shown. It averages each frame's instantaneous rate over
 * half-second windows and colours the label by thresholds. ShowFPS and HideFPS play the required
 * TweenAlpha forwards or in reverse and switch the measuring on or off.
 */
using UnityEngine;

namespace Minotia.View {
    [RequireComponent(typeof(TweenAlpha))]
    public class FPSView : MinotiaBehaviour {
        private TweenAlpha __alpha;

        /// <summary>
        /// Looks up the required TweenAlpha once and caches it.
        /// </summary>
        TweenAlpha Alpha {
            get {
                if (__alpha == null) {
                    __alpha = gameObject.GetComponent<TweenAlpha>();
                }
                return __alpha;
            }
        }

        bool isActive;

        public UILabel fpsLabel;
        public UILabel versionLabel;
        public Color error = Color.red;
        public Color warning = Color.yellow;
        public Color ok = Color.green;
        public Color great = Color.white;
        private Color theColor;

        private float updateInterval = 0.5f;
        private float accum = 0f;
        private int frames = 0;
        /// <summary>
        /// This starts at 0 unless Reset has run, so the first active frame already publishes a
        /// reading.
        /// </summary>
        private float timeleft;

        public void ShowFPS() {
            Alpha.PlayForward();
            isActive = true;
        }

        public void HideFPS() {
            Alpha.PlayReverse();
            isActive = false;
        }

        void Reset() {
            // Reset
            accum = 0.0f;
            frames = 0;
            timeleft = updateInterval;
        }

        void Update() {
            if (!isActive) {
                return;
            }

            // Increment the frame counter for the sake of the FPS calculation
            timeleft -= Time.deltaTime;
            // This adds each frame's instantaneous rate, timeScale / deltaTime. Dividing by the
            // frame count then gives the mean rate over the window.
            accum += Time.timeScale / Time.deltaTime;
            ++frames;

            if (timeleft <= 0.0) {
                // Produce the number of frames per second
                int result = (int)accum / frames;

                // Display it
                string fpsStr = result.ToString();
                fpsLabel.text = fpsStr;

                //Recolor the label based on FPS
                if (result < 10) {
                    theColor = error;
                } else if (result < 30) {
                    theColor = warning;
                } else if (result < 60) {
                    theColor = ok;
                } else {
                    theColor = great;
                }
                //Display the colour
                theColor.a = 0.7f;
                fpsLabel.color = theColor;

                // Reset
                timeleft = updateInterval;
                accum = 0.0f;
                frames = 0;
            }

            //Reset the anyway 
            if (frames > 1000) {
                Reset();
            }
        }
    }
}
