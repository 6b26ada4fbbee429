/*
 * Runs a full-screen loading overlay that shows either the logo or a random tip, each beside a
 * randomly chosen character pose. StartLoading fades it in and arms a minimum display time.
 * cantExitLoad stays true until LiftLoadBan fires, and a StopLoading that comes earlier is
 * deferred to the StopLater coroutine, which waits for the fade-in to finish and for the ban to
 * lift. The chosen screen and the ban's deadline are written to PlayerPrefs so ShowLoadingNow can
 * rebuild the same screen, and each stop or restore clears those keys. The appear and disappear
 * hooks report loading start and finish to GameState.
 */
using ModularTools;
using Dalvizo;
using System;
using System.Collections;
using UnityEngine;

namespace Minotia.View
{
    public class LoadingView : MinotiaView 
    {
        [SerializeField]
        private UILabel tipLabel;

        [SerializeField]
        private UISprite logo;
        [SerializeField]
        private Pose[] poses;

        /// <summary>
        /// While true, StopLoading cannot hide the screen at once and a repeated StartLoading
        /// changes nothing on screen.
        /// </summary>
        private bool cantExitLoad;

        /// <summary>
        /// Handle of the pending StopLater coroutine, kept so a repeated StartLoading can cancel
        /// it; only the most recent handle is stored.
        /// </summary>
        private Coroutine stopLaterRoutine;
        
        [SerializeField]
        private Transform charCombo;

        private UIPanel _panel;

        /// <summary>
        /// Seconds the screen must stay up when StartLoading gets a negative minLoadTime; it also
        /// caps a ban restored by LoadLoadingState.
        /// </summary>
        [SerializeField]
        private float minimumLoadTime = 1f;

        /// <summary>
        /// Index into poses of the pose last chosen; SaveLoadingState stores it so the same pose
        /// can be restored.
        /// </summary>
        private int poseIndex;
        /// <summary>
        /// Poses allowed beside the logo or a tip. The largest entry is 8, so poses needs at least
        /// nine elements.
        /// </summary>
        private int[] nonTipPoseIndexes = new int[] { 1, 3, 4, 5, 6, 7, 8 };
        /// <summary>
        /// ShowRandomTipLoading picks one entry, each with equal chance, and passes it to the tip
        /// label unchanged.
        /// </summary>
        private string[] tips = new string[] { "Pro Tip #23\nThe best things in life aren't things.", "Pro Tip #345\nSome cause happiness wherever they go. Others, whenever they go.", "Pro Tip #98\nDon't look behind you.", "Pro Tip #123\nThere's a little truth behind every just kidding.", "Pro Tip #546\nThere's no limit to free food samples at your local fullofit grocery store.", "Pro Tip #9329\nCarrying things make you look busy.", "Pro Tip #895\nKeep it unreal.", "Pro Tip #4845\nIf your friend is mad, put a cape on them and call them SUPER MAD!", "Pro Tip #12\nBe with someone who gives you the same feeling you get when you see ketchup.", "Pro Tip #89234\nWearing headphones do not make your farts silent.", "idk..\nnot trump.", "Pro Tip #666\nIf you say Justin and she says Bieber before Timberlake, she's too young for you bro.", "Pro Tip #48\nThere's a little knowledge behind every I don't know.", "Pro Tip #2398\nThere's a little curiosity behind every just wondering.", "Pro Tip #586\nThere's a little emotion behind every I don't care.", "CRICKETS", "Pro Tip #815\nYou get a higher score for more time you leave on the clock!", "Pro Tip #85\nSometimes keys change locations.", "Pro Tip #196\nCoins disappear if you leave them hanging around.", "Pro Tip #245\nIf you keep playing a level, sometimes there are slight changes..but certain things never change.", "Pro Tip #92\nSend lives to your friends and they're more likely to return the favor.", "Pro Tip #134\nSome coins randomly spawn.", "Pro Tip #896543\nUse islands as landmarks.", "Pro Tip #98345\nHigher value coins are rare! That is, until you use the [EE9739]Midas Touch[-].", "Pro Tip #289\nLook out for random powerup rewards when you complete a maze!", "Pro Tip #325908\nTo open a gate, you must find the resonance stone of the same color.", "Pro Tip #239807\nLocked gates do not reveal their color until you walk up to them.", "Pro Tip #90823\nUnlocked gates will keep their color.", "Pro Tip #8923\nWhen fighting a mini boss, save any [EE9739]Zeus' Thunderbolts[-] you find for the right time.", "Pro Tip #57854\nIf you bring a powerup into a maze, make sure to use it. You won't get it back!", "Pro Tip #34079\nEach time you use [EE9739]Kronos' Blessing[-] in one run, it rewards less time but maybe a powerup too.", "Pro Tip #134\nOnce a day you can earn a powerup to bring into a maze by watching an ad.", "Pro Tip #9889\nIf you watch an ad to bring a powerup into a maze, you have to use it on that level.", "Pro Tip #2952740\nOn a mini boss level, you have to collect all the tokens to activate the bridge to the portal.", "Pro Tip #203450\nYou can narrowly escape a boss attack if you're quick enough!", "Pro Tip #9834\nYou have to watch a full ad in order to get rewards. No cheating!", "Pro Tip #321151\nBeacons from [EE9739]Aphrodite's Desire[-] will activate the ground as they travel.", "Pro Tip #29029\nThe green beacon from [EE9739]Aprodite's Desire[-] will head towards the portal, keep that in mind!", "Pro Tip #45719\nBeacons from [EE9739]Eye Of Plutus[-] will activate the ground as they travel.", "Pro Tip #12341\nThe green beacon from [EE9739]Eye Of Plutus[-] will head towards the portal, keep that in mind!", "Pro Tip #2389427\nYou'll be reminded to use a powerup you've brought in if you are getting close to losing.", "Pro Tip #2341\n[EE9739]Log in to facebook[-] for [EE9739]extra benefits[-] and [EE9739]competitions[-] with friends!", "Pro Tip #9\n[EE9739]Log in to facebook[-] for [EE9739]extra benefits[-] and [EE9739]competitions[-] with friends!", "Pro Tip #372\n[EE9739]Log in to facebook[-] for [EE9739]extra benefits[-] and [EE9739]competitions[-] with friends!", "Pro Tip #2932\n[EE9739]Log in to facebook[-] for [EE9739]extra benefits[-] and [EE9739]competitions[-] with friends!", "Pro Tip #1\n[EE9739]Log in to facebook[-] for [EE9739]extra benefits[-] and [EE9739]competitions[-] with friends!", "Pro Tip #3897\n[EE9739]Log in to facebook[-] for [EE9739]extra benefits[-] and [EE9739]competitions[-] with friends!", "Pro Tip #780340509\n[EE9739]Log in to facebook[-] for [EE9739]extra benefits[-] and [EE9739]competitions[-] with friends!", "Pro Tip #2\n[EE9739]Log in to facebook[-] for [EE9739]extra benefits[-] and [EE9739]competitions[-] with friends!", "Pro Tip #3\n[EE9739]Log in to facebook[-] for [EE9739]extra benefits[-] and [EE9739]competitions[-] with friends!", "Pro Tip #9283498\n[EE9739]Log in to facebook[-] for [EE9739]extra benefits[-] and [EE9739]competitions[-] with friends!", "Pro Tip #10\nYour coin reward for completing a maze will be significantly higher if you've never completed the level before.", "Pro Tip #28\nThere are a lot of ways of earning coins, so use them to buy powerups! You'll definitely need them.", "Pro Tip #203\nIf you run out of lives, there is a chance to earn an extra life by watching an ad.", "Pro Tip #655\nDifferent color mini bosses have different behavior patterns.", "Pro Tip #18\nWhen mini bosses change direction, they are likely changing behavior. They almost never turn around otherwise.", "Pro Tip #4535454\n[EE9739]Ariadne's String[-] remains forever until the level ends.", "Pro Tip #898\nArtemis' [EE9739]Heightened Senses[-] not only allow you to see way more, the ground activates farther away too.", "Pro Tip #22\nWhen using [EE9739]Athena's Way[-], it's helpful to wait until you don't have any more keys to find.", "Pro Tip #111\n[EE9739]Hermes' Elixir[-] is a good powerup to use alongside other powerups.", "OK", "Hateful Tip #398\nAt a Party, put M&M's and Skittles in the same bowl.", "Hateful Tip #20990\nHades is a punk.", "Hateful Tip #4532\nCover onions in camarel and give them to your friends as caramel apples.", "Hateful Tip #234\nTape your friend's phone under a chair, and keep calling it.", "Hateful Tip #1\nRapidly take as many pictures on your friend's phone to fill up the memory.", "Hateful Tip #9039\nTape a harmonica to your friend's tailpipe.", "Hateful Tip #893549\nLeave a note on someone's car that says SORRY ABOUT THE FENDER BENDER, even though nothing happened.", "Hateful Tip #266\nChallenge a friend to balance cups of juice on both hands while they rest on the table. Then leave.", "GOSH, I'M GODLIKE"};

        
        /// <summary>
        /// Looks up the UIPanel on this object on first use and caches it; StopLater reads its
        /// alpha to see when the fade-in has finished.
        /// </summary>
        private UIPanel panel
        {
            get
            {
                if (_panel == null)
                {
                    _panel = GetComponent<UIPanel>();
                }
                return _panel;
            }
        }

        public override void willAppear()
        {
            base.willAppear();
            // Pairs with LoadingFinished in didDisappear, so GameState sees loading for the whole
            // time the screen is up.
            GameState.LoadingStarted();
        }

        public override void didAppear()
        {
            base.didAppear();
            uiController.allowBackButton = true;
            GameState.SyncMyData(true);
        }

        public override void willDisappear()
        {
            base.willDisappear();
            uiController.allowBackButton = false;
        }

        public override void didDisappear()
        {
            base.didDisappear();
            GameState.LoadingFinished();
        }

        /// <summary>
        /// Thin wrappers that start a fade through TransitionController and touch neither the ban
        /// nor the saved state.
        /// </summary>
        public void Show()
        {
            TransitionController.transitionIn(this);
        }

        public void Hide()
        {
            TransitionController.transitionOut(this);
        }

        /// <summary>
        /// Shows a given tip for a fixed time: the coroutine fades in, waits duration seconds and
        /// fades out, and the load ban plays no part.
        /// </summary>
        public void Show(float duration, string tip = "")
        {
            this.gameObject.SetActive(true);
            this.SetTipLabelText(tip);
            StartCoroutine(this.ShowRoutine(duration));
        }

        /// <summary>
        /// Rebuilds the screen saved by SaveLoadingState and makes it fully opaque at once, with no
        /// fade.
        /// </summary>
        public void ShowLoadingNow()
        {
            LoadLoadingState();
            GetComponent<UIRect>().alpha = 1;
        }

        public void StartLoading(bool tip = false, float minLoadTime = -1f)
        {
            // A repeat call during the ban keeps the current screen and cancels any pending
            // StopLater.
            if (this.cantExitLoad)
            {
                if (stopLaterRoutine != null)
                {
                    StopCoroutine(stopLaterRoutine);
                    stopLaterRoutine = null;
                }
                return;
            }
            // The ban is set before the fade starts, so a StopLoading in the same frame is already
            // deferred.
            cantExitLoad = true;
            gameObject.SetActive(true);
            if (tip)
            {
                this.ShowRandomTipLoading();
            }
            else
            {
                this.ShowLogoLoading();
            }
            TransitionController.transitionIn(this);
            float loadTimeWait;
            // A negative minLoadTime selects the serialized default. For example, a call at
            // Time.time 10 with the default of 1 second lifts the ban at 11 and saves 11 as the
            // deadline.
            if (minLoadTime < 0f)
            {
                loadTimeWait = this.minimumLoadTime;
            }
            else
            {
                loadTimeWait = minLoadTime;
            }
            
            Invoke("LiftLoadBan", loadTimeWait);
            // Saved after the content is chosen, so the logo flag, tip text and pose match what is
            // on screen.
            this.SaveLoadingState(Time.time + loadTimeWait);
        }

        /// <summary>
        /// In the immediate case the order is beforeCompletion, fade-out, onCompletion, and then
        /// the saved state is cleared. During the ban the same steps run later in StopLater.
        /// </summary>
        public void StopLoading(Action beforeCompletion = null, Action onCompletion = null)
        {
            if (this.cantExitLoad)
            {
                stopLaterRoutine = StartCoroutine(StopLater(beforeCompletion, onCompletion));
            }
            else
            {
                if (beforeCompletion != null)
                {
                    beforeCompletion();
                }
                TransitionController.transitionOut(this);
                if (onCompletion != null)
                {
                    onCompletion();
                }
                this.ResetLoadingState();
            }
        }

        private void LiftLoadBan()
        {
            cantExitLoad = false;
        }

        /// <summary>
        /// First waits until the panel is fully opaque, so an early stop never starts fading out a
        /// screen that is still fading in; a missing panel skips that wait. beforeCompletion then
        /// runs at once, while the fade-out and onCompletion wait for the ban to lift.
        /// </summary>
        private IEnumerator StopLater(Action beforeCompletion = null, Action onCompletion = null)
        {
            while ((panel != null) && (panel.alpha < 1f))
            {
                yield return null;
            }
            if (beforeCompletion != null)
            {
                beforeCompletion();
            }
            while (this.cantExitLoad)
            {
                yield return null;
            }
            TransitionController.transitionOut(this);
            if (onCompletion != null)
            {
                onCompletion();
            }
            this.ResetLoadingState();
            yield break;
        }

        /// <summary>
        /// Like Show(duration, tip), but with a quarter-second fade-in; see SetRoutine.
        /// </summary>
        public void Set(float duration, string tip = "")
        {
            gameObject.SetActive(true);
            this.SetTipLabelText(tip);
            StartCoroutine(this.SetRoutine(duration));
        }

        private IEnumerator ShowRoutine(float duration)
        {
            
            this.Show();
            yield return new WaitForSeconds(duration);
            this.Hide();
            yield break;
        }

        private IEnumerator SetRoutine(float duration)
        {
            // The shared tween length is 0.25 seconds only for the fade-in and is restored before
            // Hide, so the fade-out uses the previous length. Any other transition that starts
            // during the wait also gets 0.25.
            float oldTransLength = TransitionController.TWEEN_LENGTH;
            TransitionController.TWEEN_LENGTH = .25f;
            this.Show();
            yield return new WaitForSeconds(duration);
            TransitionController.TWEEN_LENGTH = oldTransLength;
            this.Hide();
            yield break;
        }

        private void ShowRandomTipLoading()
        {
            this.HideLogo();
            this.tipLabel.gameObject.SetActive(true);
            // Random.Range with integers excludes the upper bound, so each index from 0 to Length
            // - 1 can be drawn.
            this.SetTipLabelText(tips[UnityEngine.Random.Range(0, tips.Length)]);
            this.ShowNonTipPose();
        }

        private void ShowLogoLoading()
        {
            this.ShowNonTipPose();
            // ShowLogo hides the tip label, so the logo and a tip never show together.
            this.ShowLogo();
        }
        
        private void ShowNonTipPose()
        {
            poseIndex = nonTipPoseIndexes[UnityEngine.Random.Range(0, nonTipPoseIndexes.Length)];
            this.DeactivateAllPoses();
            this.poses[poseIndex].gameObject.SetActive(true);
        }

        private void ShowAnyPose()
        {
            // Unlike ShowNonTipPose, this draws from every element of poses.
            poseIndex = UnityEngine.Random.Range(0, poses.Length);

            this.DeactivateAllPoses();
            this.poses[poseIndex].gameObject.SetActive(true);
        }

        private void ShowLogo()
        {
            this.HideTip();
            logo.gameObject.SetActive(true);
        }

        private void HideLogo()
        {
            this.logo.gameObject.SetActive(false);
        }

        private void HideTip()
        {
            this.tipLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Also hides charCombo, which LoadLoadingState shows in place of a pose when the saved
        /// index is -1.
        /// </summary>
        private void DeactivateAllPoses()
        {
            foreach (var _pose in poses)
            {
                _pose.gameObject.SetActive(false);
            }
            charCombo.gameObject.SetActive(false);
        }

        /// <summary>
        /// The logo flag records which mode was shown; the tip text is saved even in logo mode. A
        /// deadline of -1 means no ban.
        /// </summary>
        private void SaveLoadingState(float canLiftLoadBanTime = -1f)
        {
            PlayerPrefsX.SetBool("LOAD_STATE_LOGO", logo.gameObject.activeSelf);
            PlayerPrefs.SetString("LOAD_STATE_TIP", tipLabel.text);
            PlayerPrefs.SetInt("LOAD_STATE_POSE", poseIndex);
            PlayerPrefs.SetFloat("LOAD_STATE_BAN", canLiftLoadBanTime);
        }

        private void LoadLoadingState()
        {
            // The defaults equal what ResetLoadingState writes. With nothing saved, the logo is
            // shown with charCombo and no ban is re-armed.
            bool logoActive = PlayerPrefsX.GetBool("LOAD_STATE_LOGO", true);
            string tipText = PlayerPrefs.GetString("LOAD_STATE_TIP", string.Empty);
            int curPoseIndex = PlayerPrefs.GetInt("LOAD_STATE_POSE", -1);
            float canLiftLoadBanTime = PlayerPrefs.GetFloat("LOAD_STATE_BAN", -1f);

            gameObject.SetActive(true);

            if (logoActive)
            {
                this.HideTip();
                DeactivateAllPoses();
                if (curPoseIndex != -1)
                    this.poses[curPoseIndex].gameObject.SetActive(true);
                else
                {
                    this.charCombo.gameObject.SetActive(true);
                }
                this.ShowLogo();
            }
            else
            {
                this.HideLogo();
                DeactivateAllPoses();
                this.tipLabel.gameObject.SetActive(true);
                if (curPoseIndex != -1)
                    this.poses[curPoseIndex].gameObject.SetActive(true);
                else
                {
                    this.charCombo.gameObject.SetActive(true);
                }
                this.SetTipLabelText(tipText);
            }
            // Time.time counts from app start, so a deadline saved in an earlier session can lie
            // far beyond the new time; the ban is re-armed for the difference, at most the minimum
            // load time. For example, a saved 12.0 at a current time of 2.0 gives a wait of
            // minimumLoadTime, not 10 seconds.
            if (canLiftLoadBanTime != -1f && Time.time < canLiftLoadBanTime)
            {
                this.cantExitLoad = true;
                float banTimeLeft = Mathf.Min(canLiftLoadBanTime - Time.time, this.minimumLoadTime);

                Invoke("LiftLoadBan", banTimeLeft);
            }

            // The keys are cleared right after the restore, so a second call with no
            // SaveLoadingState in between shows the default logo screen.
            this.ResetLoadingState();
        }

        /// <summary>
        /// Writes the same values LoadLoadingState falls back on: logo mode, an empty tip, pose -1
        /// and no ban.
        /// </summary>
        private void ResetLoadingState()
        {
            PlayerPrefsX.SetBool("LOAD_STATE_LOGO", true);
            PlayerPrefs.SetString("LOAD_STATE_TIP", string.Empty);
            PlayerPrefs.SetInt("LOAD_STATE_POSE", -1);
            PlayerPrefs.SetFloat("LOAD_STATE_BAN", -1f);
        }

        public void SetTipLabelText(string text)
        {
            this.tipLabel.text = text;
        }

        /// <summary>
        /// A null maze info puts UNAVAILABLE in the tip label; otherwise the label gets the goal's
        /// long description.
        /// </summary>
        public void SetMazeInfo(MazeInfo mazeInfo)
        {
            if (mazeInfo != null)
            {
                SetTipLabelText(mazeInfo.GetGoalLongDescription());
            } else
            {
                SetTipLabelText("UNAVAILABLE");
            }
        }
    }
}
