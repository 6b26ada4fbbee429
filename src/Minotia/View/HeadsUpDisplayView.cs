/*
 * Drives the in-maze heads-up display from the maze and inventory controllers. Start subscribes to
 * maze events and hides the key counter for timed-exit goals. UpdateStats rebuilds the goal icon,
 * timer bar, star markers, collection counter, item slots and power-up counts each time it runs,
 * and only changes star, warning-flash and music state when a threshold is crossed. didAppear
 * waits for the maze to initialize, stops the loading view and fades in the goal;
 * InstructionsFinished then moves the game into play. Button handlers forward presses as events,
 * but only while the player can be controlled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using MazeController = Dalvizo.MazeController;
using InventoryController = Dalvizo.InventoryController;
using MazeData = Dalvizo.MazeData;
using ItemData = Dalvizo.ItemData;

using SerializableList;
using GameState = Dalvizo.GameState;

using HeadsUpDisplayViewController = Minotia.Controller.HeadsUpDisplayViewController;

namespace Minotia.View
{	
	public class HeadsUpDisplayView : MinotiaView {
		/// <summary>
		/// Must be assigned before Start, which dereferences mazeController with no check;
		/// inventoryController is first read in UpdateStats.
		/// </summary>
		public Dalvizo.IMazeController mazeController;
		public Dalvizo.IInventoryController inventoryController;

		/// <summary>
		/// Backing field for the tweenAlpha property, filled on first access.
		/// </summary>
		private TweenAlpha __tweenAlpha;

		[SerializeField] UIProgressBar timerBar;
		[SerializeField] UILabel timerLabel;
		[SerializeField] UILabel keysLabel;
		[SerializeField] TweenColor sliderColorTween;
		[SerializeField] UIWidget sectionContainer;
		[SerializeField] UIWidget section1;
		[SerializeField] UIWidget star1;
		[SerializeField] UIWidget section2;
		[SerializeField] UIWidget star2;
		[SerializeField] UIWidget section3;
		[SerializeField] UIWidget star3;
		[SerializeField] UISprite gameTypeIcon;
		[SerializeField] UISprite timerWarningFlash;
		[SerializeField] UIGrid itemButtonGrid;
		[SerializeField] UIWidget itemOneWidget;
		[SerializeField] UIWidget itemTwoWidget;
		[SerializeField] UIWidget itemThreeWidget;
		[SerializeField] UIWidget itemFourWidget;
		[SerializeField] UIWidget itemFiveWidget;
		[SerializeField] UISprite itemOneTexture;		
		[SerializeField] UISprite itemTwoTexture;		
		[SerializeField] UISprite itemThreeTexture;
		[SerializeField] UISprite athenasWayValueTexture;
		[SerializeField] UILabel athenasWayValueLabel;
		[SerializeField] UISprite kronosBlessingValueTexture;
		[SerializeField] UILabel kronosBlessingValueLabel;
		[SerializeField] UILabel instructionsLabel;
		[SerializeField] TweenScale goalIconTween;
		[SerializeField] TweenAlpha goalTween;
		[SerializeField] GameObject minimapObject;
		/// <summary>
		/// Base sprite names per goal; UpdateStats appends "_Small" for the compact game-type icon.
		/// </summary>
		[SerializeField] string goalStaticArtefacts = "Icon_RelicKey";
		[SerializeField] string goalTeleportingArtefact = "Icon_MovingArtefact";
		[SerializeField] string goalExitInTime = "Icon_Kronos_Blessing";
		[SerializeField] string goalExitInTime_TimeCapsule = "Icon_TimeCapsuleExit";
		[SerializeField] string goalStaticArtefacts_TimeCapsule = "Icon_TimeCapsuleKey";
		[SerializeField] string goalDefeatBoss = "Icon_DefeatBoss";
		[SerializeField] UISprite instructionTexture;		
		[SerializeField] UILabel instructionLabel;
		[SerializeField] UIWidget directionContainer;
		[SerializeField] UILabel directionLabel;
		[SerializeField] UIWidget bonusContainer;
		[SerializeField] UILabel bonusLabel;
		[SerializeField] AudioEvent lostStarSound;
		[SerializeField] AudioEvent gainStarSound;

		/// <summary>
		/// Set once by BeginInstructions; afterwards didAppear no longer resets the location to
		/// PRE_GAME and the goal fade is not replayed.
		/// </summary>
		private bool hasGoalBeenDisplayed;

		/// <summary>
		/// Start false, so the first UpdateStats below a threshold flips the flag and plays the
		/// gain animation; PlayStarAnimation stays silent for that unless the maze is already
		/// initialized.
		/// </summary>
		private bool star1active;
		private bool star2active;
		private bool star3active;

		/// <summary>
		/// Set either in Start or by DataLoaded; UpdateStats does nothing until it is true.
		/// </summary>
		private bool dataLoaded = false;

		private bool showingMinimap = true;

		private HeadsUpDisplayViewController _vc;

		private const string FIND_THE_ARTEFACT = "FIND THE ARTIFACT!";
		private const string FIND_THE_KEYS = "FIND THE KEYS!";
		private const string FIND_THE_PORTAL = "FIND THE PORTAL!";
		private const string DEFEAT_THE_BOSS = "DEFEAT YOUR ENEMY!";
		
		public event BasicDelegate PauseButtonPushedEvent;
		public event BasicDelegate KronosBlessingButtonPushedEvent;
		public event BasicDelegate AthenasWayButtonPushedEvent;
		public event BasicDelegate ItemOneButtonPushedEvent;
		public event BasicDelegate ItemTwoButtonPushedEvent;
		public event BasicDelegate ItemThreeButtonPushedEvent;

		/// <summary>
		/// Replaced in Start by the shakes found under this view plus one each from the coins and
		/// side-menu views.
		/// </summary>
		public List<UIShake> uiShakes = new List<UIShake>();
		
		private TweenAlpha tweenAlpha {
			get {
				if (__tweenAlpha == null) {__tweenAlpha = GetComponent<TweenAlpha>();}
				return __tweenAlpha;
			}
		}
		
		private HeadsUpDisplayViewController vc {
			get {
				// Cached after the first non-null lookup; if the lookup yields null it is repeated
				// on every access.
				if (_vc == null)
					_vc = uiController.GetViewController(this) as HeadsUpDisplayViewController;
				return _vc;
			}
			set {
				_vc = value;
			}
		}
		
        /// <summary>
        /// Set on portal entry so UpdateStats stops flipping stars, the warning flash and urgency
        /// music, while the bar and label keep updating.
        /// </summary>
        private bool haltTimerBarUpdates = false;

		public void Start()
		{
			// When data is not ready yet, wait for the load event; DataLoaded unsubscribes itself
			// so it fires at most once.
			if(mazeController.GetMazeData() == null)
			{
				mazeController.OnMazeDataLoadedEvent += DataLoaded;
			}
			else
			{
				dataLoaded = true;
			}

			mazeController.OnArtefactObjectPositionChangedEvent += ShowArtefactLocation;
			mazeController.OnArtefactCameraPositionChangedEvent += HideArtefactLocation;

			mazeController.OnBonusShownEvent += TriggerBonus;
            mazeController.OnEnteredPortalEvent += HandleOnEnteredPortalEvent;

            haltTimerBarUpdates = false;

			// Timed-exit goals have nothing to collect, so the counter is hidden for them.
			if (mazeController.GetMazeInfo().levelGoal == MazeData.LevelGoal.FindExitInTime || mazeController.GetMazeInfo().levelGoal == MazeData.LevelGoal.FindExitInTimeWithTimeCapsules) {
				keysLabel.gameObject.SetActive(false);
			}
			else {
				keysLabel.gameObject.SetActive(true);
			}

            // Replaces any earlier list; the two extra shakes let TriggerUIShake and StopUIShake
            // also reach the coins and side-menu views.
            uiShakes = new List<UIShake>(GetComponentsInChildren<UIShake>());

            if (vc != null)
            {
                uiShakes.Add(vc.coinsViewController.view.GetComponentInChildren<UIShake>());
                uiShakes.Add(vc.sideMenuViewController.view.GetComponentInChildren<UIShake>());
            }
        }

        void HandleOnEnteredPortalEvent(float f)
        {
            // One-shot: unsubscribes first, then clears the warning flash, shaking and urgency
            // music; the parameter is not used.
            mazeController.OnEnteredPortalEvent -= HandleOnEnteredPortalEvent;
            haltTimerBarUpdates = true;
            timerWarningFlash.gameObject.SetActive(false);
            StopUIShake();
            MusicDispenser.DisableUrgency(false);
        }

		private void DataLoaded()
		{
			mazeController.OnMazeDataLoadedEvent -= DataLoaded;
			dataLoaded = true;
		}

        public void UpdateStats()
		{
			// Refreshes only while the maze scene is the loaded level.
			if( Application.loadedLevelName != "02 - Maze" )
				return;

			if (!dataLoaded)
				return;

			// Chooses the instruction sprite and text for the goal; any goal not listed falls
			// through to "RUN!" with the timed-exit icon.
			if(mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindAllKeys)
			{
				instructionTexture.spriteName = goalStaticArtefacts;			
				instructionLabel.text = FIND_THE_KEYS;
			}
			else if(mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindTeleportingArtefact)
			{
				instructionTexture.spriteName = goalTeleportingArtefact;			
				instructionLabel.text = FIND_THE_ARTEFACT;
			}
			else if(mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindExitInTime)
			{
				instructionTexture.spriteName = goalExitInTime;			
				instructionLabel.text = FIND_THE_PORTAL;
			}
			else if (mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindAllKeysWithTimeCapsules) {
				instructionTexture.spriteName = goalStaticArtefacts_TimeCapsule;
				instructionLabel.text = FIND_THE_KEYS;
			}
			else if (mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindExitInTimeWithTimeCapsules) {
				instructionTexture.spriteName = goalExitInTime_TimeCapsule;
				instructionLabel.text = FIND_THE_PORTAL;
			}
			else if (mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.DefeatTheBoss) {
				instructionTexture.spriteName = goalDefeatBoss;
				instructionLabel.text = DEFEAT_THE_BOSS;
			}
			else {
				instructionTexture.spriteName = goalExitInTime;
				instructionLabel.text = "RUN!";
			}

            // Fraction of target time used: current 30 with target 60 gives 0.5, and 90 of 60
            // gives 1.5, clamped to 1. A negative ratio turns the label green.
            timerBar.value = Mathf.Clamp01(mazeController.GetCurrentTime() / mazeController.GetTargetTime());
            if (mazeController.GetCurrentTime() / mazeController.GetTargetTime() < 0) {
                timerLabel.color = Color.green;
            }
            else {
                timerLabel.color = Color.white;
            }
            timerLabel.text = mazeController.GetFormattedTime(false);

            // Places each star marker at its threshold share of the container width: width 400
            // with threshold 0.25 puts the marker at x = 100.
            section1.transform.localPosition = new Vector3(sectionContainer.width * mazeController.GetStarThresholdPercentage(0), 0, 0);
            section2.transform.localPosition = new Vector3(sectionContainer.width * mazeController.GetStarThresholdPercentage(1), 0, 0);
            section3.transform.localPosition = new Vector3(sectionContainer.width * mazeController.GetStarThresholdPercentage(2), 0, 0);

            // Each star flag flips only when the bar crosses its threshold, so each animation and
            // sound plays once per crossing. Star 1 is lost at or above its threshold, stars 2 and
            // 3 only strictly above theirs.
            if (!haltTimerBarUpdates)
            {
                if (timerBar.value >= mazeController.GetStarThresholdPercentage(0)) {
                    if (star1active) {
                        star1active = false;
                        PlayStarAnimation(1, star1active);
                    }
                }
                else {
                    if (!star1active) {
                        star1active = true;
                        PlayStarAnimation(1, star1active);
                    }
                }

                // Crossing the second threshold, e.g. 0.74 to 0.76 with threshold 0.75, starts the
                // warning flash, shakes the UI and raises urgency music; the flash's own active
                // state tracks whether the warning is on. Dropping back below reverses all three.
                if (timerBar.value > mazeController.GetStarThresholdPercentage(1)) {
                    if (!timerWarningFlash.gameObject.activeSelf) {
                        timerWarningFlash.gameObject.SetActive(true);
                        TriggerUIShake();
                        MusicDispenser.EnableUrgency();
                    }
                    if (star2active) {
                        // Power-up slots are highlighted only at the moment star 2 is lost.
                        ShowHighlightOnAnyPowerups();
                        star2active = false;
                        PlayStarAnimation(2, star2active);
                    }
                }
                else {
                    if (timerWarningFlash.gameObject.activeSelf) {
                        timerWarningFlash.gameObject.SetActive(false);
                        StopUIShake();
                        MusicDispenser.DisableUrgency(false);
                    }
                    if (!star2active) {
                        star2active = true;
                        PlayStarAnimation(2, star2active);
                    }
                }

                if (timerBar.value > mazeController.GetStarThresholdPercentage(2)) {
                    if (star3active) {
                        star3active = false;
                        PlayStarAnimation(3, star3active);
                    }
                }
                else {
                    if (!star3active) {
                        star3active = true;
                        PlayStarAnimation(3, star3active);
                    }
                }
            }

			// Counter shows "+" once everything is collected, otherwise collected/total such as
			// "2/5". For the boss goal it shows coins still needed: 5 total and 2 collected gives
			// "3".
			if(mazeController.GetMazeData() && mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindAllKeys)
			{
				if (mazeController.GetCollectedKeyCount () == mazeController.GetKeyCount()) {
					keysLabel.text = "+";
				}
				else {
					keysLabel.text = mazeController.GetCollectedKeyCount() + "/" + mazeController.GetKeyCount();
				}
				gameTypeIcon.spriteName = goalStaticArtefacts + "_Small";
			}
			else if(mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindTeleportingArtefact)
			{
				if (mazeController.GetCollectedKeyCount () == mazeController.GetArtefactsCount()) {
					keysLabel.text = "+";
				}
				else {
					keysLabel.text = mazeController.GetCollectedKeyCount() + "/" + mazeController.GetArtefactsCount();
				}
				gameTypeIcon.spriteName = goalTeleportingArtefact + "_Small";
			}
			else if(mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindExitInTime)
			{
				gameTypeIcon.spriteName = goalExitInTime + "_Small";
			}
			else if (mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindExitInTimeWithTimeCapsules) {
				gameTypeIcon.spriteName = goalExitInTime_TimeCapsule + "_Small";
			}
			else if (mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindAllKeysWithTimeCapsules) {
				if (mazeController.GetCollectedKeyCount () == mazeController.GetKeyCount()) {
					keysLabel.text = "+";
				}
				else {
					keysLabel.text = mazeController.GetCollectedKeyCount() + "/" + mazeController.GetKeyCount();
				}
				gameTypeIcon.spriteName = goalStaticArtefacts_TimeCapsule + "_Small";
			}
			else if (mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.DefeatTheBoss) {
				if (mazeController.GetCollectedHadesCoinCount() == mazeController.GetHadesCoinCount()) {
					keysLabel.text = "+";
				}
				else {
					keysLabel.text = (mazeController.GetHadesCoinCount() - mazeController.GetCollectedHadesCoinCount()).ToString();
				}
				gameTypeIcon.spriteName = goalDefeatBoss + "_Small";
			}
			else
			{
				keysLabel.text = String.Empty;
				gameTypeIcon.spriteName = goalExitInTime + "_Small";
			}

			// Slots are toggled by whether the item was brought, then the grid is repositioned so
			// the visible buttons close up.
			itemOneWidget.gameObject.SetActive(mazeController.DidBringItemOne());
			itemTwoWidget.gameObject.SetActive(mazeController.DidBringItemTwo());
			itemThreeWidget.gameObject.SetActive(mazeController.DidBringItemThree());
			itemButtonGrid.Reposition();

			// An empty slot gets a null sprite name rather than a "_Small" icon.
			itemOneTexture.spriteName = mazeController.GetItemOne() ? mazeController.GetItemOne().icon + "_Small" : null;
			itemTwoTexture.spriteName = mazeController.GetItemTwo() ? mazeController.GetItemTwo().icon + "_Small" : null;
			itemThreeTexture.spriteName = mazeController.GetItemThree() ? mazeController.GetItemThree().icon + "_Small" : null;


			// A positive count hides the empty-state texture and shows the number; zero shows the
			// texture and clears the label. The activeSelf checks avoid redundant SetActive calls.
			if(inventoryController.GetAthenasWayCount() > 0)
			{
				if(athenasWayValueTexture.gameObject.activeSelf)
				{
					athenasWayValueTexture.gameObject.SetActive(false);
				}

				athenasWayValueLabel.text = inventoryController.GetAthenasWayCount().ToString();
			}
			else
			{
				if(!athenasWayValueTexture.gameObject.activeSelf)
				{
					athenasWayValueTexture.gameObject.SetActive(true);
				}

				athenasWayValueLabel.text = String.Empty;
			}

			if(inventoryController.GetKronosBlessingCount() > 0)
			{
				if(kronosBlessingValueTexture.gameObject.activeSelf)
				{
					kronosBlessingValueTexture.gameObject.SetActive(false);
				}

				kronosBlessingValueLabel.text = inventoryController.GetKronosBlessingCount().ToString();
			}
			else
			{
				if(!kronosBlessingValueTexture.gameObject.activeSelf)
				{
					kronosBlessingValueTexture.gameObject.SetActive(true);
				}

				kronosBlessingValueLabel.text = String.Empty;
			}

			// The heading label is refreshed only for the teleporting-artefact goal.
			if(mazeController.GetMazeData().levelGoal == MazeData.LevelGoal.FindTeleportingArtefact)
			{
				directionLabel.text = mazeController.GetPlayerToArtefactHeading();
			}
			
			if(mazeController.GetShowingMinimap())
			{
				ShowMinimap();
			}
			else
			{
				HideMinimap();
			}
		}
		
		/// <summary>
		/// Highlights visible item slots 1 to 3 and slot 4 when Athena's Way is owned; slot 5 is
		/// never highlighted here.
		/// </summary>
		public void ShowHighlightOnAnyPowerups()
		{
			if (itemOneWidget.gameObject.activeSelf) {
				ActivateItemAlert(1);
			}
			if (itemTwoWidget.gameObject.activeSelf) {
				ActivateItemAlert(2);
			}
			if (itemThreeWidget.gameObject.activeSelf) {
				ActivateItemAlert(3);
			}
			if (inventoryController.GetAthenasWayCount() > 0) {
				ActivateItemAlert(4);
			}
		}
		
		/// <summary>
		/// Fades the direction container in over 0.5 s; the flag stops a repeated event from
		/// restarting the fade.
		/// </summary>
		public void ShowArtefactLocation()
		{
			if (!artefactLocationShowing) {
				TweenAlpha.Begin(directionContainer.gameObject, 0.5f, 1.0f);
				artefactLocationShowing = true;
			}
		}

		bool artefactLocationShowing;
		/// <summary>
		/// Mirrors ShowArtefactLocation, fading the container out over 0.5 s only if it is showing.
		/// </summary>
		public void HideArtefactLocation()
		{
			if (artefactLocationShowing) {
				TweenAlpha.Begin(directionContainer.gameObject, 0.5f, 0f);
				artefactLocationShowing = false;
			}
		}
		
		public void HandlePauseButtonPushed() {
			PauseButtonPushedEvent();
		}

		/// <summary>
		/// Finds the slot whose current sprite matches the item's "_Small" icon, checking slots 1
		/// to 3 in order, then the fixed names for slots 4 and 5. An unknown item or no match
		/// highlights nothing.
		/// </summary>
		public void ActivateItemAlert(string itemDescriptiveName)
		{
			ItemData item = inventoryController.GetPowerupItemData(itemDescriptiveName);

			if (item != null) {
				string iconName = item.icon + "_Small";
				
				if (itemOneTexture.spriteName == iconName) {
					ActivateItemAlert(1);
				}
				else if (itemTwoTexture.spriteName == iconName) {
					ActivateItemAlert(2);
				}
				else if (itemThreeTexture.spriteName == iconName) {
					ActivateItemAlert(3);
				}
				else if ("AthenasWay_Small" == iconName) {
					ActivateItemAlert(4);
				}
				else if ("KronosBlessing_Small" == iconName) {
					ActivateItemAlert(5);
				}
			}
		}
		
		/// <summary>
		/// Slot numbers 1 to 5 map to the five item widgets; any other number does nothing. The
		/// first CircleHighlightSettings under the widget, inactive ones included, is switched on.
		/// </summary>
		public void ActivateItemAlert(int num)
		{
			CircleHighlightSettings circleHighlightSettings = null;
			
			switch (num) {
			case 1:
				circleHighlightSettings = itemOneWidget.GetComponentsInChildren<CircleHighlightSettings>(true)[0];
				if (circleHighlightSettings != null) {
					circleHighlightSettings.gameObject.SetActive(true);
				}
				break;

			case 2:
				circleHighlightSettings = itemTwoWidget.GetComponentsInChildren<CircleHighlightSettings>(true)[0];
				if (circleHighlightSettings != null) {
					circleHighlightSettings.gameObject.SetActive(true);
				}
				break;

			case 3:
				circleHighlightSettings = itemThreeWidget.GetComponentsInChildren<CircleHighlightSettings>(true)[0];
				if (circleHighlightSettings != null) {
					circleHighlightSettings.gameObject.SetActive(true);
				}
				break;

			case 4:
				circleHighlightSettings = itemFourWidget.GetComponentsInChildren<CircleHighlightSettings>(true)[0];
				if (circleHighlightSettings != null) {
					circleHighlightSettings.gameObject.SetActive(true);
				}
				break;

			case 5:
				circleHighlightSettings = itemFiveWidget.GetComponentsInChildren<CircleHighlightSettings>(true)[0];
				if (circleHighlightSettings != null) {
					circleHighlightSettings.gameObject.SetActive(true);
				}
				break;
			}
		}
		
		/// <summary>
		/// Each button handler raises its event only while CanControlPlayer is true, so presses are
		/// ignored otherwise.
		/// </summary>
		public void HandleKronosBlessingButtonPushed()
		{
			if( mazeController.CanControlPlayer() )
				KronosBlessingButtonPushedEvent();
		}
		
		public void HandleAthenasWayButtonPushed()
		{
			if( mazeController.CanControlPlayer() )
				AthenasWayButtonPushedEvent();
		}
		
		public void HandleItemOneButtonPushed()
		{
			if( mazeController.CanControlPlayer() )
				ItemOneButtonPushedEvent();
		}
		public void HandleItemTwoButtonPushed()
		{
			if( mazeController.CanControlPlayer() )
				ItemTwoButtonPushedEvent();
		}
		public void HandleItemThreeButtonPushed()
		{
			if( mazeController.CanControlPlayer() )
				ItemThreeButtonPushedEvent();
		}
		
		/// <summary>
		/// Before the goal has been shown, the location is PRE_GAME. Stats are refreshed at once,
		/// then the rest waits for maze initialization: boss music for boss goals, the goal
		/// description, and stopping the loading view with BeginInstructions as its completion
		/// callback.
		/// </summary>
		public override void didAppear()
		{
			if( !hasGoalBeenDisplayed )
			{
				GameState.CurrentGameLocation = GameState.GameLocation.PRE_GAME;
			}

			base.didAppear();

			uiController.allowBackButton = true;
			
			UpdateStats();

			StartCoroutine(WaitForMazeInitialization(() =>
			                                         {
				if (mazeController.GetMazeInfo().levelGoal == MazeData.LevelGoal.DefeatTheBoss) {
					MusicDispenser.PlayBossMusic();
				}
				instructionsLabel.text = mazeController.GetMazeInfo().GetGoalDescription();
				HeadsUpDisplayViewController hudController = uiController.GetViewController(this) as HeadsUpDisplayViewController;
				hudController.loadingViewController.view.GetComponent<LoadingView>().StopLoading(null, BeginInstructions);
			}));
		}

		/// <summary>
		/// Starts the 2.5 s goal fade only the first time, then marks the goal as displayed.
		/// </summary>
		private void BeginInstructions()
		{
			if( !hasGoalBeenDisplayed )
			{
				UITweener.Begin<TweenAlpha>(goalTween.gameObject, 2.5f);
				this.hasGoalBeenDisplayed = true;
			}
		}

		/// <summary>
		/// Polls once per frame until the maze reports it is initialized, then runs the callback.
		/// </summary>
		IEnumerator WaitForMazeInitialization(System.Action runAfterInit) {
			while (!mazeController.IsInitialized()) {
				yield return null;
			}
			runAfterInit();
		}

		/// <summary>
		/// Switches the game location to GAME and starts the maze animation.
		/// </summary>
		public void InstructionsFinished()
		{
			GameState.CurrentGameLocation = GameState.GameLocation.GAME;
			mazeController.BeginMazeAnimation();
		}
		
		/// <summary>
		/// Hides the side menu and shows the bonus multiplier, e.g. 3 coins displays "x3".
		/// </summary>
		public void TriggerBonus(int bCoins)
		{
			var hudController = uiController.GetViewController(this) as HeadsUpDisplayViewController;
			hudController.HideSideMenu();
			bonusContainer.gameObject.SetActive(true);
			bonusLabel.text = "x"+bCoins;
		}

		public void TriggerUIShake() {
			foreach (var i_uiShake in uiShakes) {
				i_uiShake.Shake(.01f, .0005f);
			}
		}

		public void StopUIShake() {
			foreach (var i_uiShake in uiShakes) {
				i_uiShake.StopShaking();
			}
		}

		public void AwardBonus()
		{
			mazeController.GrantBonusCoins();
		}
		
		public override void willDisappear()
		{
			base.willDisappear();
			uiController.allowBackButton = true;
		}
		
		/// <summary>
		/// Writes through the TweenAlpha on this object, fetched on first use.
		/// </summary>
		public void SetAlpha(float alpha) {
			tweenAlpha.value = alpha;
		}
		
		/// <summary>
		/// Resets first so each call restarts the pulse from its start.
		/// </summary>
		public void PulseGoalIcon() {
			goalIconTween.ResetToBeginning();
			goalIconTween.PlayForward();
		}
		
		private void ShowMinimap()
		{
			if( showingMinimap )
				return;
		}
		
		private void HideMinimap()
		{
			if( !showingMinimap )
				return;
		}

		/// <summary>
		/// Picks the widget for star 1 to 3; any other number returns without effect. Each tween is
		/// optional. Scale (0.75 to 1) and colour (black to white) play forward when gaining a star
		/// and in reverse when losing it, while the 1080-degree rotation is reset. The gain sound
		/// plays only after the maze is initialized, so setup-time activations are silent; the loss
		/// sound always plays.
		/// </summary>
		public void PlayStarAnimation(int starNum, bool active)
		{
			UIWidget starContainer;
			switch (starNum) {
			case 1:
				starContainer = star1;
				break;
			case 2:
				starContainer = star2;
				break;
			case 3:
				starContainer = star3;
				break;
			default:
				return;
			}

			var thisTweenRotation = starContainer.GetComponent<TweenRotation>();
			var thisTweenScale = starContainer.GetComponent<TweenScale>();
			var thisTweenColor = starContainer.GetComponent<TweenColor>();

			if (thisTweenRotation) {
				thisTweenRotation.from = Vector3.zero;
				thisTweenRotation.to = new Vector3(0f, 0f, 1080f);
				thisTweenRotation.duration = 1f;
				thisTweenRotation.enabled = true;
				thisTweenRotation.ResetToBeginning();
			}
			if (thisTweenScale) {
				thisTweenScale.from = new Vector3(0.75f, 0.75f, 1f);
				thisTweenScale.to = Vector3.one;
				thisTweenScale.duration = 1f;
				thisTweenScale.enabled = true;
				thisTweenScale.Play(active);
			}
			if (thisTweenColor) {
				thisTweenColor.from = Color.black;
				thisTweenColor.to = Color.white;
				thisTweenColor.duration = 1f;
				thisTweenColor.enabled = true;
				thisTweenColor.Play(active);
			}
			if (active) {
				if (mazeController.IsInitialized()) {
					gainStarSound.PlaySfx();
				}
			}
			else {
				lostStarSound.PlaySfx();
			}
		}
	}
}
